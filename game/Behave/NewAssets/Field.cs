/*
 * Record subtype holding one float default value at tag 1, zero for a new Field.
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Field")]
    internal class Field : Record
    {
        [ProtoMember(1, Name = "DefaultValue")]
        internal float m_DefaultValue = 0f;

        internal Field() { }
    }
}
