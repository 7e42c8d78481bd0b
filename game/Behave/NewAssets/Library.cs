using System.Collections.Generic;

using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// The root asset: trees, agent blueprints, records and collections of one library.
    /// </summary>
    [ProtoContract(Name = "Library")]
    internal class Library : Asset
    {
        [ProtoMember(1, AsReference = true, Name = "Trees")]
        internal List<Tree> m_Trees = new List<Tree>();
        [ProtoMember(2, AsReference = true, Name = "AgentBlueprints")]
        internal List<AgentBlueprint> m_AgentBlueprints = new List<AgentBlueprint>();
        [ProtoMember(3, Name = "MandatoryActions")]
        internal List<string> m_MandatoryActions = new List<string>();
        [ProtoMember(4, Name = "MandatoryContexts")]
        internal List<string> m_MandatoryContexts = new List<string>();
        [ProtoMember(5, Name = "DebuggerSettings")]
        internal DebuggerSettings m_DebuggerSettings = new DebuggerSettings();
        [ProtoMember(6, AsReference = true, Name = "Records")]
        internal List<Record> m_Records = new List<Record>();
        [ProtoMember(7, AsReference = true, Name = "Collections")]
        internal List<Collection> m_Collections = new List<Collection>();
        [ProtoMember(8, AsReference = true, Name = "NullRecord")]
        internal Record m_NullRecord;

        internal Library() { }

        /// <summary>
        /// Trees are packed while they are written, so parameters carry no component link on the
        /// wire; OnPostSerialization unpacks them again.
        /// </summary>
        internal void OnPreSerialization()
        {
            foreach (var tree in m_Trees)
                tree.Pack();
        }

        internal void OnPostSerialization()
        {
            foreach (var tree in m_Trees)
                tree.Unpack();
        }

        /// <summary>
        /// After reading, every tree is unpacked so its components and parameters are linked again.
        /// </summary>
        internal void OnDeserialized()
        {
            foreach (var tree in m_Trees)
                tree.Unpack();
        }
    }
}
