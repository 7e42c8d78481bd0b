/*
 * Message removing the breakpoint identified by a tree ID and a component ID.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"RemoveBreakPoint")]
public class RemoveBreakPoint : ProtocolMessage {

  private int m_TreeID;
  /// <summary>
  /// Both fields are required, so protobuf-net writes each one even when it is zero rather than
  /// dropping it as a default.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"TreeID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int TreeID {
    get { return m_TreeID; }
    set { m_TreeID = value; }
  }

  private int m_ComponentID;
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"ComponentID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ComponentID {
    get { return m_ComponentID; }
    set { m_ComponentID = value; }
  }

}
}
