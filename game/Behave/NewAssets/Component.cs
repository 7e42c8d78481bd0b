/*
 * Abstract base for tree components, with OutputComponent, Reference, Action, Writer and Tester
 * included under tags 101 to 105. It holds the owning tree, input connection, flags, context,
 * comment and parameters as members 1 to 7; the tree, input and parameters are AsReference, so
 * shared objects keep their identity.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;
using UnityEngine;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "Component")]
    [ProtoInclude(101, typeof(OutputComponent))]
    [ProtoInclude(102, typeof(Reference))]
    [ProtoInclude(103, typeof(Action))]
    [ProtoInclude(104, typeof(Writer))]
    [ProtoInclude(105, typeof(Tester))]
    internal abstract class Component : Node
    {
        public const float kDefaultYPosition = 70f;

        [ProtoMember(1, AsReference = true, Name = "Tree")]
        internal Tree m_Tree;

        [ProtoMember(2, AsReference = true, Name = "Input")]
        internal Connection m_Input;

        [ProtoMember(3, Name = "Invert")]
        internal bool m_Invert;

        [ProtoMember(4, Name = "Instant")]
        internal bool m_Instant;

        [ProtoMember(5, Name = "Context")]
        internal string m_Context = string.Empty;

        [ProtoMember(6, Name = "Comment")]
        internal string m_Comment = string.Empty;

        [ProtoMember(7, AsReference = true, Name = "Parameters")]
        internal List<Parameter> m_Parameters = new List<Parameter>();

        internal Component() { }

        /// <summary>
        /// Clears each parameter's back-link to this component. The method is virtual, so
        /// subclasses can extend it.
        /// </summary>
        internal virtual void Pack()
        {
            foreach (var parameter in m_Parameters)
            {
                parameter.m_Component = null;
            }
        }

        /// <summary>
        /// The reverse of Pack: sets every parameter's back-link to this component again.
        /// </summary>
        internal virtual void Unpack()
        {
            foreach (var parameter in m_Parameters)
            {
                parameter.m_Component = this;
            }
        }

        public Tree Tree { get { return m_Tree; } }
        /// <summary>
        /// Returns an empty string when m_Context is null or empty, so callers never get null.
        /// </summary>
        public string Context { get { return string.IsNullOrEmpty(m_Context) ? string.Empty : m_Context; } }
    }
}
