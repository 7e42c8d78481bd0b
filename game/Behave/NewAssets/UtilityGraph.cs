/*
 * Record holding a root GraphNode; after deserialization Restore is called on a non-null root with
 * this graph.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
[ProtoContract(Name = @"UtilityGraph")]
	internal class UtilityGraph : Record {
	[ProtoMember(1, AsReference=true, Name = @"Root", DataFormat = DataFormat.Default)]
  internal GraphNode m_Root;

	private GraphNode m_SelectedNode;

	internal UtilityGraph ()
	{
	}

	[ProtoAfterDeserialization]
	internal void OnDeserialized ()
	{
		if (m_Root != null)
			m_Root.Restore (this);
	}
}
}
