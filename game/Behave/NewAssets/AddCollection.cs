/*
 * Protocol message carrying a collection's ID and name, its serialized asset as raw bytes, and two
 * arrays of record IDs and record names. All five are required protobuf members with tags 1 to 5,
 * backed by private fields. Nothing in this class parses AssetData or checks that the two record
 * arrays match in length.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AddCollection")]
    public class AddCollection : ProtocolMessage
    {
        private int m_ID;
        private string m_Name;		
        private byte[] m_AssetData;
        private int[] m_RecordIDs;
        private string[] m_RecordNames;
		
        public AddCollection()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = "ID", DataFormat = DataFormat.Default)]
        public int ID { get { return m_ID; } set { m_ID = value; } }
        [ProtoMember(2, IsRequired = true, Name = "Name", DataFormat = DataFormat.Default)]
        public string Name { get { return m_Name; } set { m_Name = value; } }
        /// <summary>
        /// A byte array goes out as a single length-delimited protobuf field, so the message grows
        /// by the full size of the asset data.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = "AssetData", DataFormat = DataFormat.Default)]
        public byte[] AssetData { get { return m_AssetData; } set { m_AssetData = value; } }
        [ProtoMember(4, IsRequired = true, Name = "RecordIDs", DataFormat = DataFormat.Default)]
        public int[] RecordIDs { get { return m_RecordIDs; } set { m_RecordIDs = value; } }
        [ProtoMember(5, IsRequired = true, Name = "RecordNames", DataFormat = DataFormat.Default)]
        public string[] RecordNames { get { return m_RecordNames; } set { m_RecordNames = value; } }
    }
}
