/*
 * Component holding a target Record serialized by reference, a TesterType, a float Value and an
 * integer Precision.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {

[RequiresRecords]
[ProtoContract(Name = @"Tester")]
internal class Tester : Component {
	[ProtoMember(1, AsReference=true, Name = @"Target", DataFormat = DataFormat.Default)]
	internal Record m_Target;

  [global::ProtoBuf.ProtoMember(2, Name = @"Type", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal TesterType m_Type;

  [global::ProtoBuf.ProtoMember(3, Name = @"Value", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal float m_Value;

  [global::ProtoBuf.ProtoMember(4, Name = @"Precision", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal int m_Precision;

  internal Tester ()
  {
  }
}

}
