using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// A node placed in the editor's canvas. Tag 101 identifies components in the data.
    /// </summary>
    [ProtoContract(Name = "Node")]
    [ProtoInclude(101, typeof(Component))]
    internal abstract class Node : Asset
    {
        [ProtoMember(1, Name = "Position")]
        internal Point m_Position;

        internal Node() { }
    }
}
