/*
 * Converts several Behave.NewAssets types to and from the protobuf wire format through
 * protobuf-net's ProtoReader and ProtoWriter, as static Read and Write overloads on the Serializer
 * type model. Each Read loops over field headers until the current message ends. It creates the
 * target object at the first header, dispatches on the field number, skips unknown fields, and
 * still returns a fresh instance when no field arrives. Each Write first rejects subtypes, then
 * emits the known fields in ascending number order. Object members use BclHelpers net-object
 * encoding with AsReference, so shared instances survive a round trip. Library calls its pre- and
 * post-serialization hooks around writing, and OnDeserialized after reading.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

namespace Behave.Debugger {
    sealed partial class Serializer : TypeModel {
        /// <summary>
        /// Reads a UtilityGraph from the current message. A non-null obj is filled in place; null
        /// makes the method construct one. Only field 1, the root node, is recognised.
        /// </summary>
        private static global::Behave.NewAssets.UtilityGraph Read(global::Behave.NewAssets.UtilityGraph obj, ProtoBuf.ProtoReader reader) {
            int num;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop; any positive value is a field number.
            while((num = reader.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        // The instance is created at the first field and registered with
                        // NoteObject before any child is read. A reference inside the child data
                        // that points back to this graph can then resolve to it.
                        if(obj == null) {
                            global::Behave.NewAssets.UtilityGraph __newInstance = new global::Behave.NewAssets.UtilityGraph();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.UtilityGraph __val = obj;
                        // The current m_Root is passed in, so an existing node can be merged into
                        // rather than replaced. AsReference keeps object identity across the
                        // stream, and UseConstructor builds new nodes through their constructor.
                        global::Behave.NewAssets.GraphNode __read = (global::Behave.NewAssets.GraphNode)ProtoBuf.BclHelpers.ReadNetObject(obj.m_Root, reader, 32/* GraphNode */, typeof(global::Behave.NewAssets.GraphNode), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        // A null result leaves m_Root unchanged. continue jumps to the next field
                        // header of the while loop, not just out of the switch.
                        if (__read == null) continue;
                        __val.m_Root = __read;
                    }
                    break;
                    // Unknown field numbers are skipped without error. The object is still
                    // created, so a message made only of unknown fields yields an empty graph.
                    default: {
                        if(obj == null) {
                            global::Behave.NewAssets.UtilityGraph __newInstance = new global::Behave.NewAssets.UtilityGraph();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        reader.SkipField();
                    }
                    break;
                }
            }
            // Reached when the message had no fields at all, for example a zero-length sub-item.
            // The method therefore never returns null.
            if(obj == null) {
                global::Behave.NewAssets.UtilityGraph __newInstance = new global::Behave.NewAssets.UtilityGraph();
                ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                obj = __newInstance;
            }
            return obj;
        }
        /// <summary>
        /// InitialStateEnd declares no fields of its own, so writing it only re-emits any extension
        /// data kept from an earlier read.
        /// </summary>
        private static void Write(global::Behave.NewAssets.InitialStateEnd obj, ProtoBuf.ProtoWriter writer) {
            // Only the exact type is accepted. A subclass throws, because this writer would
            // silently drop the subclass's extra members.
            if(obj.GetType() != typeof(global::Behave.NewAssets.InitialStateEnd)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.InitialStateEnd), obj.GetType());
            ProtoWriter.AppendExtensionData(obj, writer);
        }
        /// <summary>
        /// Every field that arrives is handed to AppendExtensionData instead of being decoded. Its
        /// contents are kept for a later Write rather than lost.
        /// </summary>
        private static global::Behave.NewAssets.InitialStateEnd Read(global::Behave.NewAssets.InitialStateEnd obj, ProtoBuf.ProtoReader reader) {
            int num;
            while((num = reader.ReadFieldHeader()) > 0) {
                if(obj == null) {
                    global::Behave.NewAssets.InitialStateEnd __newInstance = new global::Behave.NewAssets.InitialStateEnd();
                    ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                    obj = __newInstance;
                }
                // AppendExtensionData consumes the field body, so the loop can move on to the next
                // header.
                reader.AppendExtensionData(obj);
            }
            if(obj == null) {
                global::Behave.NewAssets.InitialStateEnd __newInstance = new global::Behave.NewAssets.InitialStateEnd();
                ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                obj = __newInstance;
            }
            return obj;
        }
        /// <summary>
        /// Writes a Library as fields 1 to 8 in order: trees, agent blueprints, mandatory actions,
        /// mandatory contexts, debugger settings, records, collections and the null record.
        /// </summary>
        private static void Write(global::Behave.NewAssets.Library obj, ProtoBuf.ProtoWriter writer) {
            // The pre-serialization hook runs before the subtype check. If the check throws, the
            // hook has already run and OnPostSerialization is not reached.
            obj.OnPreSerialization();
            if(obj.GetType() != typeof(global::Behave.NewAssets.Library)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.Library), obj.GetType());
            {
                // A null list and an empty list both write nothing. On read, either case leaves
                // m_Trees as the Library constructor set it.
                List<global::Behave.NewAssets.Tree> __val = obj.m_Trees;
                if (__val != null) {
                    List<global::Behave.NewAssets.Tree> __item = (List<global::Behave.NewAssets.Tree>)__val;
                    using (List<global::Behave.NewAssets.Tree>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { global::Behave.NewAssets.Tree __item1=iter.Current;
                        // Each element becomes its own field-1 record with a length prefix. The
                        // list is not packed, so three trees produce three field-1 headers.
                        ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                        // With AsReference, a Tree instance that appears more than once in the
                        // object graph is written in full once, and later occurrences become
                        // references to it.
                        ProtoBuf.BclHelpers.WriteNetObject(__item1, writer, 52/* Tree */, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    } }
                }
            }
            {
                List<global::Behave.NewAssets.AgentBlueprint> __val = obj.m_AgentBlueprints;
                if (__val != null) {
                    List<global::Behave.NewAssets.AgentBlueprint> __item = (List<global::Behave.NewAssets.AgentBlueprint>)__val;
                    using (List<global::Behave.NewAssets.AgentBlueprint>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { global::Behave.NewAssets.AgentBlueprint __item2=iter.Current;
                        ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                        ProtoBuf.BclHelpers.WriteNetObject(__item2, writer, 29/* AgentBlueprint */, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    } }
                }
            }
            {
                // Strings are written directly with no reference tracking, so duplicate action
                // names are stored once per occurrence.
                List<string> __val = obj.m_MandatoryActions;
                if (__val != null) {
                    List<string> __item = (List<string>)__val;
                    using (List<string>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { string __item3=iter.Current;
                        ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                        ProtoWriter.WriteString(__item3, writer);
                    } }
                }
            }
            {
                List<string> __val = obj.m_MandatoryContexts;
                if (__val != null) {
                    List<string> __item = (List<string>)__val;
                    using (List<string>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { string __item4=iter.Current;
                        ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
                        ProtoWriter.WriteString(__item4, writer);
                    } }
                }
            }
            {
                // The settings are written as an embedded sub-message through the DebuggerSettings
                // Write overload, not as a net object. A settings instance shared elsewhere is not
                // kept as a shared reference.
                global::Behave.NewAssets.DebuggerSettings __val = obj.m_DebuggerSettings;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
                    // The token from StartSubItem must be passed to the matching EndSubItem so the
                    // writer can complete the length-delimited field. Every StartSubItem needs its
                    // EndSubItem.
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // Records go out as field 6 under the same Record key that field 8 uses, so both
                // fields share one reference table for Record instances.
                List<global::Behave.NewAssets.Record> __val = obj.m_Records;
                if (__val != null) {
                    List<global::Behave.NewAssets.Record> __item = (List<global::Behave.NewAssets.Record>)__val;
                    using (List<global::Behave.NewAssets.Record>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { global::Behave.NewAssets.Record __item5=iter.Current;
                        ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
                        ProtoBuf.BclHelpers.WriteNetObject(__item5, writer, 36/* Record */, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    } }
                }
            }
            {
                List<global::Behave.NewAssets.Collection> __val = obj.m_Collections;
                if (__val != null) {
                    List<global::Behave.NewAssets.Collection> __item = (List<global::Behave.NewAssets.Collection>)__val;
                    using (List<global::Behave.NewAssets.Collection>.Enumerator iter=__item.GetEnumerator()) { while(iter.MoveNext()) { global::Behave.NewAssets.Collection __item6=iter.Current;
                        ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
                        ProtoBuf.BclHelpers.WriteNetObject(__item6, writer, 31/* Collection */, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    } }
                }
            }
            {
                // m_NullRecord is written after m_Records. If it is the same instance as an entry
                // in that list, AsReference writes it here only as a reference to the copy already
                // emitted.
                global::Behave.NewAssets.Record __val = obj.m_NullRecord;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
                    ProtoBuf.BclHelpers.WriteNetObject(__val, writer, 36/* Record */, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                }
            }
            // Runs only after all eight fields are written, and only if no write above threw.
            obj.OnPostSerialization();
        }
        /// <summary>
        /// Reads a Library, merging into obj when one is passed. Repeated fields are appended to
        /// any lists the object already holds. OnDeserialized runs once at the end.
        /// </summary>
        private static global::Behave.NewAssets.Library Read(global::Behave.NewAssets.Library obj, ProtoBuf.ProtoReader reader) {
            int num;
            while((num = reader.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        // The list pattern keeps the original reference in __target and uses the
                        // existing list, or a new one when it is null. After reading, the list is
                        // assigned back only if it is new.
                        List<global::Behave.NewAssets.Tree> __ref = __val.m_Trees;
                        List<global::Behave.NewAssets.Tree> __target = __ref;
                        if(__ref == null) __ref = new List<global::Behave.NewAssets.Tree>();
                        // The field number is captured so the do/while below can collect a run of
                        // consecutive field-1 records in one pass.
                        int __fieldNumber = reader.FieldNumber;
                        // Null is passed as the existing value, so each element is a new Tree or,
                        // through AsReference, an instance already seen in this stream.
                        do __ref.Add((global::Behave.NewAssets.Tree)ProtoBuf.BclHelpers.ReadNetObject(null, reader, 52/* Tree */, typeof(global::Behave.NewAssets.Tree), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         // If m_Trees held 2 trees and the stream brings 3, the same list now
                         // holds 5, and __val1 is null so nothing is reassigned. If m_Trees was
                         // null, a new list of 3 is assigned.
                         List<global::Behave.NewAssets.Tree> __val1 = __target == __ref ? null : __ref;
                        // Skips the assignment when elements were appended in place to the
                        // object's own list.
                        if (__val1 == null) continue;
                        __val.m_Trees = __val1;
                    }
                    // A later, non-adjacent run of field-1 records enters case 1 again and appends
                    // to the same list, so records split across the stream still end up in one
                    // list.
                    break;
                    case 2: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        List<global::Behave.NewAssets.AgentBlueprint> __ref = __val.m_AgentBlueprints;
                        List<global::Behave.NewAssets.AgentBlueprint> __target = __ref;
                        if(__ref == null) __ref = new List<global::Behave.NewAssets.AgentBlueprint>();
                        int __fieldNumber = reader.FieldNumber;
                        // Agent blueprints follow the same pattern as trees, with reference
                        // tracking, so one blueprint shared by several places resolves to one
                        // instance.
                        do __ref.Add((global::Behave.NewAssets.AgentBlueprint)ProtoBuf.BclHelpers.ReadNetObject(null, reader, 29/* AgentBlueprint */, typeof(global::Behave.NewAssets.AgentBlueprint), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         List<global::Behave.NewAssets.AgentBlueprint> __val1 = __target == __ref ? null : __ref;
                        if (__val1 == null) continue;
                        __val.m_AgentBlueprints = __val1;
                    }
                    break;
                    case 3: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        List<string> __ref = __val.m_MandatoryActions;
                        List<string> __target = __ref;
                        if(__ref == null) __ref = new List<string>();
                        int __fieldNumber = reader.FieldNumber;
                        // Plain strings are read with no reference tracking. Duplicates become
                        // separate entries, for example two "Move" records give a list of two.
                        do __ref.Add(reader.ReadString());
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         List<string> __val1 = __target == __ref ? null : __ref;
                        if (__val1 == null) continue;
                        __val.m_MandatoryActions = __val1;
                    }
                    break;
                    case 4: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        List<string> __ref = __val.m_MandatoryContexts;
                        List<string> __target = __ref;
                        if(__ref == null) __ref = new List<string>();
                        int __fieldNumber = reader.FieldNumber;
                        // Mandatory contexts use the same append-or-assign pattern as the
                        // mandatory actions in field 3.
                        do __ref.Add(reader.ReadString());
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         List<string> __val1 = __target == __ref ? null : __ref;
                        if (__val1 == null) continue;
                        __val.m_MandatoryContexts = __val1;
                    }
                    break;
                    case 5: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        // The embedded settings message is bracketed by StartSubItem and
                        // EndSubItem, so the nested Read sees only the bytes of that sub-message.
                        // The existing m_DebuggerSettings is passed in to be merged into.
                        SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        global::Behave.NewAssets.DebuggerSettings __pbType = (global::Behave.NewAssets.DebuggerSettings)Read(obj.m_DebuggerSettings, reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                         global::Behave.NewAssets.DebuggerSettings __val1 = __pbType;
                        // The nested Read never returns null, so in practice field 5 always leaves
                        // the settings object set.
                        if (__val1 == null) continue;
                        __val.m_DebuggerSettings = __val1;
                    }
                    break;
                    case 6: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        List<global::Behave.NewAssets.Record> __ref = __val.m_Records;
                        List<global::Behave.NewAssets.Record> __target = __ref;
                        if(__ref == null) __ref = new List<global::Behave.NewAssets.Record>();
                        int __fieldNumber = reader.FieldNumber;
                        // Records are read under the same Record key as field 8, so a null record
                        // written as a reference here resolves to the same object.
                        do __ref.Add((global::Behave.NewAssets.Record)ProtoBuf.BclHelpers.ReadNetObject(null, reader, 36/* Record */, typeof(global::Behave.NewAssets.Record), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         List<global::Behave.NewAssets.Record> __val1 = __target == __ref ? null : __ref;
                        if (__val1 == null) continue;
                        __val.m_Records = __val1;
                    }
                    break;
                    case 7: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        List<global::Behave.NewAssets.Collection> __ref = __val.m_Collections;
                        List<global::Behave.NewAssets.Collection> __target = __ref;
                        if(__ref == null) __ref = new List<global::Behave.NewAssets.Collection>();
                        int __fieldNumber = reader.FieldNumber;
                        // Collections are read with the same append-or-assign logic as trees and
                        // records.
                        do __ref.Add((global::Behave.NewAssets.Collection)ProtoBuf.BclHelpers.ReadNetObject(null, reader, 31/* Collection */, typeof(global::Behave.NewAssets.Collection), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        while(reader.TryReadFieldHeader( __fieldNumber));
                         List<global::Behave.NewAssets.Collection> __val1 = __target == __ref ? null : __ref;
                        if (__val1 == null) continue;
                        __val.m_Collections = __val1;
                    }
                    break;
                    case 8: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        global::Behave.NewAssets.Library __val = obj;
                        // The existing m_NullRecord is passed for merging. Because of AsReference,
                        // the result can be an instance already added to m_Records by field 6.
                        global::Behave.NewAssets.Record __read = (global::Behave.NewAssets.Record)ProtoBuf.BclHelpers.ReadNetObject(obj.m_NullRecord, reader, 36/* Record */, typeof(global::Behave.NewAssets.Record), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        if (__read == null) continue;
                        __val.m_NullRecord = __read;
                    }
                    break;
                    default: {
                        if(obj == null) {
                            global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                            ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                            obj = __newInstance;
                        }
                        // Unknown fields are skipped, so data from a writer with extra Library
                        // fields still reads. Those fields are not kept.
                        reader.SkipField();
                    }
                    break;
                }
            }
            if(obj == null) {
                global::Behave.NewAssets.Library __newInstance = new global::Behave.NewAssets.Library();
                ProtoBuf.ProtoReader.NoteObject(__newInstance, reader);
                obj = __newInstance;
            }
            // Runs after every field is applied, and also for an empty message, so the hook always
            // sees a fully read object.
            obj.OnDeserialized();
            return obj;
        }
        /// <summary>
        /// Writes a MessageContainer: the Type tag as field 1, then every non-null payload member
        /// as its own sub-message in fields 2 to 22, then any extension data.
        /// </summary>
        private static void Write(global::Behave.NewAssets.MessageContainer obj, ProtoBuf.ProtoWriter writer) {
            if(obj.GetType() != typeof(global::Behave.NewAssets.MessageContainer)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.MessageContainer), obj.GetType());
            // The enum is mapped to explicit wire numbers, not its underlying value, so reordering
            // MessageType members does not change the encoding. Ping, for example, is always
            // written as 20.
            global::Behave.NewAssets.MessageType __type = obj.Type;
            // The Type header is always written, even for BroadcastAvailable, which goes out as 0.
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            switch (__type) {
                case Behave.NewAssets.MessageType.BroadcastAvailable: ProtoWriter.WriteInt32(0, writer); break;
                case Behave.NewAssets.MessageType.InitialStateEnd: ProtoWriter.WriteInt32(1, writer); break;
                case Behave.NewAssets.MessageType.AddAgent: ProtoWriter.WriteInt32(2, writer); break;
                case Behave.NewAssets.MessageType.AddTree: ProtoWriter.WriteInt32(3, writer); break;
                case Behave.NewAssets.MessageType.AddAgentTrees: ProtoWriter.WriteInt32(4, writer); break;
                case Behave.NewAssets.MessageType.AddCollection: ProtoWriter.WriteInt32(5, writer); break;
                case Behave.NewAssets.MessageType.UpdateTree: ProtoWriter.WriteInt32(6, writer); break;
                case Behave.NewAssets.MessageType.UpdateCollection: ProtoWriter.WriteInt32(7, writer); break;
                case Behave.NewAssets.MessageType.SetTreePlugged: ProtoWriter.WriteInt32(8, writer); break;
                case Behave.NewAssets.MessageType.TickTree: ProtoWriter.WriteInt32(9, writer); break;
                case Behave.NewAssets.MessageType.ResetTree: ProtoWriter.WriteInt32(10, writer); break;
                case Behave.NewAssets.MessageType.AddOverride: ProtoWriter.WriteInt32(11, writer); break;
                case Behave.NewAssets.MessageType.RemoveOverride: ProtoWriter.WriteInt32(12, writer); break;
                case Behave.NewAssets.MessageType.UpdateOverride: ProtoWriter.WriteInt32(13, writer); break;
                case Behave.NewAssets.MessageType.RemoveTree: ProtoWriter.WriteInt32(14, writer); break;
                case Behave.NewAssets.MessageType.RemoveAgent: ProtoWriter.WriteInt32(15, writer); break;
                case Behave.NewAssets.MessageType.RemoveCollection: ProtoWriter.WriteInt32(16, writer); break;
                case Behave.NewAssets.MessageType.AddBreakPoint: ProtoWriter.WriteInt32(17, writer); break;
                case Behave.NewAssets.MessageType.RemoveBreakPoint: ProtoWriter.WriteInt32(18, writer); break;
                case Behave.NewAssets.MessageType.UpdateBreakPoint: ProtoWriter.WriteInt32(19, writer); break;
                case Behave.NewAssets.MessageType.Ping: ProtoWriter.WriteInt32(20, writer); break;
                // A value outside the listed members, such as a cast integer, makes
                // ThrowEnumException abort the write, after the field-1 header has already been
                // written.
                default: global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, __type); break;
            }
            {
                // Payloads are written independently of Type. Every non-null member is emitted, so
                // a container with two payloads set writes both.
                global::Behave.NewAssets.BroadcastAvailable __val = obj.BroadcastAvailable;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.InitialStateEnd __val = obj.InitialStateEnd;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // Payload field numbers run one above the Type values only up to field 6.
                // UpdateTree comes next as field 7, while its Type value is 6.
                global::Behave.NewAssets.AddAgent __val = obj.AddAgent;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.AddTree __val = obj.AddTree;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.AddAgentTrees __val = obj.AddAgentTrees;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // From here the field order departs from the enum order: UpdateTree is field 7 but
                // Type 6, SetTreePlugged is field 8 with Type 8, and TickTree field 9 with Type 9.
                global::Behave.NewAssets.UpdateTree __val = obj.UpdateTree;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.SetTreePlugged __val = obj.SetTreePlugged;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.TickTree __val = obj.TickTree;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(9, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.ResetTree __val = obj.ResetTree;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(10, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // The override payloads take fields 11 to 13, matching their Type values 11 to 13.
                global::Behave.NewAssets.AddOverride __val = obj.AddOverride;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(11, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.RemoveOverride __val = obj.RemoveOverride;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(12, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.UpdateOverride __val = obj.UpdateOverride;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(13, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // RemoveTree and RemoveAgent use fields 14 and 15, equal to their Type values,
                // while RemoveCollection sits at Type 16 but field 21.
                global::Behave.NewAssets.RemoveTree __val = obj.RemoveTree;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(14, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.RemoveAgent __val = obj.RemoveAgent;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(15, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // The breakpoint payloads are fields 16 to 18, one below their Type values 17 to
                // 19.
                global::Behave.NewAssets.AddBreakPoint __val = obj.AddBreakPoint;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(16, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.RemoveBreakPoint __val = obj.RemoveBreakPoint;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(17, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.UpdateBreakPoint __val = obj.UpdateBreakPoint;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(18, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // AddCollection, UpdateCollection and RemoveCollection are fields 19 to 21, far
                // from their Type values of 5, 7 and 16. Readers must go by these field numbers.
                global::Behave.NewAssets.AddCollection __val = obj.AddCollection;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(19, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.UpdateCollection __val = obj.UpdateCollection;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                global::Behave.NewAssets.RemoveCollection __val = obj.RemoveCollection;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(21, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            {
                // Ping is the last payload, at field 22, while its Type value is 20.
                global::Behave.NewAssets.Ping __val = obj.Ping;
                if (__val != null) {
                    ProtoWriter.WriteFieldHeader(22, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(__val, writer);
                    Write(__val, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            // Extension data is written after all known fields, so unknown fields kept from an
            // earlier read go back out unchanged.
            ProtoWriter.AppendExtensionData(obj, writer);
        }
    }
}
