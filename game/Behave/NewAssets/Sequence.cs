/*
 * Output component type that adds no serialized fields.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
[ProtoContract(Name = @"Sequence")]
internal class Sequence : OutputComponent {
  internal Sequence ()
  {
  }
}
}
