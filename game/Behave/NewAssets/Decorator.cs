/*
 * OutputComponent carrying a name, a string parameter and a float parameter, marked with the
 * Deprecated attribute. A new one is named NewDecorator.
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Decorator")]
    [Deprecated]
    internal class Decorator : OutputComponent
    {
        [ProtoMember(1, Name = "Name")]
        internal string m_Name = "NewDecorator";
        [ProtoMember(2, Name = "StringParameter")]
        internal string m_StringParameter = string.Empty;
        [ProtoMember(3, Name = "FloatParameter")]
        internal float m_FloatParameter = 0f;

        internal Decorator() { }
    }
}
