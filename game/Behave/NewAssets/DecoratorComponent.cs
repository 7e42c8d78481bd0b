/*
 * Abstract OutputComponent holding a Control connection AsReference. protobuf-net stores the
 * Interrupter and Repeater subtypes under include tags 101 and 102.
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "DecoratorComponent")]
    [ProtoInclude(101, typeof(Interrupter))]
    [ProtoInclude(102, typeof(Repeater))]
    internal abstract class DecoratorComponent : OutputComponent
    {
        [ProtoMember(1, AsReference = true, Name = "Control")]
        internal Connection m_Control;

        internal DecoratorComponent() { }
    }
}
