using UnityEngine;

public class TestCell : MonoBehaviour
{
    public Sprite on;
    public Sprite off;
    public SpriteRenderer render;
    public int cellX;
    public int cellY;

    private bool _isMove;

    /// <summary>
    /// Setting true marks the tile as visited and shows the off sprite; false restores the on
    /// sprite. The sprite is only swapped inside this setter, so assigning _isMove directly leaves
    /// the display stale.
    /// </summary>
    public bool isMove
    {
        set
        {
            _isMove = value;

            if(_isMove)
            {
                render.sprite = off;
            }
            else
            {
                render.sprite = on;
            }
        }

        get
        {
            return _isMove;
        }
    }

    // Use this for initialization
    void Start ()
    {
        Init();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    if(Input.GetMouseButtonDown(0))
        {
            CheckTouch(Input.mousePosition);
        }
	}

    void CheckTouch(Vector3 pos)
    {
        pos = Camera.main.ScreenToWorldPoint(pos);

        Collider2D hit = Physics2D.OverlapPoint(pos);
        if(hit)
        {
            GameObject obj = hit.transform.gameObject;

            // OverlapPoint returns one collider, so every cell runs this test on every click and
            // only the cell that was hit reports itself.
            if(obj == gameObject)
            {
                TestMain.Instance.SetPlayer(this);
            }
        }
    }

    public int fs; // 평가함수 값
    public int gs; // 시작 지점으로 부터 지금 노드 까지 온 비용
    public bool done; // 지금 까지 온 흔적
    public TestCell prev; // 지금 까지 온 경로
    /// <summary>
    /// Resets the A* search state; the hunter calls this on every cell before each route search.
    /// </summary>
    public void Init()
    {
        fs = 0;
        gs = 0;
        done = false;
        prev = null;
    }

}
