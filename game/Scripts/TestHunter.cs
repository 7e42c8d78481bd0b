/*
 * Drives a hunter piece across a grid so that it walks over every cell it has not yet visited,
 * then starts the sweep again. _moveHistory holds the pending cells. SetTargetCell picks the
 * pending cell nearest by Manhattan distance, and FindTagetRoot runs a recursive A* search
 * (nextStep, hs) that leaves the route in moveData. Move consumes that route from the front,
 * reports each cell to TestMain.OnUseCell and rebuilds the history once it empties, while
 * MovePinPoint, when asked for more steps than are planned, searches paths of exactly that length.
 * The search keeps its bookkeeping in the shared TestCell fields fs, gs, done and prev, and
 * InitMoveHistory must run before any move because it sets maxCost and the first target.
 */
using UnityEngine;
using System.Collections.Generic;

public class  TestHunter : MonoBehaviour
{
    /// <summary>
    /// Pending cells, each stored as both key and value; a cell leaves when the hunter steps on it,
    /// and InitMoveHistory refills the set once it is empty.
    /// </summary>
    Dictionary<GameObject, GameObject> _moveHistory = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Cell count of the map, used as the "unreached" cost; a distance of maxCost or more is never
    /// chosen.
    /// </summary>
    int maxCost;

    public int cellX;
    public int cellY;

    public int CellCounter;

    /// <summary>
    /// Planned route with the next cell to enter at index 0; the hunter's own cell is never in it.
    /// </summary>
    List<TestCell> moveData = new List<TestCell>();

    public TestCell target;

    // Use this for initialization
    void Start ()
    {
	}

    // Update is called once per frame
    void Update ()
    {
	}
    
    public void MovePinPoint(int moveCount)
    {
        bool isTargetMove = false;
        bool isInitMoveHistory = false;
        
        // 예측 마크 수보다 분석된 움직임 크기가 적으면
        if (moveCount > moveData.Count)
        {
            SetMoveCountTarget(moveCount);
            // After a successful SetMoveCountTarget the route holds exactly moveCount cells, so
            // this only shortens the count for the A* fallback route.
            moveCount = Mathf.Min(moveCount, moveData.Count);
        }

        // This pass only updates the history and flags and does not move the hunter. Once the
        // history empties it stops, so later steps are neither removed from the history nor
        // checked against the target.
        for(int i = 0 ; i < moveCount; ++i)
        {
            GameObject obj = moveData[i].gameObject;
            if (_moveHistory.ContainsKey(obj))
            {
                _moveHistory.Remove(obj);

                if(_moveHistory.Count == 0)
                {
                    isInitMoveHistory = true;
                    break;
                }
            }

            if(moveData[i] == target)
            {
                isTargetMove = true;
            }
        }

        for(int i = 0 ; i < moveCount; ++i)
        {
            cellX = moveData[i].cellX;
            cellY = moveData[i].cellY;

            TestMain.Instance.OnUseCell(cellX, cellY);

            // When searchPlayer reports true, the remaining steps go to a new call, and this call
            // returns before the trimming and resets below.
            if (TestMain.Instance.searchPlayer())
            {
                ++i;
                int leftMove = moveCount - i;
                MovePinPoint(leftMove);
                return;
            }
        }

        moveData.RemoveRange(0, moveCount);

        // Rebuilding the history also picks a new target and replaces moveData.
        if (isInitMoveHistory)
        {
            InitMoveHistory(TestMain.Instance.cellData);
        }

        // The target lay on the path just walked, so a new nearest pending cell and its route are
        // chosen.
        if(isTargetMove)
        {
            SetTargetCell();
            FindTagetRoot();
        }
    }

    
    /// <summary>
    /// Walks moveCount steps and replans as often as needed. Example: with a 3-cell route and
    /// moveCount 5 it walks the 3 cells, replans, then calls Move(2).
    /// </summary>
    public void Move(int moveCount)
    {
        if(moveCount > moveData.Count)
        {
            int lastX = cellX;
            int lastY = cellY;
            for(int i = 0 ; i < moveData.Count; ++i)
            {
                lastX = cellX = moveData[i].cellX;
                lastY = cellY = moveData[i].cellY;
                TestMain.Instance.OnUseCell(lastX, lastY);

                GameObject hitObj = TestMain.Instance.GetCell(lastX, lastY);

                if (_moveHistory.ContainsKey(hitObj))
                {
                    _moveHistory.Remove(hitObj);

                    if(_moveHistory.Count == 0)
                    {
                        InitMoveHistory(TestMain.Instance.cellData);
                        // InitMoveHistory has already rebuilt moveData from the current cell, so
                        // the recursive call walks the fresh route with the steps already taken
                        // deducted.
                        Move(moveCount - (i + 1));
                        return;
                    }
                }
            }

            // The whole route was walked; FindTagetRoot clears moveData before refilling it, so no
            // RemoveRange is needed here.
            moveCount -= moveData.Count;
            SetTargetCell();
            FindTagetRoot();

            Move(moveCount);
            return;
        }

        for(int i = 0 ; i < moveCount; ++i)
        {
            cellX = moveData[i].cellX;
            cellY = moveData[i].cellY;

            TestMain.Instance.OnUseCell(cellX, cellY);

            GameObject hitObj = TestMain.Instance.GetCell(cellX, cellY);

            if (_moveHistory.ContainsKey(hitObj))
            {
                _moveHistory.Remove(hitObj);

                if (_moveHistory.Count == 0)
                {
                    InitMoveHistory(TestMain.Instance.cellData);
                    ++i;
                    int leftMove = moveCount - i;
                    Move(leftMove);
                    return;
                }
            }
        }

        moveData.RemoveRange(0, moveCount);

    }

