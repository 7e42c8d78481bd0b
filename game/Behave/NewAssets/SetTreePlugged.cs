/*
 * Message setting whether the tree with a given ID is plugged; both fields are required, so a
 * false flag and a zero ID are still written.
 */
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets {

[ProtoContract(Name = @"SetTreePlugged")]
public class SetTreePlugged : ProtocolMessage {

  private int m_ID;
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.Default)]
  public int ID {
    get { return m_ID; }
    set { m_ID = value; }
  }
  private bool m_Plugged;
  [ProtoMember(2, IsRequired = true, Name = @"Plugged", DataFormat = DataFormat.Default)]
  public bool Plugged {
    get { return m_Plugged; }
    set { m_Plugged = value; }
  }

}
}
