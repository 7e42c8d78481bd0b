/*
 * Encodes and decodes a set of debugger command messages and the Tree asset as protocol buffer
 * fields, with one static Write and one Read overload per type, picked by the parameter type. Each
 * Write rejects subclasses and emits fields in ascending field-number order. For the message
 * types, Write also re-emits any unknown fields that the matching Read stored on the object. Each
 * Read loops over field headers until the reader reports none left, creating the target lazily on
 * the first field and registering it with the reader so reference-tracked objects can resolve it.
 * Tree differs from the rest: it runs hooks around both directions, nests library, component and
 * connection objects by reference, and drops unknown fields instead of keeping them.
 */
namespace Behave.Debugger {
    internal sealed partial class Serializer : ProtoBuf.Meta.TypeModel {
        /// <summary>
        /// Writes ID as varint field 1 even when it is zero, so the receiver always gets an
        /// explicit value, then appends any extension data captured when this object was read.
        /// </summary>
        private static void Write(Behave.NewAssets.RemoveAgent obj, ProtoBuf.ProtoWriter writer) {
            // Compares the exact runtime type with the declared type by reference, so an instance
            // of a subclass throws instead of being written as the base type.
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.RemoveAgent)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.RemoveAgent), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            // Writes back fields whose numbers this type does not map, which Read stored through
            // AppendExtensionData, so a message passed through unchanged keeps fields this
            // serializer does not know.
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Fills obj when the caller passes one, otherwise creates a new instance; the returned
        /// object is never null, even for a message with no fields.
        /// </summary>
        private static Behave.NewAssets.RemoveAgent Read(Behave.NewAssets.RemoveAgent obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            // ReadFieldHeader returns zero or less once the current message or stream has no more
            // fields, which ends the loop; any other number selects a case below.
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        // The instance is created only when a field arrives and obj is still null,
                        // and NoteObject follows creation at once so that reference-tracked reads
                        // elsewhere can point back to this object.
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveAgent();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // If field 1 appears more than once, each occurrence overwrites the
                        // previous one, so the last value wins.
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveAgent();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Unknown field numbers are stored on the object rather than discarded,
                        // and Write emits them again.
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            // Reached only when the message carried no fields at all; the result is a fresh
            // instance holding whatever ID its constructor sets.
            if (obj == null) {
                obj = new Behave.NewAssets.RemoveAgent();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Writes TreeID as field 1 and ComponentID as field 2, both unconditionally, so a zero
        /// identifier still travels explicitly.
        /// </summary>
        private static void Write(Behave.NewAssets.RemoveBreakPoint obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.RemoveBreakPoint)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.RemoveBreakPoint), obj.GetType());
            }
            int treeId = obj.TreeID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(treeId, writer);
            int componentId = obj.ComponentID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(componentId, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Fields may arrive in any order; each case sets only its own property, so a missing field
        /// leaves the value from the constructor or from the passed-in object.
        /// </summary>
        private static Behave.NewAssets.RemoveBreakPoint Read(Behave.NewAssets.RemoveBreakPoint obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.TreeID = reader.ReadInt32();
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // ComponentID is read with the same varint encoding that Write used for
                        // field 2; changing the wire type on one side only would break decoding.
                        obj.ComponentID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Any other field number is kept as extension data and written back by the
                        // matching Write.
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            // An empty message still yields a non-null RemoveBreakPoint so callers never need a
            // null check.
            if (obj == null) {
                obj = new Behave.NewAssets.RemoveBreakPoint();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Same layout as the agent removal message: one varint ID in field 1 plus retained unknown
        /// fields.
        /// </summary>
        private static void Write(Behave.NewAssets.RemoveCollection obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.RemoveCollection)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.RemoveCollection), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Reads field 1 into ID and stores every other field number as extension data on the
        /// object.
        /// </summary>
        private static Behave.NewAssets.RemoveCollection Read(Behave.NewAssets.RemoveCollection obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            // Guarantees a non-null result when the stream held no fields for this message.
            if (obj == null) {
                obj = new Behave.NewAssets.RemoveCollection();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// TreeID is always written as field 1; Name goes out as field 2 only when it is not null,
        /// so a null name and a missing field look the same to the reader.
        /// </summary>
        private static void Write(Behave.NewAssets.RemoveOverride obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.RemoveOverride)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.RemoveOverride), obj.GetType());
            }
            int treeId = obj.TreeID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(treeId, writer);
            string name = obj.Name;
            if (name != null) {
                // Wire type String marks a length-prefixed field, which is how protocol buffers
                // carry text.
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(name, writer);
            }
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        private static Behave.NewAssets.RemoveOverride Read(Behave.NewAssets.RemoveOverride obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveOverride();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.TreeID = reader.ReadInt32();
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveOverride();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // The read string is assigned only when it is not null, so a null result
                        // leaves any Name already on the object in place.
                        string name = reader.ReadString();
                        if (name != null) {
                            obj.Name = name;
                        }
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveOverride();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Unknown field numbers are retained and emitted again by the matching
                        // Write.
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.RemoveOverride();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// One varint ID in field 1, always written, followed by retained unknown fields.
        /// </summary>
        private static void Write(Behave.NewAssets.RemoveTree obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.RemoveTree)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.RemoveTree), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Reads field 1 into ID; other numbers are kept as extension data, and an empty message
        /// returns a new default instance.
        /// </summary>
        private static Behave.NewAssets.RemoveTree Read(Behave.NewAssets.RemoveTree obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.RemoveTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.RemoveTree();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Same single-ID layout: field 1 carries ID as a varint even when it is zero.
        /// </summary>
        private static void Write(Behave.NewAssets.ResetTree obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.ResetTree)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.ResetTree), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Reads ID from field 1 with last value winning on repeats; unknown fields are kept for
        /// re-emission.
        /// </summary>
        private static Behave.NewAssets.ResetTree Read(Behave.NewAssets.ResetTree obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.ResetTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.ResetTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.ResetTree();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Writes ID as field 1 and Plugged as varint field 2; Plugged is written even when false,
        /// so the receiver gets an explicit false instead of relying on its own default.
        /// </summary>
        private static void Write(Behave.NewAssets.SetTreePlugged obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.SetTreePlugged)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.SetTreePlugged), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            bool plugged = obj.Plugged;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(plugged, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        private static Behave.NewAssets.SetTreePlugged Read(Behave.NewAssets.SetTreePlugged obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.SetTreePlugged();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.SetTreePlugged();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // A boolean travels as a varint, so ReadBoolean matches the WriteBoolean
                        // used for field 2.
                        obj.Plugged = reader.ReadBoolean();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.SetTreePlugged();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.SetTreePlugged();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Single varint ID in field 1 plus any retained unknown fields.
        /// </summary>
        private static void Write(Behave.NewAssets.TickTree obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.TickTree)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.TickTree), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Reads field 1 into ID; every other field is appended as extension data, and a missing ID
        /// leaves the constructor's value.
        /// </summary>
        private static Behave.NewAssets.TickTree Read(Behave.NewAssets.TickTree obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.TickTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.TickTree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.TickTree();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// Runs OnPreSerialization first, before even the subtype check, and OnPostSerialisation
        /// after the last field; unlike the message types, no extension data is written.
        /// </summary>
        private static void Write(Behave.NewAssets.Tree obj, ProtoBuf.ProtoWriter writer) {
            obj.OnPreSerialization();
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.Tree)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Tree), obj.GetType());
            }
            // Library, each component and the base connection are written as nested objects with
            // AsReference and UseConstructor; the number argument passed to WriteNetObject for a
            // field must match the one ReadNetObject uses for the same field.
            Behave.NewAssets.Library library = obj.m_Library;
            if (library != null) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                ProtoBuf.BclHelpers.WriteNetObject(((object)(library)), writer, 38, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            string name = obj.m_Name;
            if (name != null) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(name, writer);
            }
            // Each component gets its own field-3 header, an unpacked repeated field; a null list
            // and an empty list both write nothing, so the reader cannot tell them apart.
            System.Collections.Generic.List<Behave.NewAssets.Component> components = obj.m_Components;
            if (components != null) {
                // The enumerator is disposed in finally so it is released even if writing a
                // component throws.
                System.Collections.Generic.List<Behave.NewAssets.Component>.Enumerator enumerator = components.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        Behave.NewAssets.Component component = enumerator.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                        ProtoBuf.BclHelpers.WriteNetObject(((object)(component)), writer, 22, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    }
                } finally {
                    enumerator.Dispose();
                }
            }
            Behave.NewAssets.Connection baseConnection = obj.m_BaseConnection;
            if (baseConnection != null) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                ProtoBuf.BclHelpers.WriteNetObject(((object)(baseConnection)), writer, 33, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            // A zero frequency is skipped and the reader then leaves m_Frequency at what the Tree
            // constructor sets; for example 0.5 is written as a four-byte Fixed32 value, while 0
            // writes nothing.
            float frequency = obj.m_Frequency;
            if (frequency != 0) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Fixed32, writer);
                ProtoBuf.ProtoWriter.WriteSingle(frequency, writer);
            }
            // The comment is written as field 6 only when it is not null.
            string comment = obj.m_Comment;
            if (comment != null) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(comment, writer);
            }
            obj.OnPostSerialisation();
        }
        /// <summary>
        /// Populates obj field by field and calls OnDeserialized once after the loop, even for an
        /// empty message, so the hook sees the tree with all fields read.
        /// </summary>
        private static Behave.NewAssets.Tree Read(Behave.NewAssets.Tree obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.Tree tree = obj;
                        // The tree's current m_Library is passed as the existing value to
                        // ReadNetObject; a null result leaves the field unchanged instead of
                        // clearing it.
                        Behave.NewAssets.Library library = ((Behave.NewAssets.Library)(ProtoBuf.BclHelpers.ReadNetObject(((object)(obj.m_Library)), reader, 38, typeof(Behave.NewAssets.Library), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor)));
                        if (library != null) {
                            tree.m_Library = library;
                        }
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.Tree tree = obj;
                        string name = reader.ReadString();
                        if (name != null) {
                            tree.m_Name = name;
                        }
                        break;
                    }
                    case 3: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.Tree tree = obj;
                        // Components are appended to the list already on the tree rather than
                        // replacing it; a new list is made only when the tree has none.
                        System.Collections.Generic.List<Behave.NewAssets.Component> list = tree.m_Components;
                        System.Collections.Generic.List<Behave.NewAssets.Component> original = list;
                        if (list == null) {
                            list = new System.Collections.Generic.List<Behave.NewAssets.Component>();
                        }
                        // Consumes consecutive field-3 entries in one pass; TryReadFieldHeader
                        // advances only when the next header has the same number, so an
                        // interleaved field returns to the outer loop and later field-3 entries
                        // append to the same list.
                        int fieldNumber = reader.FieldNumber;
                        do {
                            // Null is passed as the existing value, so each entry becomes a new
                            // component or a reference to one already read in this stream.
                            list.Add(((Behave.NewAssets.Component)(ProtoBuf.BclHelpers.ReadNetObject(null, reader, 22, typeof(Behave.NewAssets.Component), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor))));
                        } while (reader.TryReadFieldHeader(fieldNumber));
                        System.Collections.Generic.List<Behave.NewAssets.Component> result;
                        // Assigning back is needed only when a new list was made, because the
                        // tree's own list was filled in place. Example: a tree with no list
                        // reading three entries gets a new three-element list; a tree holding two
                        // components ends with five and no assignment happens.
                        if (((object)(original)) != ((object)(list))) {
                            result = list;
                        }
                        else {
                            result = null;
                        }
                        if (result != null) {
                            tree.m_Components = result;
                        }
                        break;
                    }
                    case 4: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.Tree tree = obj;
                        // The existing base connection is passed in as the current value, and a
                        // null result keeps the previous reference.
                        Behave.NewAssets.Connection connection = ((Behave.NewAssets.Connection)(ProtoBuf.BclHelpers.ReadNetObject(((object)(obj.m_BaseConnection)), reader, 33, typeof(Behave.NewAssets.Connection), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor)));
                        if (connection != null) {
                            tree.m_BaseConnection = connection;
                        }
                        break;
                    }
                    case 5: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Read as a four-byte float; if field 5 repeats, the last value wins.
                        obj.m_Frequency = reader.ReadSingle();
                        break;
                    }
                    case 6: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.Tree tree = obj;
                        // The comment is assigned only when the read string is not null.
                        string comment = reader.ReadString();
                        if (comment != null) {
                            tree.m_Comment = comment;
                        }
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.Tree();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Unknown fields on a Tree are skipped and lost, unlike the message types,
                        // so a read followed by a write drops them.
                        reader.SkipField();
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.Tree();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            // Runs after every field has been read and after the empty-message fallback, so it
            // always receives a non-null tree.
            obj.OnDeserialized();
            return obj;
        }
        /// <summary>
        /// Writes TreeID, ComponentID and Enabled as varint fields 1 to 3, all unconditionally, so
        /// zero IDs and a false Enabled are sent explicitly.
        /// </summary>
        private static void Write(Behave.NewAssets.UpdateBreakPoint obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.UpdateBreakPoint)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.UpdateBreakPoint), obj.GetType());
            }
            int treeId = obj.TreeID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(treeId, writer);
            int componentId = obj.ComponentID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(componentId, writer);
            bool enabled = obj.Enabled;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(enabled, writer);
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Each of the three fields sets only its own property, in whatever order they arrive;
        /// unknown numbers are kept as extension data.
        /// </summary>
        private static Behave.NewAssets.UpdateBreakPoint Read(Behave.NewAssets.UpdateBreakPoint obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.TreeID = reader.ReadInt32();
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ComponentID = reader.ReadInt32();
                        break;
                    }
                    case 3: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Enabled is decoded with ReadBoolean to match the varint boolean written
                        // for field 3.
                        obj.Enabled = reader.ReadBoolean();
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateBreakPoint();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            if (obj == null) {
                obj = new Behave.NewAssets.UpdateBreakPoint();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
        /// <summary>
        /// RecordIDs and RecordValues go out as unpacked repeated fields, one header per element;
        /// the two arrays are written independently and their lengths are not compared.
        /// </summary>
        private static void Write(Behave.NewAssets.UpdateCollection obj, ProtoBuf.ProtoWriter writer) {
            if (((object)(obj.GetType())) != ((object)(typeof(Behave.NewAssets.UpdateCollection)))) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.UpdateCollection), obj.GetType());
            }
            int id = obj.ID;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(id, writer);
            int[] recordIds = obj.RecordIDs;
            // A null array writes nothing for field 2, and so does an empty one, so the reader
            // sees both the same way.
            if (recordIds != null) {
                for (int i = 0; (i < recordIds.Length); i = ((i) + (1))) {
                    int recordId = recordIds[i];
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(recordId, writer);
                }
            }
            float[] recordValues = obj.RecordValues;
            if (recordValues != null) {
                for (int i = 0; (i < recordValues.Length); i = ((i) + (1))) {
                    float recordValue = recordValues[i];
                    // Each float uses Fixed32, four bytes per value with its own field-3 header.
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(recordValue, writer);
                }
            }
            ProtoBuf.ProtoWriter.AppendExtensionData(((ProtoBuf.IExtensible)(obj)), writer);
        }
        /// <summary>
        /// Accepts both unpacked and packed forms for fields 2 and 3 and appends to any arrays
        /// already on the object instead of replacing their contents.
        /// </summary>
        private static Behave.NewAssets.UpdateCollection Read(Behave.NewAssets.UpdateCollection obj, ProtoBuf.ProtoReader reader) {
            int field = 0;
            while (((field = reader.ReadFieldHeader())) > 0) {
                switch (field) {
                    case 1: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        obj.ID = reader.ReadInt32();
                        break;
                    }
                    case 2: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.UpdateCollection target = obj;
                        int[] existing = target.RecordIDs;
                        System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
                        // A wire type other than String means unpacked entries, one header each;
                        // String means a packed block of varints inside a single length-prefixed
                        // field.
                        if ((reader.WireType != ProtoBuf.WireType.String)) {
                            // Collects consecutive field-2 entries in one pass, stopping at the
                            // first header with another number.
                            int fieldNumber = reader.FieldNumber;
                            do {
                                values.Add(reader.ReadInt32());
                            } while (reader.TryReadFieldHeader(fieldNumber));
                        }
                        else {
                            // StartSubItem limits reading to the packed block's length, and
                            // EndSubItem must be called with the same token to return to the
                            // enclosing message.
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            // HasSubValue stays true while bytes remain in the packed block, so an
                            // empty block adds no values.
                            while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader)) {
                                values.Add(reader.ReadInt32());
                            }
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        }
                        int existingLength;
                        if (existing == null) {
                            existingLength = 0;
                        }
                        else {
                            existingLength = existing.Length;
                        }
                        // Allocates a new array sized for old plus new entries. Example: RecordIDs
                        // already [4, 7] and this field yields [9] gives [4, 7, 9]; a packed block
                        // with no entries still replaces the array with a copy of the old
                        // contents.
                        int[] combined = new int[(existingLength + values.Count)];
                        // The copy is skipped when there are no old entries, which also avoids
                        // touching a null array.
                        if ((existingLength != 0)) {
                            existing.CopyTo(combined, 0);
                        }
                        // New values are placed right after the old ones, keeping arrival order.
                        values.CopyTo(combined, existingLength);
                        if (combined != null) {
                            target.RecordIDs = combined;
                        }
                        break;
                    }
                    case 3: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        Behave.NewAssets.UpdateCollection target = obj;
                        float[] existing = target.RecordValues;
                        System.Collections.Generic.List<float> values = new System.Collections.Generic.List<float>();
                        // Same unpacked-or-packed choice as for the IDs, but packed floats are
                        // Fixed32, so HasSubValue is asked for that wire type.
                        if ((reader.WireType != ProtoBuf.WireType.String)) {
                            int fieldNumber = reader.FieldNumber;
                            do {
                                values.Add(reader.ReadSingle());
                            } while (reader.TryReadFieldHeader(fieldNumber));
                        }
                        else {
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Fixed32, reader)) {
                                values.Add(reader.ReadSingle());
                            }
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        }
                        int existingLength;
                        if (existing == null) {
                            existingLength = 0;
                        }
                        else {
                            existingLength = existing.Length;
                        }
                        // Grows RecordValues the same way as RecordIDs; each field grows on its
                        // own, so a stream with more IDs than values leaves the two arrays with
                        // different lengths.
                        float[] combined = new float[(existingLength + values.Count)];
                        if ((existingLength != 0)) {
                            existing.CopyTo(combined, 0);
                        }
                        values.CopyTo(combined, existingLength);
                        if (combined != null) {
                            target.RecordValues = combined;
                        }
                        break;
                    }
                    default: {
                        if (obj == null) {
                            obj = new Behave.NewAssets.UpdateCollection();
                            ProtoBuf.ProtoReader.NoteObject(obj, reader);
                        }
                        // Unknown field numbers are retained on the object and written back by the
                        // matching Write.
                        reader.AppendExtensionData(((ProtoBuf.IExtensible)(obj)));
                        break;
                    }
                }
            }
            // An empty message still yields a non-null UpdateCollection whose arrays are whatever
            // its constructor sets.
            if (obj == null) {
                obj = new Behave.NewAssets.UpdateCollection();
                ProtoBuf.ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }
    }
}
