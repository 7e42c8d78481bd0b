/*
 * CombineNode whose children list is AsReference, with a gate type and a precision that defaults
 * to 2. Children returns a read-only wrapper, so callers cannot add or remove children through it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "GateNode")]
    internal class GateNode : CombineNode
    {
        [ProtoMember(1, AsReference = true, Name = "Children")]
        internal List<GraphNode> m_Children = new List<GraphNode>();
        [ProtoMember(2, Name = "Type")]
        internal GateType m_Type;
        [ProtoMember(3, Name = "Precision")]
        internal int m_Precision = 2;

        internal GateNode() { }

        public override ReadOnlyCollection<GraphNode> Children { get { return m_Children.AsReadOnly(); } }
    }
}
