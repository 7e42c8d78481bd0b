using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// ComponentCompletionType has no zero member, so it starts at One.
    /// </summary>
    [ProtoContract(Name = "Parallel")]
    internal class Parallel : OutputComponent
    {
        [ProtoMember(1, Name = "ComponentCompletion")]
        internal ComponentCompletionType m_ComponentCompletion = ComponentCompletionType.One;
        [ProtoMember(2, Name = "ChildCompletion")]
        internal ChildCompletionType m_ChildCompletion;

        internal Parallel() { }
    }
}
