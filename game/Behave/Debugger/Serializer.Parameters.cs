/*
 * Reads and writes protobuf wire data for the debugger's message container and for the parameter,
 * parameter value, ping and point types, as static overloads on a partial TypeModel subclass. Each
 * Write first checks that the object is exactly the declared type, then emits only the fields that
 * differ from zero or null, except the ping's tick count, which is always sent. Each Read loops
 * over field headers until the reader reports none left. It creates the target lazily on the first
 * field and registers it with the reader, fills or merges fields into it, and still returns a new
 * instance for an empty body. Nested payloads go through StartSubItem and EndSubItem around the
 * matching Read overload, and parameter and component references go through BclHelpers net-object
 * calls whose numeric key is the same on the write and read sides. Unknown fields are kept as
 * extension data on the container and the ping, and are discarded on the other types.
 */
using System;
using Behave;
using Behave.NewAssets;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Behave.Debugger
{
    internal sealed partial class Serializer : TypeModel
    {
        /// <summary>
        /// Decodes a container in which field 1 holds the message kind as an integer and fields 2
        /// to 22 each hold one nested payload. When c is non-null the fields merge into that
        /// object; otherwise an instance is created at the first field, or at the end if no field
        /// arrives. Fields are handled in whatever order they come, and nothing here checks that
        /// Type agrees with the payload present or that only one payload is set.
        /// </summary>
        private static Behave.NewAssets.MessageContainer Read(Behave.NewAssets.MessageContainer c, ProtoReader e)
        {
            // Holds the kind decoded from field 1; it is copied into the container right after
            // each field 1, so when the field repeats the last occurrence wins.
            MessageType x = default(MessageType);
            int num;
            // ReadFieldHeader returns the next field number, and returns zero once the current
            // message or sub-item is exhausted, which ends the loop.
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // The object is created only when the first field is seen, so a
                        // caller-supplied c is never replaced; NoteObject registers the new
                        // instance with the reader before any member is filled, which
                        // protobuf-net's reference tracking relies on.
                        if (c == null)
                        {
                            MessageContainer messageContainer = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer, e);
                            c = messageContainer;
                        }
                        // The alias is taken after the lazy creation, so the Type assignment below
                        // lands on the same object that is finally returned.
                        MessageContainer messageContainer2 = c;
                        // The wire value is a plain int32 mapped member by member rather than
                        // cast, so the enum's own numeric values do not have to equal the wire
                        // numbers; for example, wire value 9 becomes MessageType.TickTree and wire
                        // value 20 becomes MessageType.Ping.
                        int value = e.ReadInt32();
                        switch (value)
                        {
                            case 0:
                                x = MessageType.BroadcastAvailable;
                                break;
                            case 1:
                                x = MessageType.InitialStateEnd;
                                break;
                            case 2:
                                x = MessageType.AddAgent;
                                break;
                            case 3:
                                x = MessageType.AddTree;
                                break;
                            case 4:
                                x = MessageType.AddAgentTrees;
                                break;
                            case 5:
                                x = MessageType.AddCollection;
                                break;
                            case 6:
                                x = MessageType.UpdateTree;
                                break;
                            case 7:
                                x = MessageType.UpdateCollection;
                                break;
                            case 8:
                                x = MessageType.SetTreePlugged;
                                break;
                            case 9:
                                x = MessageType.TickTree;
                                break;
                            case 10:
                                x = MessageType.ResetTree;
                                break;
                            case 11:
                                x = MessageType.AddOverride;
                                break;
                            case 12:
                                x = MessageType.RemoveOverride;
                                break;
                            case 13:
                                x = MessageType.UpdateOverride;
                                break;
                            case 14:
                                x = MessageType.RemoveTree;
                                break;
                            case 15:
                                x = MessageType.RemoveAgent;
                                break;
                            case 16:
                                x = MessageType.RemoveCollection;
                                break;
                            case 17:
                                x = MessageType.AddBreakPoint;
                                break;
                            case 18:
                                x = MessageType.RemoveBreakPoint;
                                break;
                            case 19:
                                x = MessageType.UpdateBreakPoint;
                                break;
                            case 20:
                                x = MessageType.Ping;
                                break;
                            default:
                                // A wire value outside 0 to 20 raises an enum exception through
                                // the reader, so an unknown kind aborts the whole read instead of
                                // being stored on the container.
                                e.ThrowEnumException(typeof(MessageType), value);
                                break;
                        }
                        messageContainer2.Type = x;
                        break;
                    case 2:
                    {
                        // Every payload case has the same shape: make sure the container exists,
                        // then decode the nested message in place and attach it.
                        if (c == null)
                        {
                            MessageContainer messageContainer3 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer3, e);
                            c = messageContainer3;
                        }
                        MessageContainer messageContainer4 = c;
                        // The current payload is passed into the nested Read, so a second field 2
                        // in the same body merges into the object already attached instead of
                        // starting from scratch.
                        BroadcastAvailable broadcastAvailable = c.BroadcastAvailable;
                        // StartSubItem reads the length prefix and confines the reader to the
                        // nested message; the token must be handed back to EndSubItem after the
                        // nested Read, or the reader's position and nesting depth would not return
                        // to the container.
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        BroadcastAvailable broadcastAvailable2 = Read(broadcastAvailable, e);
                        ProtoReader.EndSubItem(token, e);
                        // The property is assigned only when the nested Read returns an object, so
                        // an existing payload is never cleared by this step.
                        if (broadcastAvailable2 != null)
                        {
                            messageContainer4.BroadcastAvailable = broadcastAvailable2;
                        }
                        break;
                    }
                    // Field 3 carries the InitialStateEnd payload, whose kind has wire value 1 in
                    // field 1.
                    case 3:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer5 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer5, e);
                            c = messageContainer5;
                        }
                        MessageContainer messageContainer6 = c;
                        InitialStateEnd initialStateEnd = c.InitialStateEnd;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        InitialStateEnd initialStateEnd2 = Read(initialStateEnd, e);
                        ProtoReader.EndSubItem(token, e);
                        if (initialStateEnd2 != null)
                        {
                            messageContainer6.InitialStateEnd = initialStateEnd2;
                        }
                        break;
                    }
                    // Field 4 carries AddAgent; for the payloads from BroadcastAvailable through
                    // AddAgentTrees the field number is the kind's wire value plus two, here 2 + 2
                    // = 4.
                    case 4:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer7 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer7, e);
                            c = messageContainer7;
                        }
                        MessageContainer messageContainer8 = c;
                        AddAgent addAgent = c.AddAgent;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddAgent addAgent2 = Read(addAgent, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addAgent2 != null)
                        {
                            messageContainer8.AddAgent = addAgent2;
                        }
                        break;
                    }
                    // Field 5 carries AddTree, whose kind has wire value 3.
                    case 5:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer9 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer9, e);
                            c = messageContainer9;
                        }
                        MessageContainer messageContainer10 = c;
                        AddTree addTree = c.AddTree;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddTree addTree2 = Read(addTree, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addTree2 != null)
                        {
                            messageContainer10.AddTree = addTree2;
                        }
                        break;
                    }
                    // Field 6 carries AddAgentTrees, whose kind has wire value 4.
                    case 6:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer11 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer11, e);
                            c = messageContainer11;
                        }
                        MessageContainer messageContainer12 = c;
                        AddAgentTrees addAgentTrees = c.AddAgentTrees;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddAgentTrees addAgentTrees2 = Read(addAgentTrees, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addAgentTrees2 != null)
                        {
                            messageContainer12.AddAgentTrees = addAgentTrees2;
                        }
                        break;
                    }
                    // Field 7 carries UpdateTree even though its kind has wire value 6, because
                    // the collection kinds at wire values 5 and 7 have their payloads further down
                    // at fields 19 and 20.
                    case 7:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer13 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer13, e);
                            c = messageContainer13;
                        }
                        MessageContainer messageContainer14 = c;
                        UpdateTree updateTree = c.UpdateTree;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        UpdateTree updateTree2 = Read(updateTree, e);
                        ProtoReader.EndSubItem(token, e);
                        if (updateTree2 != null)
                        {
                            messageContainer14.UpdateTree = updateTree2;
                        }
                        break;
                    }
                    case 8:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer15 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer15, e);
                            c = messageContainer15;
                        }
                        MessageContainer messageContainer16 = c;
                        SetTreePlugged setTreePlugged = c.SetTreePlugged;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        SetTreePlugged setTreePlugged2 = Read(setTreePlugged, e);
                        ProtoReader.EndSubItem(token, e);
                        if (setTreePlugged2 != null)
                        {
                            messageContainer16.SetTreePlugged = setTreePlugged2;
                        }
                        break;
                    }
                    // Field 9 carries TickTree, matching its kind's wire value 9; fields 7 to 18
                    // hold the tree, override, agent and breakpoint payloads in MessageType order
                    // with the collection kinds left out.
                    case 9:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer17 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer17, e);
                            c = messageContainer17;
                        }
                        MessageContainer messageContainer18 = c;
                        TickTree tickTree = c.TickTree;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        TickTree tickTree2 = Read(tickTree, e);
                        ProtoReader.EndSubItem(token, e);
                        if (tickTree2 != null)
                        {
                            messageContainer18.TickTree = tickTree2;
                        }
                        break;
                    }
                    // Field 10 carries ResetTree, kind wire value 10.
                    case 10:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer19 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer19, e);
                            c = messageContainer19;
                        }
                        MessageContainer messageContainer20 = c;
                        ResetTree resetTree = c.ResetTree;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        ResetTree resetTree2 = Read(resetTree, e);
                        ProtoReader.EndSubItem(token, e);
                        if (resetTree2 != null)
                        {
                            messageContainer20.ResetTree = resetTree2;
                        }
                        break;
                    }
                    case 11:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer21 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer21, e);
                            c = messageContainer21;
                        }
                        MessageContainer messageContainer22 = c;
                        AddOverride addOverride = c.AddOverride;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddOverride addOverride2 = Read(addOverride, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addOverride2 != null)
                        {
                            messageContainer22.AddOverride = addOverride2;
                        }
                        break;
                    }
                    case 12:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer23 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer23, e);
                            c = messageContainer23;
                        }
                        MessageContainer messageContainer24 = c;
                        RemoveOverride removeOverride = c.RemoveOverride;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        RemoveOverride removeOverride2 = Read(removeOverride, e);
                        ProtoReader.EndSubItem(token, e);
                        if (removeOverride2 != null)
                        {
                            messageContainer24.RemoveOverride = removeOverride2;
                        }
                        break;
                    }
                    case 13:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer25 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer25, e);
                            c = messageContainer25;
                        }
                        MessageContainer messageContainer26 = c;
                        UpdateOverride updateOverride = c.UpdateOverride;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        UpdateOverride updateOverride2 = Read(updateOverride, e);
                        ProtoReader.EndSubItem(token, e);
                        if (updateOverride2 != null)
                        {
                            messageContainer26.UpdateOverride = updateOverride2;
                        }
                        break;
                    }
                    // Field 14 carries RemoveTree, kind wire value 14; fields 11 to 13 before it
                    // hold the three override payloads.
                    case 14:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer27 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer27, e);
                            c = messageContainer27;
                        }
                        MessageContainer messageContainer28 = c;
                        RemoveTree removeTree = c.RemoveTree;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        RemoveTree removeTree2 = Read(removeTree, e);
                        ProtoReader.EndSubItem(token, e);
                        if (removeTree2 != null)
                        {
                            messageContainer28.RemoveTree = removeTree2;
                        }
                        break;
                    }
                    case 15:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer29 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer29, e);
                            c = messageContainer29;
                        }
                        MessageContainer messageContainer30 = c;
                        RemoveAgent removeAgent = c.RemoveAgent;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        RemoveAgent removeAgent2 = Read(removeAgent, e);
                        ProtoReader.EndSubItem(token, e);
                        if (removeAgent2 != null)
                        {
                            messageContainer30.RemoveAgent = removeAgent2;
                        }
                        break;
                    }
                    // Field 16 carries AddBreakPoint even though its kind has wire value 17, since
                    // RemoveCollection at wire value 16 has its payload at field 21.
                    case 16:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer31 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer31, e);
                            c = messageContainer31;
                        }
                        MessageContainer messageContainer32 = c;
                        AddBreakPoint addBreakPoint = c.AddBreakPoint;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddBreakPoint addBreakPoint2 = Read(addBreakPoint, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addBreakPoint2 != null)
                        {
                            messageContainer32.AddBreakPoint = addBreakPoint2;
                        }
                        break;
                    }
                    case 17:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer33 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer33, e);
                            c = messageContainer33;
                        }
                        MessageContainer messageContainer34 = c;
                        RemoveBreakPoint removeBreakPoint = c.RemoveBreakPoint;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        RemoveBreakPoint removeBreakPoint2 = Read(removeBreakPoint, e);
                        ProtoReader.EndSubItem(token, e);
                        if (removeBreakPoint2 != null)
                        {
                            messageContainer34.RemoveBreakPoint = removeBreakPoint2;
                        }
                        break;
                    }
                    case 18:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer35 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer35, e);
                            c = messageContainer35;
                        }
                        MessageContainer messageContainer36 = c;
                        UpdateBreakPoint updateBreakPoint = c.UpdateBreakPoint;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        UpdateBreakPoint updateBreakPoint2 = Read(updateBreakPoint, e);
                        ProtoReader.EndSubItem(token, e);
                        if (updateBreakPoint2 != null)
                        {
                            messageContainer36.UpdateBreakPoint = updateBreakPoint2;
                        }
                        break;
                    }
                    // Fields 19, 20 and 21 carry the collection payloads, so payload field numbers
                    // do not follow MessageType order: AddCollection has kind wire value 5 but its
                    // payload at field 19.
                    case 19:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer37 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer37, e);
                            c = messageContainer37;
                        }
                        MessageContainer messageContainer38 = c;
                        AddCollection addCollection = c.AddCollection;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        AddCollection addCollection2 = Read(addCollection, e);
                        ProtoReader.EndSubItem(token, e);
                        if (addCollection2 != null)
                        {
                            messageContainer38.AddCollection = addCollection2;
                        }
                        break;
                    }
                    // Field 22 carries the Ping payload, whose kind has the highest wire value,
                    // 20.
                    case 20:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer39 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer39, e);
                            c = messageContainer39;
                        }
                        MessageContainer messageContainer40 = c;
                        UpdateCollection updateCollection = c.UpdateCollection;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        UpdateCollection updateCollection2 = Read(updateCollection, e);
                        ProtoReader.EndSubItem(token, e);
                        if (updateCollection2 != null)
                        {
                            messageContainer40.UpdateCollection = updateCollection2;
                        }
                        break;
                    }
                    case 21:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer41 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer41, e);
                            c = messageContainer41;
                        }
                        MessageContainer messageContainer42 = c;
                        RemoveCollection removeCollection = c.RemoveCollection;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        RemoveCollection removeCollection2 = Read(removeCollection, e);
                        ProtoReader.EndSubItem(token, e);
                        if (removeCollection2 != null)
                        {
                            messageContainer42.RemoveCollection = removeCollection2;
                        }
                        break;
                    }
                    case 22:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer43 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer43, e);
                            c = messageContainer43;
                        }
                        MessageContainer messageContainer44 = c;
                        Ping ping = c.Ping;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        Ping ping2 = Read(ping, e);
                        ProtoReader.EndSubItem(token, e);
                        if (ping2 != null)
                        {
                            messageContainer44.Ping = ping2;
                        }
                        break;
                    }
                    // Unknown field numbers are kept on the container through AppendExtensionData
                    // instead of being skipped, unlike the SkipField used by the Parameter,
                    // ParameterValue and Point readers.
                    default:
                    {
                        if (c == null)
                        {
                            MessageContainer messageContainer45 = new MessageContainer();
                            ProtoReader.NoteObject(messageContainer45, e);
                            c = messageContainer45;
                        }
                        e.AppendExtensionData(c);
                        break;
                    }
                }
            }
            // Reached with c still null only when no instance was supplied and the body held no
            // fields, as for a zero-length nested payload; a fresh container is returned, so this
            // method never returns null.
            if (c == null)
            {
                MessageContainer messageContainer46 = new MessageContainer();
                ProtoReader.NoteObject(messageContainer46, e);
                c = messageContainer46;
            }
            return c;
        }

        /// <summary>
        /// Encodes a parameter as up to three fields: field 1 is the component as a tracked net
        /// object, field 2 is the parameter type and field 3 is the name. A null component, a null
        /// name or a type whose underlying value is zero is left out, and Read then leaves the
        /// matching member untouched.
        /// </summary>
        private static void Write(Behave.NewAssets.Parameter c, ProtoWriter e)
        {
            // Only the exact type is accepted: a subclass instance throws through
            // ThrowUnexpectedSubtype, because this routine writes only the base fields.
            if (c.GetType() != typeof(Behave.NewAssets.Parameter))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Parameter), c.GetType());
            }
            Component component = c.m_Component;
            if (component != null)
            {
                // The net-object encoding is length-delimited, hence WireType.String. With
                // AsReference a component already written in this stream is written again only as
                // a reference, and the key 22 is the same one passed to ReadNetObject in the
                // Parameter Read.
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                BclHelpers.WriteNetObject(component, e, 22, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
            }
            ParameterType type = c.m_Type;
            // The test compares the enum's underlying value with zero, not its wire number, so a
            // type whose underlying value is zero is never written and a reader keeps whatever
            // m_Type the target already had.
            if (type != 0)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.Variant, e);
                // Each member maps to an explicit wire number (Context to 0, String to 1, Float to
                // 2), mirroring the switch in the Parameter Read; any other value throws through
                // ThrowEnumException.
                switch (type)
                {
                    case ParameterType.Context:
                        ProtoWriter.WriteInt32(0, e);
                        break;
                    case ParameterType.String:
                        ProtoWriter.WriteInt32(1, e);
                        break;
                    case ParameterType.Float:
                        ProtoWriter.WriteInt32(2, e);
                        break;
                    default:
                        ProtoWriter.ThrowEnumException(e, type);
                        break;
                }
            }
            string name = c.m_Name;
            // A null name writes nothing, and Read assigns m_Name only when a field 3 arrives.
            if (name != null)
            {
                ProtoWriter.WriteFieldHeader(3, WireType.String, e);
                ProtoWriter.WriteString(name, e);
            }
        }

        /// <summary>
        /// Decodes the three parameter fields into c, or into a new instance created at the first
        /// field; each field may arrive in any order and a repeated field overwrites the earlier
        /// result.
        /// </summary>
        private static Behave.NewAssets.Parameter Read(Behave.NewAssets.Parameter c, ProtoReader e)
        {
            // Starts at the enum default and is copied into m_Type right after each field 2 is
            // decoded.
            ParameterType x = default(ParameterType);
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parameter parameter = new Behave.NewAssets.Parameter();
                            ProtoReader.NoteObject(parameter, e);
                            c = parameter;
                        }
                        Behave.NewAssets.Parameter parameter2 = c;
                        // The current component is passed in so the helper can work with an object
                        // already seen in this stream; the key 22 and the AsReference and
                        // UseConstructor options are the same ones the Parameter Write uses.
                        Component component = (Component)BclHelpers.ReadNetObject(c.m_Component, e, 22, typeof(Component), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                        // A null result leaves the existing component in place rather than
                        // clearing it.
                        if (component != null)
                        {
                            parameter2.m_Component = component;
                        }
                        break;
                    }
                    case 2:
                        if (c == null)
                        {
                            Behave.NewAssets.Parameter parameter3 = new Behave.NewAssets.Parameter();
                            ProtoReader.NoteObject(parameter3, e);
                            c = parameter3;
                        }
                        Behave.NewAssets.Parameter parameterForType = c;
                        // Wire value 2, for example, becomes ParameterType.Float; values other
                        // than 0, 1 and 2 throw through the reader.
                        int value = e.ReadInt32();
                        switch (value)
                        {
                            case 0:
                                x = ParameterType.Context;
                                break;
                            case 1:
                                x = ParameterType.String;
                                break;
                            case 2:
                                x = ParameterType.Float;
                                break;
                            default:
                                e.ThrowEnumException(typeof(ParameterType), value);
                                break;
                        }
                        parameterForType.m_Type = x;
                        break;
                    case 3:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parameter parameter4 = new Behave.NewAssets.Parameter();
                            ProtoReader.NoteObject(parameter4, e);
                            c = parameter4;
                        }
                        Behave.NewAssets.Parameter parameter5 = c;
                        string text = e.ReadString();
                        // The name is assigned only for a non-null string, so an existing name is
                        // never reset to null here.
                        if (text != null)
                        {
                            parameter5.m_Name = text;
                        }
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parameter parameter6 = new Behave.NewAssets.Parameter();
                            ProtoReader.NoteObject(parameter6, e);
                            c = parameter6;
                        }
                        // Unrecognized fields are consumed and dropped, so they do not come back
                        // when the parameter is written again.
                        e.SkipField();
                        break;
                    }
                }
            }
            // An empty body with no supplied instance still yields a new Parameter, so the result
            // is never null.
            if (c == null)
            {
                Behave.NewAssets.Parameter parameter7 = new Behave.NewAssets.Parameter();
                ProtoReader.NoteObject(parameter7, e);
                c = parameter7;
            }
            return c;
        }

        /// <summary>
        /// Encodes a parameter value as a tracked reference to its parameter in field 1, an
        /// optional string in field 2 and an optional float in field 3, after the exact-type check.
        /// </summary>
        private static void Write(Behave.NewAssets.ParameterValue c, ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.ParameterValue))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.ParameterValue), c.GetType());
            }
            Behave.NewAssets.Parameter parameter = c.m_Parameter;
            if (parameter != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                // The parameter goes out as a net object with AsReference, so several values
                // pointing at the same Parameter share one encoded copy within the stream; the key
                // 40 matches the one passed to ReadNetObject in the ParameterValue Read.
                BclHelpers.WriteNetObject(parameter, e, 40, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
            }
            string text = c.m_StringValue;
            // A null string is omitted, while any non-null string, however short, is written.
            if (text != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, e);
                ProtoWriter.WriteString(text, e);
            }
            float num = c.m_FloatValue;
            // Zero is skipped: 0f and -0f both compare equal to 0f and are left out, while NaN
            // compares unequal and is written. A skipped value reads back as whatever m_FloatValue
            // the target already holds.
            if (num != 0f)
            {
                // Fixed32 carries the four bytes of the single-precision value exactly, with no
                // varint step.
                ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, e);
                ProtoWriter.WriteSingle(num, e);
            }
        }

        /// <summary>
        /// Decodes into c or a lazily created instance; the parameter and the string overwrite only
        /// when the read yields non-null, while the float is assigned straight from each field 3.
        /// </summary>
        private static Behave.NewAssets.ParameterValue Read(Behave.NewAssets.ParameterValue c, ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.ParameterValue parameterValue = new Behave.NewAssets.ParameterValue();
                            ProtoReader.NoteObject(parameterValue, e);
                            c = parameterValue;
                        }
                        Behave.NewAssets.ParameterValue parameterValue2 = c;
                        // Passing the current m_Parameter lets the helper work from an object
                        // already registered in this stream; the key 40 and the options are the
                        // same ones the ParameterValue Write uses.
                        Behave.NewAssets.Parameter parameter = (Behave.NewAssets.Parameter)BclHelpers.ReadNetObject(c.m_Parameter, e, 40, typeof(Behave.NewAssets.Parameter), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                        if (parameter != null)
                        {
                            parameterValue2.m_Parameter = parameter;
                        }
                        break;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.ParameterValue parameterValue3 = new Behave.NewAssets.ParameterValue();
                            ProtoReader.NoteObject(parameterValue3, e);
                            c = parameterValue3;
                        }
                        Behave.NewAssets.ParameterValue parameterValue4 = c;
                        string text = e.ReadString();
                        if (text != null)
                        {
                            parameterValue4.m_StringValue = text;
                        }
                        break;
                    }
                    case 3:
                        if (c == null)
                        {
                            Behave.NewAssets.ParameterValue parameterValue5 = new Behave.NewAssets.ParameterValue();
                            ProtoReader.NoteObject(parameterValue5, e);
                            c = parameterValue5;
                        }
                        // ReadSingle consumes four bytes; if field 3 repeats, the later value
                        // overwrites the earlier one.
                        c.m_FloatValue = e.ReadSingle();
                        break;
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.ParameterValue parameterValue6 = new Behave.NewAssets.ParameterValue();
                            ProtoReader.NoteObject(parameterValue6, e);
                            c = parameterValue6;
                        }
                        // Unknown fields are consumed and discarded rather than kept as extension
                        // data.
                        e.SkipField();
                        break;
                    }
                }
            }
            // An empty body with no supplied instance ends with a fresh ParameterValue, so null is
            // never returned.
            if (c == null)
            {
                Behave.NewAssets.ParameterValue parameterValue7 = new Behave.NewAssets.ParameterValue();
                ProtoReader.NoteObject(parameterValue7, e);
                c = parameterValue7;
            }
            return c;
        }

        /// <summary>
        /// Writes the tick count as field 1 with no zero check, so a Ping always carries an
        /// explicit Ticks even when it is 0, then appends any extension data the ping holds.
        /// </summary>
        private static void Write(Ping c, ProtoWriter e)
        {
            if (c.GetType() != typeof(Ping))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(Ping), c.GetType());
            }
            long ticks = c.Ticks;
            // Variant with WriteInt64 uses plain varint encoding, so a negative tick count takes
            // ten bytes on the wire, while small positive counts take one or two.
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, e);
            ProtoWriter.WriteInt64(ticks, e);
            // Appending after the known field re-emits unknown fields that the Ping Read stored
            // with AppendExtensionData, so they survive a read and write round trip.
            ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads field 1 into Ticks and keeps every other field on the ping as extension data,
        /// which the Ping Write appends again.
        /// </summary>
        private static Ping Read(Ping c, ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (c == null)
                        {
                            Ping ping = new Ping();
                            ProtoReader.NoteObject(ping, e);
                            c = ping;
                        }
                        // Assigned directly, so the last field 1 wins; a body without field 1
                        // leaves Ticks as the target already had it.
                        c.Ticks = e.ReadInt64();
                        break;
                    default:
                    {
                        if (c == null)
                        {
                            Ping ping2 = new Ping();
                            ProtoReader.NoteObject(ping2, e);
                            c = ping2;
                        }
                        e.AppendExtensionData(c);
                        break;
                    }
                }
            }
            // Reached for an empty body with no supplied ping; a new Ping is returned, so the
            // result is never null.
            if (c == null)
            {
                Ping ping3 = new Ping();
                ProtoReader.NoteObject(ping3, e);
                c = ping3;
            }
            return c;
        }

        /// <summary>
        /// Writes X and Y as fixed32 fields 1 and 2, each only when non-zero, after the exact-type
        /// check; a point at (0, 0) produces an empty body.
        /// </summary>
        private static void Write(Behave.NewAssets.Point c, ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Point))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Point), c.GetType());
            }
            // Zero is skipped for each coordinate on its own, so a point (0, 2.5) writes only
            // field 2.
            float num = c.m_X;
            if (num != 0f)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, e);
                ProtoWriter.WriteSingle(num, e);
            }
            float num2 = c.m_Y;
            if (num2 != 0f)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, e);
                ProtoWriter.WriteSingle(num2, e);
            }
        }

        /// <summary>
        /// Reads X and Y into c or a new point; for a body holding only field 2 with value 3.5, the
        /// result has m_Y of 3.5 and m_X left at the instance's existing value.
        /// </summary>
        private static Behave.NewAssets.Point Read(Behave.NewAssets.Point c, ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (c == null)
                        {
                            Behave.NewAssets.Point point = new Behave.NewAssets.Point();
                            ProtoReader.NoteObject(point, e);
                            c = point;
                        }
                        // Each coordinate is assigned directly from its four-byte field, so a
                        // repeated field overwrites the earlier value.
                        c.m_X = e.ReadSingle();
                        break;
                    case 2:
                        if (c == null)
                        {
                            Behave.NewAssets.Point point2 = new Behave.NewAssets.Point();
                            ProtoReader.NoteObject(point2, e);
                            c = point2;
                        }
                        c.m_Y = e.ReadSingle();
                        break;
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Point point3 = new Behave.NewAssets.Point();
                            ProtoReader.NoteObject(point3, e);
                            c = point3;
                        }
                        // Other field numbers are consumed and dropped.
                        e.SkipField();
                        break;
                    }
                }
            }
            // An empty body, as written for (0, 0) with no supplied instance, ends here with a
            // fresh Point.
            if (c == null)
            {
                Behave.NewAssets.Point point4 = new Behave.NewAssets.Point();
                ProtoReader.NoteObject(point4, e);
                c = point4;
            }
            return c;
        }
    }
}
