/*
 * Maps tree, record and action identifiers for a Behave runtime library and builds tree objects by
 * tree type. It also loads each tree's byte data from assembly resources and caches it per index
 * in one lazily created shared instance.
 */
using System.Collections.Generic;
using System.Reflection;
using Behave.Runtime;

public class BLHunter
{
	public enum TreeType
	{
		HuntingSet_HuntRunner = 1,
		HuntingSet_HuntRunner_new,
		Unknown
	}

	public enum RecordType
	{
		Unknown = 4
	}

	public enum ActionType
	{
		ChaseRunner = 8,
		ChaseRunners,
		ContinueConfusedAnimation,
		ContinueOverrideEffect,
		ContinueScanArea,
		ContinueSupriseAnimation,
		ContinueToClosestSound,
		ContinueToHighPriorityLocation,
		ContinueToNextSearchPoint,
		GetNextSearchPoint,
		RunOutOfSpawnBox,
		StartConfusedAnimation,
		StartGoingToHighPriorityLocation,
		StartOverrideEffect,
		StartScanArea,
		StartSupriseAnimation,
		Unknown
	}

	private Dictionary<int, byte[]> treeData = new Dictionary<int, byte[]>();
	private Dictionary<int, byte[]> collectionData = new Dictionary<int, byte[]>();
	private static RecordType[] er = new RecordType[0];
	private static BLHunter instance;

	/// <summary>
	/// The resource is loaded only on the first call for an index, and later calls return the
	/// cached array. The name is the prefix plus the index, so index 0 reads BLHunterT0.
	/// </summary>
	public static byte[] TreeAssetData(int treeIDX, Tree tree)
	{
		if (!Instance.treeData.ContainsKey(treeIDX))
		{
			Instance.treeData[treeIDX] = Resources.GetByteResource("BLHunterT" + treeIDX, Assembly.GetExecutingAssembly());
		}
		return Instance.treeData[treeIDX];
	}

	public static Tree InstantiateTree(TreeType treeType, IAgent agent)
	{
		return InstantiateTree(treeType, agent, null);
	}

	/// <summary>
	/// TreeType.Unknown or any other unmatched value returns null, so callers must check the
	/// result.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, IAgent agent, ICollection collection)
	{
		switch (treeType)
		{
			case TreeType.HuntingSet_HuntRunner:
				return new BTHunterT0(agent, collection);
			case TreeType.HuntingSet_HuntRunner_new:
				return new BTHunterT1(agent, collection);
			default:
				return null;
		}
	}

	public static bool IsAction(int id)
	{
		// Accepts 8 through 24, the ActionType values from ChaseRunner up to and including
		// ActionType.Unknown.
		return id > 7 && id < 25;
	}

	private static BLHunter Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BLHunter();
			}
			return instance;
		}
	}
}
