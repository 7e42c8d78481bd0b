/*
 * Converts several graph and asset types to and from the protobuf wire format through
 * protobuf-net's ProtoReader and ProtoWriter, with one static Read or Write overload per type.
 * Each Read loops over field headers and creates its target lazily on the first field. It
 * registers that target with NoteObject so references to it can resolve, and returns a fresh
 * instance when the stream holds no fields. Inheritance is encoded as nested sub-items: a
 * GraphNode writes its concrete subtype under field 101, 102 or 103, a CombineNode nests
 * OperatorNode or GateNode the same way, and the matching Read overloads recurse into each level.
 * Object-valued fields and list entries go through BclHelpers net-object calls with AsReference,
 * so an instance met twice is written once and later pointed back to; each Write and Read pair
 * must pass the same key and options for a field.
 */
namespace Behave.Debugger
{
    using Behave.NewAssets;
    using ProtoBuf;
    using ProtoBuf.Meta;
    using System;
    using System.Collections.Generic;

    internal sealed partial class Serializer : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Fills c, or a new AddTree when c is null, from one message until ReadFieldHeader returns
        /// zero or less at the message end. Field 1 is ID, 2 Name, 3 the asset bytes and 4 the
        /// repeated action names. Any other field number is kept on the object as extension data
        /// rather than dropped, unlike the AgentBlueprint and Collection readers.
        /// </summary>
        private static AddTree Read(AddTree c, ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        // Every branch creates the instance on demand so a caller may pass null;
                        // NoteObject has to run before any nested data is read, so that a
                        // reference back to this object later in the stream resolves to it.
                        if (c == null)
                        {
                            AddTree obj1 = new AddTree();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        // A repeated field 1 simply overwrites ID, so the last value in the stream
                        // wins.
                        c.ID = e.ReadInt32();
                        break;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            AddTree obj2 = new AddTree();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        string name = e.ReadString();
                        // A null read leaves the existing Name in place instead of clearing it.
                        if (name != null)
                        {
                            c.Name = name;
                        }
                        break;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            AddTree obj3 = new AddTree();
                            ProtoReader.NoteObject(obj3, e);
                            c = obj3;
                        }
                        // AppendBytes adds the field's bytes after any bytes c.AssetData already
                        // holds, so reading into an existing object extends the data rather than
                        // replacing it; a second field-3 entry in one message is concatenated the
                        // same way.
                        byte[] data = ProtoReader.AppendBytes(c.AssetData, e);
                        if (data != null)
                        {
                            c.AssetData = data;
                        }
                        break;
                    }
                    case 4:
                    {
                        if (c == null)
                        {
                            AddTree obj4 = new AddTree();
                            ProtoReader.NoteObject(obj4, e);
                            c = obj4;
                        }
                        // Names are appended to the existing array: with 2 names already present
                        // and 3 consecutive field-4 entries in the stream, merged gets length 5,
                        // with the old names at index 0 and 1 and the new ones at 2 to 4.
                        string[] existing = c.LibraryActionNames;
                        List<string> names = new List<string>();
                        // The loop has already consumed the first header, so the do-while reads
                        // one value before checking; TryReadFieldHeader only consumes the next
                        // header when it carries this same field number, which gathers a run of
                        // consecutive entries into one batch. A later, separate run starts another
                        // batch that is merged the same way.
                        int fieldNumber = e.FieldNumber;
                        do
                        {
                            names.Add(e.ReadString());
                        }
                        while (e.TryReadFieldHeader(fieldNumber));
                        // A null array counts as empty, so the copy of existing is skipped and
                        // merged holds only the new names.
                        int count = (existing == null) ? 0 : existing.Length;
                        string[] merged = new string[count + names.Count];
                        if (count != 0)
                        {
                            existing.CopyTo(merged, 0);
                        }
                        names.CopyTo(merged, count);
                        c.LibraryActionNames = merged;
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            AddTree obj5 = new AddTree();
                            ProtoReader.NoteObject(obj5, e);
                            c = obj5;
                        }
                        // Unknown fields are stored on the object itself, so they stay with it
                        // instead of being lost.
                        e.AppendExtensionData(c);
                        break;
                    }
                }
            }
            // An empty message still yields a registered, newly constructed AddTree, so this
            // method never returns null.
            if (c == null)
            {
                AddTree obj6 = new AddTree();
                ProtoReader.NoteObject(obj6, e);
                c = obj6;
            }
            return c;
        }

        /// <summary>
        /// Writes an AgentBlueprint's name, base class and supported trees as fields 1 to 3. Only
        /// the exact type is accepted: a derived instance throws through ThrowUnexpectedSubtype, as
        /// no subtype fields exist for it. No extension data is appended.
        /// </summary>
        private static void Write(AgentBlueprint c, ProtoWriter e)
        {
            if (c.GetType() != typeof(AgentBlueprint))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(AgentBlueprint), c.GetType());
            }
            string str = c.m_Name;
            // Null strings are left out entirely; the reader then does not assign that member at
            // all.
            if (str != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                ProtoWriter.WriteString(str, e);
            }
            string str2 = c.m_BaseClass;
            if (str2 != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, e);
                ProtoWriter.WriteString(str2, e);
            }
            List<Tree> list = c.m_SupportedTrees;
            if (list != null)
            {
                List<Tree> list2 = list;
                // Each tree is written as its own field-3 entry, so the list goes out as a
                // repeated field rather than one packed block; a null list and an empty list both
                // write nothing and read back the same way.
                using (List<Tree>.Enumerator enumerator = list2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Tree tree = enumerator.Current;
                        ProtoWriter.WriteFieldHeader(3, WireType.String, e);
                        // AsReference writes a tree already seen in this stream as a reference to
                        // it instead of a second copy; the key and options here must match the
                        // ReadNetObject call in the reader, or the entries will not decode.
                        BclHelpers.WriteNetObject(tree, e, 0x34, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the AgentBlueprint writer field for field; fields it does not know are skipped
        /// and discarded.
        /// </summary>
        private static AgentBlueprint Read(AgentBlueprint c, ProtoReader e)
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
                            AgentBlueprint obj1 = new AgentBlueprint();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        string str = e.ReadString();
                        if (str != null)
                        {
                            c.m_Name = str;
                        }
                        break;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            AgentBlueprint obj2 = new AgentBlueprint();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        string str2 = e.ReadString();
                        if (str2 != null)
                        {
                            c.m_BaseClass = str2;
                        }
                        break;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            AgentBlueprint obj3 = new AgentBlueprint();
                            ProtoReader.NoteObject(obj3, e);
                            c = obj3;
                        }
                        // Entries are appended to the list the object already holds. A new list is
                        // made only when that list is null, and the comparison with original below
                        // detects that case so the member is assigned only then.
                        List<Tree> trees = c.m_SupportedTrees;
                        List<Tree> original = trees;
                        if (trees == null)
                        {
                            trees = new List<Tree>();
                        }
                        int fieldNumber = e.FieldNumber;
                        do
                        {
                            // The existing-value argument is null, so each entry is read as a
                            // separate tree or as a reference to one read earlier, never merged
                            // into an element already in the list.
                            trees.Add((Tree) BclHelpers.ReadNetObject(null, e, 0x34, typeof(Tree), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor));
                        }
                        while (e.TryReadFieldHeader(fieldNumber));
                        if (original != trees)
                        {
                            c.m_SupportedTrees = trees;
                        }
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            AgentBlueprint obj4 = new AgentBlueprint();
                            ProtoReader.NoteObject(obj4, e);
                            c = obj4;
                        }
                        // Skipped fields are not stored, so writing this object again drops them.
                        e.SkipField();
                        break;
                    }
                }
            }
            if (c == null)
            {
                AgentBlueprint obj5 = new AgentBlueprint();
                ProtoReader.NoteObject(obj5, e);
                c = obj5;
            }
            return c;
        }

        /// <summary>
        /// Writes the IP bytes as field 1, then the port and tick count. Port and Ticks are written
        /// even when zero, so the reader always sees them, while a null IP is left out.
        /// </summary>
        private static void Write(BroadcastAvailable c, ProtoWriter e)
        {
            if (c.GetType() != typeof(BroadcastAvailable))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(BroadcastAvailable), c.GetType());
            }
            byte[] buffer = c.IP;
            if (buffer != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                ProtoWriter.WriteBytes(buffer, e);
            }
            int port = c.Port;
            // Variant encoding of a negative Int32 takes ten bytes, since protobuf sign-extends it
            // to 64 bits before encoding.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, e);
            ProtoWriter.WriteInt32(port, e);
            long ticks = c.Ticks;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, e);
            ProtoWriter.WriteInt64(ticks, e);
            // Extra fields that Read stored on this object are written after the three known ones.
            ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads the three fields in any order. A field appearing twice overwrites Port or Ticks
        /// with the later value, while IP bytes are appended to those already held.
        /// </summary>
        private static BroadcastAvailable Read(BroadcastAvailable c, ProtoReader e)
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
                            BroadcastAvailable obj1 = new BroadcastAvailable();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        // As with AssetData, an existing IP is extended, not replaced: 4 bytes
                        // already held plus a 4-byte field gives an 8-byte array.
                        byte[] ip = ProtoReader.AppendBytes(c.IP, e);
                        if (ip != null)
                        {
                            c.IP = ip;
                        }
                        break;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            BroadcastAvailable obj2 = new BroadcastAvailable();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        c.Port = e.ReadInt32();
                        break;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            BroadcastAvailable obj3 = new BroadcastAvailable();
                            ProtoReader.NoteObject(obj3, e);
                            c = obj3;
                        }
                        c.Ticks = e.ReadInt64();
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            BroadcastAvailable obj4 = new BroadcastAvailable();
                            ProtoReader.NoteObject(obj4, e);
                            c = obj4;
                        }
                        // Unrecognised fields are kept as extension data, which the writer sends
                        // back out.
                        e.AppendExtensionData(c);
                        break;
                    }
                }
            }
            if (c == null)
            {
                BroadcastAvailable obj5 = new BroadcastAvailable();
                ProtoReader.NoteObject(obj5, e);
                c = obj5;
            }
            return c;
        }

        /// <summary>
        /// Writes the library, the name and every record as fields 1 to 3; only the exact
        /// Collection type is accepted, and no extension data is written.
        /// </summary>
        private static void Write(Collection c, ProtoWriter e)
        {
            if (c.GetType() != typeof(Collection))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(Collection), c.GetType());
            }
            Library m_Library = c.m_Library;
            if (m_Library != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                // The library goes through the net-object path with AsReference, so a library
                // shared by several collections in one stream is written once and referenced
                // afterwards.
                BclHelpers.WriteNetObject(m_Library, e, 0x26, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
            }
            string str = c.m_Name;
            if (str != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, e);
                ProtoWriter.WriteString(str, e);
            }
            List<Record> list = c.m_Records;
            if (list != null)
            {
                List<Record> list2 = list;
                using (List<Record>.Enumerator enumerator = list2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Record record = enumerator.Current;
                        ProtoWriter.WriteFieldHeader(3, WireType.String, e);
                        // Each record is a separate field-3 entry written by reference with the
                        // same key and options that the Collection reader and the RecordNode
                        // writer use.
                        BclHelpers.WriteNetObject(record, e, 0x24, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the Collection writer; records are appended to any existing list, and unknown
        /// fields are skipped.
        /// </summary>
        private static Collection Read(Collection c, ProtoReader e)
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
                            Collection obj1 = new Collection();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        // The current m_Library is passed as the existing value so the read can
                        // fill it; a null result keeps what the field already held.
                        Library library = (Library) BclHelpers.ReadNetObject(c.m_Library, e, 0x26, typeof(Library), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                        if (library != null)
                        {
                            c.m_Library = library;
                        }
                        break;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            Collection obj2 = new Collection();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        string str = e.ReadString();
                        if (str != null)
                        {
                            c.m_Name = str;
                        }
                        break;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            Collection obj3 = new Collection();
                            ProtoReader.NoteObject(obj3, e);
                            c = obj3;
                        }
                        // Same append rule as the tree list of AgentBlueprint: the existing list
                        // grows, and a new one is assigned only when the field was null.
                        List<Record> records = c.m_Records;
                        List<Record> original = records;
                        if (records == null)
                        {
                            records = new List<Record>();
                        }
                        int fieldNumber = e.FieldNumber;
                        do
                        {
                            records.Add((Record) BclHelpers.ReadNetObject(null, e, 0x24, typeof(Record), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor));
                        }
                        while (e.TryReadFieldHeader(fieldNumber));
                        if (original != records)
                        {
                            c.m_Records = records;
                        }
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            Collection obj4 = new Collection();
                            ProtoReader.NoteObject(obj4, e);
                            c = obj4;
                        }
                        // Fields other than 1 to 3 are dropped.
                        e.SkipField();
                        break;
                    }
                }
            }
            if (c == null)
            {
                Collection obj5 = new Collection();
                ProtoReader.NoteObject(obj5, e);
                c = obj5;
            }
            return c;
        }

        /// <summary>
        /// Writes the subtype part first, as a length-prefixed sub-item under field 101 for
        /// OperatorNode or 102 for GateNode, then the comment that all CombineNodes share as field
        /// 1. Putting the subtype header first lets the reader create the derived instance before a
        /// base field needs an object to land in; the reader throws if field 1 arrives with no
        /// instance.
        /// </summary>
        private static void Write(CombineNode c, ProtoWriter e)
        {
            OperatorNode node = c as OperatorNode;
            if (c is OperatorNode)
            {
                ProtoWriter.WriteFieldHeader(0x65, WireType.String, e);
                // StartSubItem with a null object reserves the length prefix and EndSubItem with
                // the same token completes it, so the two calls must pair around the nested Write.
                SubItemToken token = ProtoWriter.StartSubItem(null, e);
                Write(node, e);
                ProtoWriter.EndSubItem(token, e);
            }
            else
            {
                GateNode node2 = c as GateNode;
                if (c is GateNode)
                {
                    ProtoWriter.WriteFieldHeader(0x66, WireType.String, e);
                    SubItemToken token2 = ProtoWriter.StartSubItem(null, e);
                    Write(node2, e);
                    ProtoWriter.EndSubItem(token2, e);
                }
                else if (c.GetType() != typeof(CombineNode))
                {
                    TypeModel.ThrowUnexpectedSubtype(typeof(CombineNode), c.GetType());
                }
            }
            string str = c.m_Comment;
            if (str != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                // The comment string is written as a net object with AsReference and key 0, so
                // reusing one string instance in the stream sends its text once; the reader passes
                // the same key and options.
                BclHelpers.WriteNetObject(str, e, 0, BclHelpers.NetObjectOptions.AsReference);
            }
        }

        /// <summary>
        /// Rebuilds a CombineNode whose concrete type comes from the subtype field met in the
        /// stream. With no instance supplied, field 1 or an unknown field arriving before any
        /// subtype field throws, since no plain CombineNode is constructed here.
        /// </summary>
        private static CombineNode Read(CombineNode c, ProtoReader e)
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
                            TypeModel.ThrowCannotCreateInstance(typeof(CombineNode));
                            c = null;
                        }
                        // The current comment is passed as the existing value; a null result
                        // leaves m_Comment unchanged.
                        string str = (string) BclHelpers.ReadNetObject(c.m_Comment, e, 0, typeof(string), BclHelpers.NetObjectOptions.AsReference);
                        if (str != null)
                        {
                            c.m_Comment = str;
                        }
                        break;
                    }
                    case 0x65:
                    {
                        // When c already exists as some other CombineNode type, a new OperatorNode
                        // is made and Merge carries the state read so far into it, so base fields
                        // read before the subtype header are kept. When c is null it passes
                        // straight through and the OperatorNode reader receives null.
                        if ((c != null) && !(c is OperatorNode))
                        {
                            OperatorNode created = new OperatorNode();
                            ProtoReader.NoteObject(created, e);
                            c = (CombineNode) ProtoReader.Merge(e, c, created);
                        }
                        OperatorNode parent = (OperatorNode) c;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        // The result of the nested read replaces c, so the object returned is the
                        // one built or filled at the innermost level.
                        c = Read(parent, e);
                        ProtoReader.EndSubItem(token, e);
                        break;
                    }
                    case 0x66:
                    {
                        // Same conversion as for OperatorNode, targeting GateNode under field 102.
                        if ((c != null) && !(c is GateNode))
                        {
                            GateNode created2 = new GateNode();
                            ProtoReader.NoteObject(created2, e);
                            c = (CombineNode) ProtoReader.Merge(e, c, created2);
                        }
                        GateNode node2 = (GateNode) c;
                        SubItemToken token2 = ProtoReader.StartSubItem(e);
                        c = Read(node2, e);
                        ProtoReader.EndSubItem(token2, e);
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            TypeModel.ThrowCannotCreateInstance(typeof(CombineNode));
                            c = null;
                        }
                        e.SkipField();
                        break;
                    }
                }
            }
            // Reaching the end with neither a subtype field nor a caller-supplied instance throws,
            // so a null input never comes back as null.
            if (c == null)
            {
                TypeModel.ThrowCannotCreateInstance(typeof(CombineNode));
                c = null;
            }
            return c;
        }

        /// <summary>
        /// Writes only the subtype sub-item, 101 for CombineNode, 102 for ConstantNode and 103 for
        /// RecordNode, since GraphNode writes no fields of its own. A GateNode thus ends up two
        /// levels deep: field 101 holds a CombineNode sub-item, whose field 102 holds the GateNode
        /// fields and whose field 1 follows with the comment.
        /// </summary>
        private static void Write(GraphNode c, ProtoWriter e)
        {
            CombineNode node = c as CombineNode;
            // The checks start with CombineNode; OperatorNode and GateNode are CombineNodes, so
            // they take this branch, and their own dispatch happens inside the CombineNode writer.
            if (c is CombineNode)
            {
                ProtoWriter.WriteFieldHeader(0x65, WireType.String, e);
                SubItemToken token = ProtoWriter.StartSubItem(null, e);
                Write(node, e);
                ProtoWriter.EndSubItem(token, e);
            }
            else
            {
                ConstantNode node2 = c as ConstantNode;
                if (c is ConstantNode)
                {
                    ProtoWriter.WriteFieldHeader(0x66, WireType.String, e);
                    SubItemToken token2 = ProtoWriter.StartSubItem(null, e);
                    Write(node2, e);
                    ProtoWriter.EndSubItem(token2, e);
                }
                else
                {
                    RecordNode node3 = c as RecordNode;
                    if (c is RecordNode)
                    {
                        ProtoWriter.WriteFieldHeader(0x67, WireType.String, e);
                        SubItemToken token3 = ProtoWriter.StartSubItem(null, e);
                        Write(node3, e);
                        ProtoWriter.EndSubItem(token3, e);
                    }
                    else if (c.GetType() != typeof(GraphNode))
                    {
                        TypeModel.ThrowUnexpectedSubtype(typeof(GraphNode), c.GetType());
                    }
                }
            }
        }

        /// <summary>
        /// Picks the concrete node type from whichever subtype field appears and recurses into that
        /// type's reader inside a sub-item, replacing c with the result.
        /// </summary>
        private static GraphNode Read(GraphNode c, ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 0x65:
                    {
                        // A node that already exists but is not a CombineNode cannot be converted,
                        // because no CombineNode instance is ever constructed here, so this
                        // throws.
                        if ((c != null) && !(c is CombineNode))
                        {
                            TypeModel.ThrowCannotCreateInstance(typeof(CombineNode));
                            c = (GraphNode) ProtoReader.Merge(e, c, null);
                        }
                        CombineNode parent = (CombineNode) c;
                        SubItemToken token = ProtoReader.StartSubItem(e);
                        c = Read(parent, e);
                        ProtoReader.EndSubItem(token, e);
                        break;
                    }
                    case 0x66:
                    {
                        // An existing node of another type is replaced by a new ConstantNode, and
                        // Merge moves the state read so far into it.
                        if ((c != null) && !(c is ConstantNode))
                        {
                            ConstantNode created = new ConstantNode();
                            ProtoReader.NoteObject(created, e);
                            c = (GraphNode) ProtoReader.Merge(e, c, created);
                        }
                        ConstantNode node2 = (ConstantNode) c;
                        SubItemToken token2 = ProtoReader.StartSubItem(e);
                        c = Read(node2, e);
                        ProtoReader.EndSubItem(token2, e);
                        break;
                    }
                    case 0x67:
                    {
                        // Same conversion for RecordNode under field 103.
                        if ((c != null) && !(c is RecordNode))
                        {
                            RecordNode created2 = new RecordNode();
                            ProtoReader.NoteObject(created2, e);
                            c = (GraphNode) ProtoReader.Merge(e, c, created2);
                        }
                        RecordNode node3 = (RecordNode) c;
                        SubItemToken token3 = ProtoReader.StartSubItem(e);
                        c = Read(node3, e);
                        ProtoReader.EndSubItem(token3, e);
                        break;
                    }
                    // Unknown fields need an instance: with c null they throw, otherwise they are
                    // skipped.
                    default:
                    {
                        if (c == null)
                        {
                            TypeModel.ThrowCannotCreateInstance(typeof(GraphNode));
                            c = null;
                        }
                        e.SkipField();
                        break;
                    }
                }
            }
            // An empty message with null input throws, so the method does not return null.
            if (c == null)
            {
                TypeModel.ThrowCannotCreateInstance(typeof(GraphNode));
                c = null;
            }
            return c;
        }

        /// <summary>
        /// Writes the target record under field 1, or nothing when it is null; only the exact
        /// RecordNode type is accepted.
        /// </summary>
        private static void Write(RecordNode c, ProtoWriter e)
        {
            if (c.GetType() != typeof(RecordNode))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(RecordNode), c.GetType());
            }
            Record m_Target = c.m_Target;
            if (m_Target != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                // The target uses the same key and options as the record entries written by
                // Collection, and the RecordNode reader passes the same values back.
                BclHelpers.WriteNetObject(m_Target, e, 0x24, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
            }
        }

        /// <summary>
        /// Fills a RecordNode from field 1; the target is read into the current m_Target and a null
        /// result keeps it, while other fields are skipped.
        /// </summary>
        private static RecordNode Read(RecordNode c, ProtoReader e)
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
                            RecordNode obj1 = new RecordNode();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        Record record = (Record) BclHelpers.ReadNetObject(c.m_Target, e, 0x24, typeof(Record), BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                        if (record != null)
                        {
                            c.m_Target = record;
                        }
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            RecordNode obj2 = new RecordNode();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        e.SkipField();
                        break;
                    }
                }
            }
            if (c == null)
            {
                RecordNode obj3 = new RecordNode();
                ProtoReader.NoteObject(obj3, e);
                c = obj3;
            }
            return c;
        }

        /// <summary>
        /// A value of zero is left out; since -0f == 0f, negative zero is left out too, while NaN
        /// compares unequal to zero and is written.
        /// </summary>
        private static void Write(ConstantNode c, ProtoWriter e)
        {
            if (c.GetType() != typeof(ConstantNode))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(ConstantNode), c.GetType());
            }
            float m_Value = c.m_Value;
            if (m_Value != 0f)
            {
                // Fixed32 stores the float as its four IEEE 754 bytes in little-endian order.
                ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, e);
                ProtoWriter.WriteSingle(m_Value, e);
            }
        }

        /// <summary>
        /// When field 1 is absent m_Value is not assigned, so the result keeps whatever the
        /// supplied or newly built ConstantNode already held; a repeated field 1 leaves the last
        /// value.
        /// </summary>
        private static ConstantNode Read(ConstantNode c, ProtoReader e)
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
                            ConstantNode obj1 = new ConstantNode();
                            ProtoReader.NoteObject(obj1, e);
                            c = obj1;
                        }
                        c.m_Value = e.ReadSingle();
                        break;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            ConstantNode obj2 = new ConstantNode();
                            ProtoReader.NoteObject(obj2, e);
                            c = obj2;
                        }
                        e.SkipField();
                        break;
                    }
                }
            }
            if (c == null)
            {
                ConstantNode obj3 = new ConstantNode();
                ProtoReader.NoteObject(obj3, e);
                c = obj3;
            }
            return c;
        }

        /// <summary>
        /// Writes each child as field 1 and the operator as field 2; only the exact OperatorNode
        /// type is accepted.
        /// </summary>
        private static void Write(OperatorNode c, ProtoWriter e)
        {
            if (c.GetType() != typeof(OperatorNode))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(OperatorNode), c.GetType());
            }
            List<GraphNode> m_Children = c.m_Children;
            if (m_Children != null)
            {
                List<GraphNode> list2 = m_Children;
                using (List<GraphNode>.Enumerator enumerator = list2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        GraphNode node = enumerator.Current;
                        ProtoWriter.WriteFieldHeader(1, WireType.String, e);
                        // Children go through the net-object path by reference under one key, so a
                        // node shared by two operators in the same stream is written once and
                        // referenced the second time.
                        BclHelpers.WriteNetObject(node, e, 0x20, BclHelpers.NetObjectOptions.AsReference | BclHelpers.NetObjectOptions.UseConstructor);
                    }
                }
            }
            OperatorType m_Type = c.m_Type;
            // An operator equal to default(OperatorType) is not written at all, so the reader sees
            // no field 2 for it.
            if (m_Type != default(OperatorType))
            {
                ProtoWriter.WriteFieldHeader(2, WireType.Variant, e);
                // Members map explicitly to wire numbers 0 to 3, independent of their underlying
                // enum values. A value without a case here throws through ThrowEnumException after
                // the field-2 header has already been written.
                switch (m_Type)
                {
                    case OperatorType.Addition:
                        ProtoWriter.WriteInt32(0, e);
                        break;

                    case OperatorType.Subtraction:
                        ProtoWriter.WriteInt32(1, e);
                        break;

                    case OperatorType.Multiplication:
                        ProtoWriter.WriteInt32(2, e);
                        break;

                    case OperatorType.Division:
                        ProtoWriter.WriteInt32(3, e);
                        break;

                    default:
                        ProtoWriter.ThrowEnumException(e, m_Type);
                        break;
                }
            }
        }
    }
}
