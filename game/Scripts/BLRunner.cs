/*
 * Holds integer IDs for tree, record and action kinds, loads tree byte data per index once into a
 * lazily created shared instance, and builds a tree for a tree type.
 */
using System.Collections.Generic;
using Behave.Runtime;

public class BLRunner
{
	public enum TreeType
	{
		RunningSet_RunFromHunter	= 1,
		Unknown						= 2
	}

	public enum RecordType
	{ 
		Unknown = 3
	}
	
	public enum ActionType
	{
		AttackHunter		= 7,
		CalculateNewPlan	= 8,
		ContinueEscapePlan	= 9,
		TryDash				= 10,
		TryUseItem			= 11,
		Unknown				= 12
	}
	
	static RecordType[] er = new RecordType[0];

	private static BLRunner instance;
	private static BLRunner Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BLRunner();
			}
			
			return instance;
		}
	}

	private Dictionary<int, byte[]> treeData = new Dictionary<int, byte[]>();
	private Dictionary<int, byte[]> collectionData = new Dictionary<int, byte[]>();
	
	/// <summary>
	/// Loads the resource named BLRunnerT plus the index only on the first call for that index;
	/// later calls return the stored array, even a null one.
	/// </summary>
	public static byte[] TreeAssetData(int treeIDX, Tree tree)
	{
		if (!Instance.treeData.ContainsKey(treeIDX))
		{
			Instance.treeData[treeIDX] = Behave.Runtime.Resources.GetByteResource("BLRunnerT" + treeIDX, System.Reflection.Assembly.GetExecutingAssembly());
		}
		
		return Instance.treeData[treeIDX];
	}
	
	
	public static Behave.Runtime.Tree InstantiateTree(TreeType treeType, Behave.Runtime.IAgent agent)
	{
		return InstantiateTree(treeType, agent, null);
	}
	
	
	public static Behave.Runtime.Tree InstantiateTree(TreeType treeType, Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection)
	{
		switch (treeType)
		{
			case TreeType.RunningSet_RunFromHunter: return new BTRunnerT0(agent, collection);
			// Unknown and any other value return null.
			default: return null;
		}
	}
	
	
	public static bool IsAction(int id)
	{
		// Inclusive range: 7 through 12 count, including Unknown, while 6 and 13 do not.
		return id >= (int)ActionType.AttackHunter && id <= (int)ActionType.Unknown;
	}
}
