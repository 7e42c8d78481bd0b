/*
 * Component leaf that carries a name, a string parameter and a float parameter as protobuf tags 1
 * to 3. A new Action is named NewAction with an empty string and a zero float.
 */
using System;

using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Action")]
    internal class Action : Component
    {
        [ProtoMember(1, Name = "Name")]
        internal string m_Name = "NewAction";
        [ProtoMember(2, Name = "StringParameter")]
        internal string m_StringParameter = string.Empty;
        [ProtoMember(3, Name = "FloatParameter")]
        internal float m_FloatParameter = 0f;

        internal Action() { }

        public string Name { get { return m_Name; } }
        public string StringParameter { get { return m_StringParameter; } }
    }
}