    /// <summary>
    /// Up adds 1 to cellY. An unknown direction leaves the position unchanged but still reports and
    /// records the current cell.
    /// </summary>
    public void Move(Piece.MoveDirection dir)
    {
        switch(dir)
        {
            case Piece.MoveDirection.Up:
                ++cellY;
                break;
            case Piece.MoveDirection.Down:
                --cellY;
                break;
            case Piece.MoveDirection.Right:
                ++cellX;
                break;
            case Piece.MoveDirection.Left:
                --cellX;
                break;
            default:
                break;
        }

        TestMain.Instance.OnUseCell(cellX, cellY);

        GameObject hitObj = TestMain.Instance.GetCell(cellX, cellY);

        if (_moveHistory.ContainsKey(hitObj))
        {
            _moveHistory.Remove(hitObj);

            if(_moveHistory.Count == 0)
            {
                InitMoveHistory(TestMain.Instance.cellData);
            }
        }
    }

    /// <summary>
    /// True for any cell that is not pending: one already visited, the hunter's cell at the last
    /// reset, an ignored cell, or one outside the map.
    /// </summary>
    public bool IsMoveHistory(GameObject cell)
    {
        return !_moveHistory.ContainsKey(cell);
    }


    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so every index is valid, as long as
    /// at least one cell is pending.
    /// </summary>
    void SetRandomTargetCell()
    {
        List<KeyValuePair<GameObject, GameObject>> list = _moveHistory.ToDynList();
        GameObject obj = list[Random.Range(0, list.Count)].Key;

        target = obj.GetComponent<TestCell>();
    }

