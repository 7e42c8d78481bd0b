/*
 * Abstract graph node that combines children; protobuf-net stores OperatorNode and GateNode under
 * include tags 101 and 102. Restore sets the graph on this node, then for each child points the
 * child's parent back here and restores it recursively, rebuilding links that are not serialized.
 */
using System.Collections.ObjectModel;

using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "CombineNode")]
    [ProtoInclude(101, typeof(OperatorNode))]
    [ProtoInclude(102, typeof(GateNode))]
    internal abstract class CombineNode : GraphNode
    {
        [ProtoMember(1, AsReference = true, Name = "Comment")]
        internal string m_Comment;

        public abstract ReadOnlyCollection<GraphNode> Children { get; }

        internal CombineNode() { }

        public override void Restore(UtilityGraph graph)
        {
            base.Restore(graph);
            foreach (var child in Children)
            {
                child.Parent = this;
                child.Restore(graph);
            }
        }
    }
}
