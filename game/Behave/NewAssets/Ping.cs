/*
 * A protocol message carrying one required 64-bit Ticks value; MessageContainer holds it as
 * payload field 22.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Ping")]
    public class Ping : ProtocolMessage
    {
        private long m_Ticks;

        public Ping()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "Ticks", DataFormat = DataFormat.Default)]
        public long Ticks { get { return m_Ticks; } set { m_Ticks = value; } }
    }
}
