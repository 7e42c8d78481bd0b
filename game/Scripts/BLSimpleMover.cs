/*
 * Supplies behaviour-tree data for a simple mover. Tree bytes are loaded by resource name from the
 * executing assembly and cached per tree index in one lazily created shared instance. A factory
 * switch turns a TreeType into a tree object, and integer ids are classified as actions by range.
 */
using System.Collections.Generic;
using System.Reflection;
using Behave.Runtime;

public class BLSimpleMover {
    private static BLSimpleMover instance;

    /// <summary>
    /// Cache of raw tree bytes keyed by tree index, filled on first request in TreeAssetData.
    /// </summary>
    private Dictionary<int, byte[]> treeData = new Dictionary<int, byte[]>();
    private Dictionary<int, byte[]> collectionData = new Dictionary<int, byte[]>();

    private static RecordType[] er = new RecordType[0];

    private static BLSimpleMover Instance {
        get {
            if (instance == null) {
                instance = new BLSimpleMover();
            }
            return instance;
        }
    }

    public enum ActionType {
        CalculateCurve = 9,
        ContinueCurrentPathCurve = 10,
        ContinueToDestination = 11,
        GetNextDestination = 12,
        NotifyTrafficController = 13,
        WaitAtIntersection = 14,
        WaitForAgentToMove = 15,
        WaitForParticipatingAgentToMove = 16,
        Unknown = 17,
        IsCurrentPathRunning = 19,
        IsNoAgentAhead = 20
    }

    public enum RecordType {
        Unknown = 5
    }

    public enum TreeType {
        SimpleMover_MoveStopOnCollide = 1,
        SimpleMover_MoveStopOnCollide_Car = 2,
        SimpleMover_MoveStopOnCollide_ContinuePathSubtree = 3,
        Unknown = 4
    }

    /// <summary>
    /// Loads at most once per index. For example, treeIDX 2 reads resource "BLSimpleMoverT2", and
    /// later calls return the same stored array.
    /// </summary>
    public static byte[] TreeAssetData(int treeIDX, Tree tree) {
        if (!Instance.treeData.ContainsKey(treeIDX)) {
            Instance.treeData[treeIDX] = Resources.GetByteResource("BLSimpleMoverT" + treeIDX, Assembly.GetExecutingAssembly());
        }
        return Instance.treeData[treeIDX];
    }

    public static Tree InstantiateTree(TreeType treeType, IAgent agent)
    {
        return InstantiateTree(treeType, agent, null);
    }

    /// <summary>
    /// Each of the first three TreeType values maps to its own class. Unknown or any other value
    /// returns null, so callers must check.
    /// </summary>
    public static Tree InstantiateTree(TreeType treeType, IAgent agent, ICollection collection)
    {
        TreeType selectedType = treeType;
        switch (selectedType)
        {
            case TreeType.SimpleMover_MoveStopOnCollide:
                return new BTSimpleMoverT0(agent, collection);
            case TreeType.SimpleMover_MoveStopOnCollide_Car:
                return new BTSimpleMoverT1(agent, collection);
            case TreeType.SimpleMover_MoveStopOnCollide_ContinuePathSubtree:
                return new BTSimpleMoverT2(agent, collection);
            default:
                return null;
        }
    }

    /// <summary>
    /// True for 9 through 17, matching ActionType from CalculateCurve to Unknown. 19 and 20 fall
    /// outside and return false.
    /// </summary>
    public static bool IsAction(int id) {
        return id > 8 && id <= 17;
    }
}
