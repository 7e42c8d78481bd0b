/*
 * Protocol message holding a tree ID and a component ID as required tags 1 and 2, so zero IDs are
 * still written.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddBreakPoint")]
    public class AddBreakPoint : ProtocolMessage
    {
        private int m_TreeID;
        private int m_ComponentID;

        public AddBreakPoint()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "TreeID", DataFormat = DataFormat.Default)]
        public int TreeID { get { return m_TreeID; } set { m_TreeID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "ComponentID", DataFormat = DataFormat.Default)]
        public int ComponentID { get { return m_ComponentID; } set { m_ComponentID = value; } }
    }
}
