/*
 * Graph leaf holding one float, which is 1 for a new node; its contract name is ConstNode.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "ConstNode")]
    internal class ConstantNode : GraphNode
    {
        [ProtoMember(1, Name = "Value")]
        internal float m_Value = 1f;

        internal ConstantNode() { }
    }
}
