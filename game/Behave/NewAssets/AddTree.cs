/*
 * Protocol message carrying a tree's ID and name, its serialized asset as raw bytes, and the names
 * of library actions. These are required protobuf tags 1 to 4 over private fields.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddTree")]
    public class AddTree : ProtocolMessage
    {
        private int m_ID;
        private string m_Name;		
        private byte[] m_AssetData;
        private string[] m_LibraryActionNames;
        
        public AddTree()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "ID", DataFormat = DataFormat.Default)]
        public int ID { get { return m_ID; } set { m_ID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "Name", DataFormat = DataFormat.Default)]
        public string Name { get { return m_Name; } set { m_Name = value; } }
        [ProtoMember(3, IsRequired = true, Name = "AssetData", DataFormat = DataFormat.Default)]
        public byte[] AssetData { get { return m_AssetData; } set { m_AssetData = value; } }
        /// <summary>
        /// A string array becomes a repeated protobuf field, with one entry written per name in
        /// array order.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = "LibraryActionNames", DataFormat = DataFormat.Default)]
        public string[] LibraryActionNames { get { return m_LibraryActionNames; } set { m_LibraryActionNames = value; } }
    }
}
