/*
 * Serialized as a decorator component, adding no fields of its own.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Interrupter")]
    internal class Interrupter : DecoratorComponent
    {
        internal Interrupter() { }
    }
}
