using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug harness of the Sugoroku grid test: holds the grid of TestCell objects, where the player
/// stands and which cells the test hunter must not target. The cells are the TestCell components
/// below this object, addressed by their cellX/cellY.
/// </summary>
public class TestMain : MonoBehaviour
{
	private static TestMain _instance;

	public static TestMain Instance
	{
		get { return _instance; }
	}

	public TestHunter hunter;

	/// <summary>
	/// Cell the player stands on; set by SetPlayer.
	/// </summary>
	public TestCell playerCell;

	/// <summary>
	/// How many cells away (in a straight row or column) the hunter sees the player.
	/// </summary>
	public int sightRange = 1;

	[HideInInspector] public List<GameObject> cellData = new List<GameObject>();

	/// <summary>
	/// Cells the hunter never picks as a target (e.g. walls); key and value are the same cell.
	/// </summary>
	[HideInInspector] public Dictionary<GameObject, GameObject> ignoreTargetCellData = new Dictionary<GameObject, GameObject>();

	private Dictionary<long, GameObject> _cellsByPosition = new Dictionary<long, GameObject>();

	void Awake()
	{
		_instance = this;
		CollectCells();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void CollectCells()
	{
		cellData.Clear();
		_cellsByPosition.Clear();
		foreach (TestCell cell in GetComponentsInChildren<TestCell>())
		{
			cellData.Add(cell.gameObject);
			_cellsByPosition[Key(cell.cellX, cell.cellY)] = cell.gameObject;
		}
	}

	private static long Key(int x, int y)
	{
		return ((long)x << 32) | (uint)y;
	}

	/// <summary>
	/// The cell at x, y, or null outside the grid.
	/// </summary>
	public GameObject GetCell(int x, int y)
	{
		GameObject cell;
		return _cellsByPosition.TryGetValue(Key(x, y), out cell) ? cell : null;
	}

	/// <summary>
	/// The hunter has walked onto x, y: the cell is marked as visited.
	/// </summary>
	public void OnUseCell(int x, int y)
	{
		GameObject cell = GetCell(x, y);
		if (cell != null)
		{
			cell.GetComponent<TestCell>().isMove = true;
		}
	}

	/// <summary>
	/// True when the hunter sees the player (same row or column within sightRange cells); the
	/// hunter then targets the player's cell.
	/// </summary>
	public bool searchPlayer()
	{
		if (hunter == null || playerCell == null)
		{
			return false;
		}
		int dx = Mathf.Abs(playerCell.cellX - hunter.cellX);
		int dy = Mathf.Abs(playerCell.cellY - hunter.cellY);
		if ((dx == 0 && dy <= sightRange) || (dy == 0 && dx <= sightRange))
		{
			hunter.SetFindTarget(playerCell);
			return true;
		}
		return false;
	}

	public void SetPlayer(TestCell cell)
	{
		playerCell = cell;
	}
}
