/*
 * Message setting an override on a tree. The override is identified by TreeID and Name and carries
 * an integer Value and an Enabled flag; all four fields are required and always written.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"UpdateOverride")]
public class UpdateOverride : ProtocolMessage {

  private int m_TreeID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"TreeID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int TreeID {
    get { return m_TreeID; }
    set { m_TreeID = value; }
  }

  private string m_Name;
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public string Name {
    get { return m_Name; }
    set { m_Name = value; }
  }

  private int m_Value;
  /// <summary>
  /// An integer, unlike the float values carried by UpdateCollection and Writer.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Value", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int Value {
    get { return m_Value; }
    set { m_Value = value; }
  }

  private bool m_Enabled;
  [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"Enabled", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public bool Enabled {
    get { return m_Enabled; }
    set { m_Enabled = value; }
  }

}
}
