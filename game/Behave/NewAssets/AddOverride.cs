/*
 * Protocol message holding a tree ID, a name, an integer value and an enabled flag as tags 1 to 4.
 * All four are required, so a zero Value or a false Enabled is still emitted.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddOverride")]
    public class AddOverride : ProtocolMessage
    {
        private int m_TreeID;
        private string m_Name;
        private int m_Value;
        private bool m_Enabled;

        public AddOverride()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "TreeID", DataFormat = DataFormat.Default)]
        public int TreeID { get { return m_TreeID; } set { m_TreeID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "Name", DataFormat = DataFormat.Default)]
        public string Name { get { return m_Name; } set { m_Name = value; } }
        [ProtoMember(3, IsRequired = true, Name = "Value", DataFormat = DataFormat.Default)]
        public int Value { get { return m_Value; } set { m_Value = value; } }
        /// <summary>
        /// Enabled is separate from Value, so a message can carry a value together with a false
        /// flag.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = "Enabled", DataFormat = DataFormat.Default)]
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }
}
