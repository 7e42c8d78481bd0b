/*
 * Message reporting a tree's ID, active component ID and plugged flag, optionally with a nested
 * UpdateTree for a subtree.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"UpdateTree")]
public class UpdateTree : ProtocolMessage {

  private int m_ID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ID {
    get { return m_ID; }
    set { m_ID = value; }
  }

  private int m_ActiveComponentID;
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"ActiveComponentID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ActiveComponentID {
    get { return m_ActiveComponentID; }
    set { m_ActiveComponentID = value; }
  }

  private bool m_Plugged;
  [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Plugged", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public bool Plugged {
    get { return m_Plugged; }
    set { m_Plugged = value; }
  }

  private UpdateTree m_SubtreeUpdate;
  /// <summary>
  /// The only optional field: protobuf-net omits it when it is null. Since its type is UpdateTree,
  /// updates can nest, for example tree 1 carrying subtree 5, which carries subtree 9.
  /// </summary>
  [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"SubtreeUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public UpdateTree SubtreeUpdate {
    get { return m_SubtreeUpdate; }
    set { m_SubtreeUpdate = value; }
  }

}
}
