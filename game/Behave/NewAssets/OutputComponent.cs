using System.Collections.Generic;

using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// A component with outgoing connections. The ProtoInclude tags 101–106 identify subtypes in
    /// the data.
    /// </summary>
    [ProtoContract(Name = "OutputComponent")]
    [ProtoInclude(101, typeof(Decorator))]
    [ProtoInclude(102, typeof(DecoratorComponent))]
    [ProtoInclude(103, typeof(Sequence))]
    [ProtoInclude(104, typeof(Selector))]
    [ProtoInclude(105, typeof(PrioritySelector))]
    [ProtoInclude(106, typeof(Parallel))]
    internal abstract class OutputComponent : Component
    {
        /// <summary>
        /// AsReference keeps each connection the same instance that the tree and the target hold.
        /// </summary>
        [ProtoMember(1, AsReference = true, Name = "Output")]
        internal List<Connection> m_Output = new List<Connection>();

        internal OutputComponent() { }
    }
}
