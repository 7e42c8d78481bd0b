/*
 * Named record asset that belongs to a library; protobuf-net subtype tags 101 to 103 let Field,
 * UtilityGraph and UtilityCurve be written and read back as Records.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
[ProtoContract(Name = @"Record")]
[ProtoInclude(101, typeof (Field))]
[ProtoInclude(102, typeof (UtilityGraph))]
[ProtoInclude(103, typeof (UtilityCurve))]
internal class Record : Asset {
	/// <summary>
	/// Stored as a reference, so a Library shared by many records is written once and restored as
	/// one object.
	/// </summary>
	[ProtoMember(1, AsReference=true, Name = @"Library", DataFormat = DataFormat.Default)]
	internal Library m_Library;
	
  [global::ProtoBuf.ProtoMember(2, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal string m_Name = "NewRecord";
  
  [global::ProtoBuf.ProtoMember(3, Name = @"Comment", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal string m_Comment = string.Empty;

  internal Record ()
  {
  }

  public string Name {
    get { return m_Name; }
  }

  public override string ToString ()
  {
    return Name;
  }
}
}
