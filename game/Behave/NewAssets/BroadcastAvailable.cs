/*
 * Protocol message announcing a network endpoint as address bytes, port and a UTC timestamp in
 * ticks, tags 1 to 3. The parameterless constructor leaves them unset for protobuf-net to fill.
 */
using System;
using System.Net;

using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "BroadcastAvailable")]
    public class BroadcastAvailable : ProtocolMessage
    {
        private byte[] m_IP;
        private int m_Port;
        private long m_Ticks;
		
        public BroadcastAvailable()
        {
        }

        /// <summary>
        /// GetAddressBytes yields 4 bytes for an IPv4 address and 16 for IPv6, so a receiver can
        /// tell the family from the IP array's length.
        /// </summary>
        public BroadcastAvailable(IPEndPoint endPoint)
        {
            m_IP = endPoint.Address.GetAddressBytes();
            m_Port = endPoint.Port;
            // Ticks are 100-nanosecond intervals taken in UTC, so values from machines in
            // different time zones compare directly.
            m_Ticks = DateTime.UtcNow.Ticks;            
        }
		
        [ProtoMember(1, IsRequired = true, Name = "IP", DataFormat = DataFormat.Default)]
        public byte[] IP { get { return m_IP; } set { m_IP = value; } }
        [ProtoMember(2, IsRequired = true, Name = "Port", DataFormat = DataFormat.Default)]
        public int Port { get { return m_Port; } set { m_Port = value; } }
        [ProtoMember(3, IsRequired = true, Name = "Ticks", DataFormat = DataFormat.Default)]
        public long Ticks { get { return m_Ticks; } set { m_Ticks = value; } }
    }
}
