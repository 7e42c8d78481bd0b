/*
 * Decorator component type that adds no fields of its own.
 */
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
[ProtoContract(Name = @"Repeater")]
internal class Repeater : DecoratorComponent {
  internal Repeater ()
  {
  }
}
}
