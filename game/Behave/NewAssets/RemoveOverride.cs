/*
 * Message removing an override, identified by a tree ID and an override name.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"RemoveOverride")]
public class RemoveOverride : ProtocolMessage {

  private int m_TreeID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"TreeID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int TreeID {
    get { return m_TreeID; }
    set { m_TreeID = value; }
  }

  private string m_Name;
  /// <summary>
  /// Required like TreeID, so protobuf-net always writes both, including a TreeID of zero.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public string Name {
    get { return m_Name; }
    set { m_Name = value; }
  }

}
}
