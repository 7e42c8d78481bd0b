/*
 * Protocol message with no fields, so only its type is sent.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "InitialStateEnd")]
    public class InitialStateEnd : ProtocolMessage
    {
        public InitialStateEnd()
        {
        }
    }
}
