/*
 * Abstract base for protocol-buffer messages; implementing IExtensible lets protobuf-net keep
 * unknown fields in a lazily created extension object.
 */
using System;
using ProtoBuf;
using Behave.NewAssets;

namespace Behave.NewAssets
{
	[Serializable]
	public abstract class ProtocolMessage : IExtensible
	{
		private IExtension m_ExtensionObject;

		protected ProtocolMessage ()
		{
		}

		IExtension IExtensible.GetExtensionObject (bool createIfMissing)
		{
			return Extensible.GetExtensionObject (ref m_ExtensionObject, createIfMissing);
		}
	}
}
