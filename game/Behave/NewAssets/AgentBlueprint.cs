/*
 * Asset naming an agent and its base class, plus the trees it supports. The tree list is
 * AsReference, so a Tree shared with other objects in the same stream keeps its identity when read
 * back. ToString returns the name, or null if unset.
 */
using System.Collections.Generic;

using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "AgentBlueprint")]
    internal class AgentBlueprint : Asset
    {
        [ProtoMember(1, Name = "Name")]
        internal string m_Name;
        [ProtoMember(2, Name = "BaseClass")]
        internal string m_BaseClass;
        [ProtoMember(3, AsReference = true, Name = "SupportedTrees")]
        internal List<Tree> m_SupportedTrees = new List<Tree>();

        internal AgentBlueprint() { }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
