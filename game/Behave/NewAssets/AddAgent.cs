/*
 * Protocol message holding an agent's integer ID and name as tags 1 and 2. IsRequired makes
 * protobuf-net emit ID even when it is zero.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddAgent")]
    public class AddAgent : ProtocolMessage
    {
        private int m_ID;
        private string m_Name;

        public AddAgent()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "ID", DataFormat = DataFormat.Default)]
        public int ID { get { return m_ID; } set { m_ID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "Name", DataFormat = DataFormat.Default)]
        public string Name { get { return m_Name; } set { m_Name = value; } }
    }
}
