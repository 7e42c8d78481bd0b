/*
 * Protocol message pairing an agent ID with an array of tree IDs, tags 1 and 2. protobuf-net reads
 * and writes both through the property accessors over private fields.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddAgentTrees")]
    public class AddAgentTrees : ProtocolMessage
    {
        private int m_ID;
        private int[] m_TreeIDs;

        public AddAgentTrees()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "ID", DataFormat = DataFormat.Default)]
        public int ID { get { return m_ID; } set { m_ID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "TreeIDs", DataFormat = DataFormat.Default)]
        public int[] TreeIDs { get { return m_TreeIDs; } set { m_TreeIDs = value; } }
    }
}
