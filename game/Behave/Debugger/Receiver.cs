/*
 * Declares the callback signature for handling a received protocol message and its sender.
 */
using Behave.NewAssets;
using ProtoBuf;
using ProtocolMessage = Behave.NewAssets.ProtocolMessage;

namespace Behave.Debugger
{
	delegate void ProtocolMessageHandler (ProtocolMessage message,
	                                      Interface sender);
}
