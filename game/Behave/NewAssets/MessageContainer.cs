/*
 * Wraps one protocol message for the wire: Type says which kind it is, and each payload property
 * can hold a message of that kind. Type is the only required member. Every payload is optional,
 * and a payload left null is not written, so a new container carries only its Type. Nothing in the
 * class ties Type to the payload that is set. Setting either one leaves all the others as they
 * are, so keeping them consistent is up to the code that fills the container.
 */
using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// One protocol message: its type and the payload of that type. Payload field numbers run
    /// from 2 in the order below and do not line up with the MessageType values.
    /// </summary>
    [ProtoContract(Name = "MessageContainer")]
    public class MessageContainer : ProtocolMessage
    {
        /// <summary>
        /// Backing field for Type. Until it is set, it holds MessageType's zero value, and that
        /// value is still written because Type is required.
        /// </summary>
        private MessageType m_Type;
        /// <summary>
        /// Payload backing fields follow. Each one starts null and stays null unless its property
        /// is set, and none of them is cleared when another is set.
        /// </summary>
        private BroadcastAvailable m_BroadcastAvailable;
        private InitialStateEnd m_InitialStateEnd;
        private AddAgent m_AddAgent;
        private AddTree m_AddTree;
        private AddAgentTrees m_AddAgentTrees;
        private UpdateTree m_UpdateTree;
        private SetTreePlugged m_SetTreePlugged;
        private TickTree m_TickTree;
        private ResetTree m_ResetTree;
        private AddOverride m_AddOverride;
        private RemoveOverride m_RemoveOverride;
        private UpdateOverride m_UpdateOverride;
        private RemoveTree m_RemoveTree;
        private RemoveAgent m_RemoveAgent;
        private AddBreakPoint m_AddBreakPoint;
        private RemoveBreakPoint m_RemoveBreakPoint;
        private UpdateBreakPoint m_UpdateBreakPoint;
        private AddCollection m_AddCollection;
        private UpdateCollection m_UpdateCollection;
        private RemoveCollection m_RemoveCollection;
        private Ping m_Ping;

        /// <summary>
        /// protobuf-net creates instances through this parameterless constructor when reading, then
        /// fills only the fields found in the data. Payloads absent from the data stay null.
        /// </summary>
        public MessageContainer()
        {
        }

        /// <summary>
        /// IsRequired makes field 1 be written even when it equals the enum's default, so every
        /// serialized container carries its type.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "Type", DataFormat = DataFormat.Default)]
        public MessageType Type { get { return m_Type; } set { m_Type = value; } }
        /// <summary>
        /// Each payload is a nested message under its own field number. These numbers are part of
        /// the wire format, so renumbering one keeps data written earlier, or a peer built with the
        /// old numbers, from finding that payload.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "BroadcastAvailable", DataFormat = DataFormat.Default)]
        public BroadcastAvailable BroadcastAvailable { get { return m_BroadcastAvailable; } set { m_BroadcastAvailable = value; } }
        [ProtoMember(3, IsRequired = false, Name = "InitialStateEnd", DataFormat = DataFormat.Default)]
        public InitialStateEnd InitialStateEnd { get { return m_InitialStateEnd; } set { m_InitialStateEnd = value; } }
        [ProtoMember(4, IsRequired = false, Name = "AddAgent", DataFormat = DataFormat.Default)]
        public AddAgent AddAgent { get { return m_AddAgent; } set { m_AddAgent = value; } }
        [ProtoMember(5, IsRequired = false, Name = "AddTree", DataFormat = DataFormat.Default)]
        public AddTree AddTree { get { return m_AddTree; } set { m_AddTree = value; } }
        [ProtoMember(6, IsRequired = false, Name = "AddAgentTrees", DataFormat = DataFormat.Default)]
        public AddAgentTrees AddAgentTrees { get { return m_AddAgentTrees; } set { m_AddAgentTrees = value; } }
        [ProtoMember(7, IsRequired = false, Name = "UpdateTree", DataFormat = DataFormat.Default)]
        public UpdateTree UpdateTree { get { return m_UpdateTree; } set { m_UpdateTree = value; } }
        [ProtoMember(8, IsRequired = false, Name = "SetTreePlugged", DataFormat = DataFormat.Default)]
        public SetTreePlugged SetTreePlugged { get { return m_SetTreePlugged; } set { m_SetTreePlugged = value; } }
        [ProtoMember(9, IsRequired = false, Name = "TickTree", DataFormat = DataFormat.Default)]
        public TickTree TickTree { get { return m_TickTree; } set { m_TickTree = value; } }
        [ProtoMember(10, IsRequired = false, Name = "ResetTree", DataFormat = DataFormat.Default)]
        public ResetTree ResetTree { get { return m_ResetTree; } set { m_ResetTree = value; } }
        [ProtoMember(11, IsRequired = false, Name = "AddOverride", DataFormat = DataFormat.Default)]
        public AddOverride AddOverride { get { return m_AddOverride; } set { m_AddOverride = value; } }
        [ProtoMember(12, IsRequired = false, Name = "RemoveOverride", DataFormat = DataFormat.Default)]
        public RemoveOverride RemoveOverride { get { return m_RemoveOverride; } set { m_RemoveOverride = value; } }
        [ProtoMember(13, IsRequired = false, Name = "UpdateOverride", DataFormat = DataFormat.Default)]
        public UpdateOverride UpdateOverride { get { return m_UpdateOverride; } set { m_UpdateOverride = value; } }
        [ProtoMember(14, IsRequired = false, Name = "RemoveTree", DataFormat = DataFormat.Default)]
        public RemoveTree RemoveTree { get { return m_RemoveTree; } set { m_RemoveTree = value; } }
        [ProtoMember(15, IsRequired = false, Name = "RemoveAgent", DataFormat = DataFormat.Default)]
        public RemoveAgent RemoveAgent { get { return m_RemoveAgent; } set { m_RemoveAgent = value; } }
        [ProtoMember(16, IsRequired = false, Name = "AddBreakPoint", DataFormat = DataFormat.Default)]
        public AddBreakPoint AddBreakPoint { get { return m_AddBreakPoint; } set { m_AddBreakPoint = value; } }
        [ProtoMember(17, IsRequired = false, Name = "RemoveBreakPoint", DataFormat = DataFormat.Default)]
        public RemoveBreakPoint RemoveBreakPoint { get { return m_RemoveBreakPoint; } set { m_RemoveBreakPoint = value; } }
        [ProtoMember(18, IsRequired = false, Name = "UpdateBreakPoint", DataFormat = DataFormat.Default)]
        public UpdateBreakPoint UpdateBreakPoint { get { return m_UpdateBreakPoint; } set { m_UpdateBreakPoint = value; } }
        [ProtoMember(19, IsRequired = false, Name = "AddCollection", DataFormat = DataFormat.Default)]
        public AddCollection AddCollection { get { return m_AddCollection; } set { m_AddCollection = value; } }
        [ProtoMember(20, IsRequired = false, Name = "UpdateCollection", DataFormat = DataFormat.Default)]
        public UpdateCollection UpdateCollection { get { return m_UpdateCollection; } set { m_UpdateCollection = value; } }
        [ProtoMember(21, IsRequired = false, Name = "RemoveCollection", DataFormat = DataFormat.Default)]
        public RemoveCollection RemoveCollection { get { return m_RemoveCollection; } set { m_RemoveCollection = value; } }
        /// <summary>
        /// Ping uses the highest field number, 22. A further payload needs a new, unused number
        /// rather than a reused or shifted one.
        /// </summary>
        [ProtoMember(22, IsRequired = false, Name = "Ping", DataFormat = DataFormat.Default)]
        public Ping Ping { get { return m_Ping; } set { m_Ping = value; } }
    }
}
