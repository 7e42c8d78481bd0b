/*
 * Abstract base of the asset types. Its dirty flag and editor data are NonSerialized and have no
 * ProtoMember, so no contract here writes them.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [Serializable] 
    internal abstract class Asset
    {
        [NonSerialized]
        private bool m_IsDirty;

        [NonSerialized]
        private IEditorData m_EditorData;

        internal Asset() { }
    }
}
