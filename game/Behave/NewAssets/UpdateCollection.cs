/*
 * Message carrying a collection ID together with an array of record IDs and an array of float
 * record values.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"UpdateCollection")]
public class UpdateCollection : ProtocolMessage {

  private int m_ID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ID {
    get { return m_ID; }
    set { m_ID = value; }
  }

  private int[] m_RecordIDs;
  /// <summary>
  /// Without IsPacked, protobuf-net writes each array element as its own repeated field entry.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"RecordIDs", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int[] RecordIDs {
    get { return m_RecordIDs; }
    set { m_RecordIDs = value; }
  }

  private float[] m_RecordValues;
  [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"RecordValues", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public float[] RecordValues {
    get { return m_RecordValues; }
    set { m_RecordValues = value; }
  }
}
}
