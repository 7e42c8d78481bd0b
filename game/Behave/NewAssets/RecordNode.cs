/*
 * Graph node pointing at a Record, which is serialized by reference so the target keeps its
 * identity.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
[ProtoContract(Name = @"RecordNode")]
internal class RecordNode : GraphNode {
  [ProtoMember(1, AsReference=true, Name = @"Target", DataFormat = DataFormat.Default)]
  internal Record m_Target;

  internal RecordNode ()
  {
  }
}
}
