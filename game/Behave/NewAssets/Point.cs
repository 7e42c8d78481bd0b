using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// A canvas position; both coordinates are fixed 32-bit on the wire.
    /// </summary>
    [ProtoContract(Name = "Point")]
    internal class Point
    {
        [ProtoMember(1, Name = "X", DataFormat = DataFormat.FixedSize)]
        internal float m_X;
        [ProtoMember(2, Name = "Y", DataFormat = DataFormat.FixedSize)]
        internal float m_Y;

        internal Point() { }
    }
}
