/*
 * Asset holding an auto-launch flag and a default frequency. A new instance sets the frequency to
 * 20 before any deserialized value replaces it.
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "DebuggerSettings")]
    internal class DebuggerSettings : Asset
    {
        [ProtoMember(1, Name = "AutoLaunch")]
        internal bool m_AutoLaunch;
        [ProtoMember(2, Name = "DefaultFrequency")]
        internal int m_DefaultFrequency = 20;

        public DebuggerSettings()
        {
        }
    }
}
