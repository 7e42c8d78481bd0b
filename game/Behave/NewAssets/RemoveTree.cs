/*
 * Message naming a tree to remove by integer ID; the required field is written even when it is
 * zero.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"RemoveTree")]
public class RemoveTree : ProtocolMessage {

  private int m_ID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ID {
    get { return m_ID; }
    set { m_ID = value; }
  }

}
}
