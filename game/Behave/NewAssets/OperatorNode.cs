/*
 * A combine node that keeps its children as serialized references, alongside an operator type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "OperatorNode")]
    internal class OperatorNode : CombineNode
    {
        [ProtoMember(1, AsReference = true, Name = "Children")]
        internal List<GraphNode> m_Children = new List<GraphNode>();
        [ProtoMember(2, Name = "Type")]
        internal OperatorType m_Type;

        internal OperatorNode() { }

        /// <summary>
        /// A read-only wrapper over m_Children, so later changes to the list show through it.
        /// </summary>
        public override ReadOnlyCollection<GraphNode> Children { get { return m_Children.AsReadOnly(); } }
    }
}