    /// <summary>
    /// Marks the hunter's cell with isMove true and every other cell false, and makes every cell
    /// pending except the hunter's and those in ignoreTargetCellData.
    /// </summary>
    public void InitMoveHistory(List<GameObject> mapData)
    {
        _moveHistory.Clear();

        maxCost = mapData.Count;

        GameObject current = TestMain.Instance.GetCell(cellX, cellY);

        for (int i = 0; i < mapData.Count; ++i)
        {
            GameObject obj = mapData[i];
            obj.GetComponent<TestCell>().isMove = false;

            if (current == obj)
            {
                obj.GetComponent<TestCell>().isMove = true;
                continue;
            }

            if (TestMain.Instance.ignoreTargetCellData.ContainsKey(obj))
            {
                continue;
            }

            _moveHistory.Add(obj, obj);
        }

        SetTargetCell();
        FindTagetRoot();
    }

    public void SetFindTarget(TestCell cell)
    {
        target = cell;
        FindTagetRoot();
    }

    /// <summary>
    /// Ties keep the first cell listed, and if no candidate is closer than maxCost the target
    /// becomes null. Example: with the hunter at (0,0), the cells (2,1) and (0,2) score 3 and 2, so
    /// (0,2) wins.
    /// </summary>
    void SetTargetCell()
    {
        List<KeyValuePair<GameObject, GameObject>> MoveData = _moveHistory.ToDynList();
        GameObject current   = TestMain.Instance.GetCell(cellX, cellY);
        TestCell playerCell  = current.GetComponent<TestCell>();
        TestCell bestCell    = null;
        int minCost = maxCost;

        foreach (KeyValuePair<GameObject, GameObject> data in MoveData)
        {
            GameObject obj = data.Key;

            // hs measures distance to target, so each candidate is briefly made the target in
            // order to score it.
            target = obj.GetComponent<TestCell>();

            int score = hs(playerCell); // 추정 비용
            if (score < minCost)
            {
                minCost = score;
                bestCell = target;
            }
        }
        
        target = bestCell;
    }

    bool SetMoveCountTarget(int moveSize)
    {
        open.Clear();
        moveData.Clear();

        GameObject current = TestMain.Instance.GetCell(cellX, cellY);
        TestCell playerCell = current.GetComponent<TestCell>();

        if(playerCell == null)
        {
            return false;
        }

        List<List<TestCell>> moveInfo = new List<List<TestCell>>();
        List<TestCell> path = new List<TestCell>();

        path.Add(playerCell);

        FindMoveCountTarget(playerCell, moveSize, ref moveInfo, path);

        // 추정 치를 찾았으면
        if (moveInfo.Count > 0)
        {
            // 그 중 아무거나 하나 선택
            moveData = moveInfo[Random.Range(0, moveInfo.Count)];
            // Every candidate path starts with the hunter's own cell, which is dropped here.
            moveData.RemoveAt(0);
            int n = 0;
            foreach (TestCell cell in moveData)
            {
                ++n;
                Debug.Log(n.ToString() + " " + cell.cellX.ToString() + " " + cell.cellY.ToString());
            }

            return true;
        }
        else
        {
            // No path of the requested length was found, so this falls back to the nearest target
            // and its A* route.
            SetTargetCell();
            FindTagetRoot();
        }

        return false;
    }

