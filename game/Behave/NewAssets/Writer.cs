/*
 * Component marked RequiresRecords that holds a target Record, serialized by reference, and a
 * float Value.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {

[RequiresRecords]
[ProtoContract(Name = @"Writer")]
internal class Writer : Component {
  [global::ProtoBuf.ProtoMember(1, AsReference=true, Name = @"Target", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal Record m_Target;
  [global::ProtoBuf.ProtoMember(2, Name = @"Value", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal float m_Value;

  internal Writer ()
  {
  }
}

}
