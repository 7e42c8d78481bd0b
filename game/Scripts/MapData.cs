using System.Collections.Generic;

/// <summary>
/// A Sugoroku map read from its JSON file, e.g.
/// {"rowSize":9,"colSize":9,"mapData":[...81 squares...],"player":[0,0],"hunterCount":1,"hunter":[0,4]}.
/// player holds the start cell as a pair; hunter holds one pair per hunter.
/// </summary>
public class MapData
{
	public int rowSize;
	public int colSize;
	public int[] mapData;
	public int[] player;
	public int hunterCount;
	public int[] hunter;

	/// <summary>
	/// Start cells of the hunters, one pair each; hunterCount limits the pairs taken from hunter.
	/// </summary>
	public List<int[]> GetHunter()
	{
		List<int[]> hunters = new List<int[]>();
		if (hunter == null)
			return hunters;
		for (int i = 0; i + 1 < hunter.Length && hunters.Count < hunterCount; i += 2)
		{
			hunters.Add(new int[] { hunter[i], hunter[i + 1] });
		}
		return hunters;
	}
}