    /// <summary>
    /// Depth-first search that extends list, which ends at c, until the path holds moveSize more
    /// cells. A full-length path that contains target replaces every other path and ends the
    /// search. Otherwise the path is kept only if it passes a pending cell. Example: moveSize 2
    /// gives paths of three cells, start included.
    /// </summary>
    bool FindMoveCountTarget(TestCell c, int moveSize, ref List<List<TestCell>> moveInfo, List<TestCell> list)
    {
        --moveSize;

        for(int i = 0; i < checkXPos.Length; ++i)
        {
            GameObject hitObj = TestMain.Instance.GetCell(c.cellX + checkXPos[i], c.cellY + checkYPos[i]);

            if(hitObj == null)
            {
                continue;
            }

            TestCell node = hitObj.GetComponent<TestCell>();

            // list[Count - 2] is the cell before c, so only an immediate reversal is blocked; a
            // cell can still be reached again after a detour.
            if (list.Count > 1 && list[list.Count - 2] == node)
            {
                continue;
            }

            List<TestCell> path = new List<TestCell>(list);
            path.Add(node);

            // The path is scanned from its start, and the first pending cell accepts it and ends
            // the scan.
            if (moveSize < 1)
            {

                foreach(TestCell path_data in path)
                {
                    if(target == path_data)
                    {
                        moveInfo.Clear();
                        moveInfo.Add(path);

                        return true;
                    }

                    if (_moveHistory.ContainsKey(path_data.gameObject))
                    {
                        moveInfo.Add(path);
                        break;
                    }
                }
            }
            else if(FindMoveCountTarget(node, moveSize, ref moveInfo, path))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Paired offsets for the neighbours up, down, right and left.
    /// </summary>
    int[] checkXPos = { 0, 0,  1, -1};
    int[] checkYPos = { 1, -1, 0, 0};


    List<TestCell> open = new List<TestCell>();

    void FindTagetRoot()
    {
        open.Clear();
        moveData.Clear();

        foreach (GameObject cell in TestMain.Instance.cellData)
        {
            TestCell node = cell.GetComponent<TestCell>();
            node.Init();
            // maxCost acts as infinity, so any real path cost replaces it.
            node.fs = maxCost;
            node.gs = maxCost;
        }

        GameObject current = TestMain.Instance.GetCell(cellX, cellY);
        TestCell playerCell = current.GetComponent<TestCell>();

        if (playerCell == null) return;

        playerCell.gs = 0;
        playerCell.fs = playerCell.gs + hs(playerCell); ; 

        open.Add(playerCell);

        nextStep();

        // Follows the prev links back from target. If target was never reached, moveData holds
        // target alone. Example: hunter at (0,0), target (2,0) gives [(1,0), (2,0)].
        TestCell node2 = target.prev;

        moveData.Add(target);

        while (node2 != null && playerCell != node2)
        {
            moveData.Add(node2);
            node2 = node2.prev;
        }

        moveData.Reverse();
    }


    /// <summary>
    /// Recursion grows one level deeper for each expanded cell and stops once target is expanded or
    /// no open cell has fs below maxCost.
    /// </summary>
    void nextStep()
    {
        int minCost = maxCost;// min fs 구하기
        int minIndex = -1;
        TestCell current = null;

        for (int i = 0; i < open.Count; ++i)
        {
            TestCell node = open[i];

            // 탐색 완료 데이터라면
            if (node.done)
            {
                continue;   // 무시
            }

            if (node.fs < minCost)
            {
                minCost = node.fs;
                minIndex = i;
                current = node;
            }
        }

        if (current == null) return;

        open.RemoveRange(minIndex, 1);          // current 뽑기(open 리스트에서 제거)

        current.done = true;

        if (target == current)
        {
            return;
        }

        for (int i = 0; i < checkXPos.Length; ++i)
        {
            GameObject obj = TestMain.Instance.GetCell(current.cellX + checkXPos[i], current.cellY + checkYPos[i]);

            if(obj == null)
            {
                continue;
            }

            TestCell node = obj.GetComponent<TestCell>();

            if (node.done) continue;

            // hs(node) is on both sides, so this accepts only a lower gs. Example: expanding (0,0)
            // toward (2,0) gives (1,0) fs 2 and (0,1) fs 4.
            if (current.gs + 1 + hs(node) < node.fs)
            {
                node.gs = current.gs + 1;
                node.fs = node.gs + hs(node);
                node.prev = current;

                if (!open.Contains(node))
                {
                    open.Add(node);
                }
            }
        }

        nextStep();
    }

    // 휴리스틱(경험적 규칙)함수
    int hs(TestCell node)
    {
        // Manhattan distance never overestimates the step count on a grid with four neighbours and
        // steps of cost 1.
        return Mathf.Abs(node.cellX - target.cellX) + Mathf.Abs(node.cellY - target.cellY);
    }
}
