/*
 * Message enabling or disabling the breakpoint at a tree ID and component ID; all three fields are
 * required, so protobuf-net writes them even when they are zero or false.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"UpdateBreakPoint")]
public class UpdateBreakPoint : ProtocolMessage {

  private int m_TreeID;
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

  private bool m_Enabled;
  /// <summary>
  /// A false value is written explicitly rather than omitted as a default.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Enabled", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public bool Enabled {
    get { return m_Enabled; }
    set { m_Enabled = value; }
  }

}
}
