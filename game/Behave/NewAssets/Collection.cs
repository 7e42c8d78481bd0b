/*
 * Asset grouping Records under a name and a Library. Library and Records are AsReference, so
 * shared instances keep their identity across a round trip. ToString gives the name.
 */
using System.Collections.Generic;

using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Collection")]
    internal class Collection : Asset
    {
        [ProtoMember(1, AsReference = true, Name = "Library")]
        internal Library m_Library;
        [ProtoMember(2, Name = "Name")]
        internal string m_Name;
        [ProtoMember(3, AsReference = true, Name = "Records")]
        internal List<Record> m_Records = new List<Record>();

        internal Collection() { }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
