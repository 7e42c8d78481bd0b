/*
 * Asset linking an OutputComponent to a Component, both AsReference so the endpoints resolve to
 * the same instances after reading, plus a boolean Control at tag 3.
 */
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Connection")]
    internal class Connection : Asset
    {
        [ProtoMember(1, AsReference = true, Name = "From")]
        internal OutputComponent m_From;
        [ProtoMember(2, AsReference = true, Name = "To")]
        internal Component m_To;
        [ProtoMember(3, Name = "Control")]
        internal bool m_Control;

        internal Connection() { }

        public OutputComponent From { get { return this.m_From; } }
    }
}
