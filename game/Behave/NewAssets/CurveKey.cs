/*
 * Asset for one curve key, a float index and value. ToString uses the current culture, so index
 * 0.5 and value 1 may print as "Index = 0,5, Value = 1".
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "CurveKey")]
    internal class CurveKey : Asset
    {
        [ProtoMember(1, Name = "Index")]
        internal float m_Index;
        [ProtoMember(2, Name = "Value")]
        internal float m_Value;

        internal CurveKey() { }

        public float Index { get { return m_Index; } }
        public float Value { get { return m_Value; } }

        public override string ToString()
        {
            return string.Format("Index = {0}, Value = {1}", Index, Value);
        }
    }
}
