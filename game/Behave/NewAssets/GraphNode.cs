/*
 * Abstract base of utility graph nodes, with its subtypes under include tags 101 to 103. The graph
 * and parent links are not protobuf members; Restore and CombineNode set them after reading.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "GraphNode")]
    [ProtoInclude(101, typeof(CombineNode))]
    [ProtoInclude(102, typeof(ConstantNode))]
    [ProtoInclude(103, typeof(RecordNode))]
    internal abstract class GraphNode : Asset
    {
        internal UtilityGraph m_Graph;
        internal CombineNode m_Parent;

        internal GraphNode() { }
        internal CombineNode Parent { set { m_Parent = value; } }

        public virtual void Restore(UtilityGraph graph)
        {
            m_Graph = graph;
        }
    }
}
