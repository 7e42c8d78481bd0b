/*
 * Converts a set of message and asset classes to and from the protocol buffer wire format by hand,
 * with one static Write and one static Read per type on a protobuf-net TypeModel. Each Write emits
 * its type's fields in field-number order, skips nulls and, for some types, default values, and
 * for the message types ends with any stored extension data. Each Read loops over field headers
 * until the reader reports none left and merges every field into the instance the caller passed
 * in. When no instance is passed, Read creates one lazily and registers it with the reader. Nested
 * objects go through reference-tracked calls, so a shared instance is written in full once and
 * later occurrences are resolved from the reader's object table.
 */
using System;
using System.Collections.Generic;
using ProtoBuf.Meta;


namespace Behave.Debugger{ 
    internal sealed partial class Serializer : TypeModel { 
        /// <summary>
        /// Fills a Writer from the reader. It merges into c when the caller passes an existing
        /// instance and creates one otherwise, so the result is never null, even for an empty
        /// message. Field 1 holds a reference-tracked Record and field 2 a 32-bit float; any other
        /// field number is skipped, not kept.
        /// </summary>
        private static global::Behave.NewAssets.Writer Read(global::Behave.NewAssets.Writer c, global::ProtoBuf.ProtoReader e) {
            int num;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop. Each case below must consume its field's payload before continue, or the
            // next header read would start inside that payload.
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        // The instance is created on first use rather than up front so that a
                        // non-null c passed by the caller is merged into instead of replaced.
                        // NoteObject records the new object with the reader so that
                        // reference-tracked data later in the stream can point back to it.
                        if (c == null) {
                            global::Behave.NewAssets.Writer writer = (c = new global::Behave.NewAssets.Writer());
                            global::ProtoBuf.ProtoReader.NoteObject(writer, e);
                        }
                        global::Behave.NewAssets.Writer writer2 = c;
                        // The current m_Target is passed in so the nested read can merge into it.
                        // The key and the AsReference | UseConstructor options must be the same
                        // ones used when the Record was written, or the payload will not decode
                        // back to the same object.
                        global::Behave.NewAssets.Record record = (global::Behave.NewAssets.Record)global::ProtoBuf.BclHelpers.ReadNetObject(c.m_Target, e, 36, typeof(global::Behave.NewAssets.Record), global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        // A null result leaves any existing target in place instead of clearing
                        // it.
                        if (record != null) {
                            writer2.m_Target = record;
                        }
                        continue;
                    }
                    case 2:
                        if (c == null) {
                            global::Behave.NewAssets.Writer writer3 = (c = new global::Behave.NewAssets.Writer());
                            global::ProtoBuf.ProtoReader.NoteObject(writer3, e);
                        }
                        c.m_Value = e.ReadSingle();
                        continue;
                }
                // An unknown field number still forces the object into existence, so a message
                // made only of fields this type does not know still yields a Writer. SkipField
                // then discards the payload according to its wire type.
                if (c == null) {
                    global::Behave.NewAssets.Writer writer4 = (c = new global::Behave.NewAssets.Writer());
                    global::ProtoBuf.ProtoReader.NoteObject(writer4, e);
                }
                e.SkipField();
            }
            // Reached when the stream held no fields at all; creating the object here keeps the
            // rule that Read returns a non-null instance.
            if (c == null) {
                global::Behave.NewAssets.Writer writer5 = (c = new global::Behave.NewAssets.Writer());
                global::ProtoBuf.ProtoReader.NoteObject(writer5, e);
            }
            return c;
        }

        /// <summary>
        /// Writes a Tester's four fields as numbers 1 to 4. The exact-type check rejects subclasses
        /// because this method knows only Tester's own fields.
        /// </summary>
        private static void Write(global::Behave.NewAssets.Tester c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.Tester))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.Tester), c.GetType());
            // The Record target goes out as a length-delimited field (wire type String) with
            // reference tracking. A null target writes nothing, and Read then leaves m_Target as
            // it was.
            global::Behave.NewAssets.Record m_Target = c.m_Target;
            if (m_Target != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.BclHelpers.WriteNetObject(m_Target, e, 36, global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            global::Behave.NewAssets.TesterType m_Type = c.m_Type;
            if (m_Type != default(global::Behave.NewAssets.TesterType)) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, e);
#pragma warning disable 612, 618
                switch (m_Type) {
                    case global::Behave.NewAssets.TesterType.Larger:
                        global::ProtoBuf.ProtoWriter.WriteInt32(0, e);
                        break;
                    case global::Behave.NewAssets.TesterType.Smaller:
                        global::ProtoBuf.ProtoWriter.WriteInt32(1, e);
                        break;
                    case global::Behave.NewAssets.TesterType.Equal:
                        global::ProtoBuf.ProtoWriter.WriteInt32(2, e);
                        break;
                    default:
                        global::ProtoBuf.ProtoWriter.ThrowEnumException(e, m_Type);
                        break;
                }
#pragma warning restore 612, 618
            }
            float m_Value = c.m_Value;
            // Zero is not written. Because -0f == 0f in C#, a negative zero is skipped too and a
            // fresh Tester reads it back as positive zero, while NaN compares unequal to 0 and is
            // written. Fixed32 matches the 4-byte float that ReadSingle expects.
            if (m_Value != 0f) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, e);
                global::ProtoBuf.ProtoWriter.WriteSingle(m_Value, e);
            }
            int m_Precision = c.m_Precision;
            // Precision uses a varint, so a small positive value takes one byte. A negative value
            // such as -1 is sign-extended by WriteInt32 and takes ten bytes on the wire.
            if (m_Precision != 0) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, e);
                global::ProtoBuf.ProtoWriter.WriteInt32(m_Precision, e);
            }
        }

        /// <summary>
        /// Mirrors the Tester Write: fields 1 to 4 fill m_Target, m_Type, m_Value and m_Precision.
        /// When a scalar field occurs again, the later value overwrites the earlier one, while the
        /// Record is merged through the nested read.
        /// </summary>
        private static global::Behave.NewAssets.Tester Read(global::Behave.NewAssets.Tester c, global::ProtoBuf.ProtoReader e) {
            // Holds the decoded enum. It is copied to the object only when field 2 arrives, so an
            // absent field leaves the object's m_Type as it was.
            global::Behave.NewAssets.TesterType m_Type = default(global::Behave.NewAssets.TesterType);
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.Tester tester = (c = new global::Behave.NewAssets.Tester());
                            global::ProtoBuf.ProtoReader.NoteObject(tester, e);
                        }
                        global::Behave.NewAssets.Tester tester2 = c;
                        global::Behave.NewAssets.Record record = (global::Behave.NewAssets.Record)global::ProtoBuf.BclHelpers.ReadNetObject(c.m_Target, e, 36, typeof(global::Behave.NewAssets.Record), global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        if (record != null) {
                            tester2.m_Target = record;
                        }
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.Tester tester3 = (c = new global::Behave.NewAssets.Tester());
                            global::ProtoBuf.ProtoReader.NoteObject(tester3, e);
                        }
                        global::Behave.NewAssets.Tester tester4 = c;
                        // Wire values 0, 1 and 2 map back to the three members in the same order
                        // Write uses. Any other number, for example 3, makes ThrowEnumException
                        // fail the read rather than store an undefined enum value.
                        int enumValue = e.ReadInt32();
                        switch (enumValue) {
                            case 0:
                                m_Type = global::Behave.NewAssets.TesterType.Larger;
                                break;
                            case 1:
                                m_Type = global::Behave.NewAssets.TesterType.Smaller;
                                break;
                            case 2:
                                m_Type = global::Behave.NewAssets.TesterType.Equal;
                                break;
                            default:
                                e.ThrowEnumException(typeof(global::Behave.NewAssets.TesterType), enumValue);
                                break;
                        }
                        tester4.m_Type = m_Type;
                        continue;
                    }
                    case 3:
                        if (c == null) {
                            global::Behave.NewAssets.Tester tester5 = (c = new global::Behave.NewAssets.Tester());
                            global::ProtoBuf.ProtoReader.NoteObject(tester5, e);
                        }
                        c.m_Value = e.ReadSingle();
                        continue;
                    case 4:
                        if (c == null) {
                            global::Behave.NewAssets.Tester tester6 = (c = new global::Behave.NewAssets.Tester());
                            global::ProtoBuf.ProtoReader.NoteObject(tester6, e);
                        }
                        c.m_Precision = e.ReadInt32();
                        continue;
                }
                if (c == null) {
                    global::Behave.NewAssets.Tester tester7 = (c = new global::Behave.NewAssets.Tester());
                    global::ProtoBuf.ProtoReader.NoteObject(tester7, e);
                }
                e.SkipField();
            }
            if (c == null) {
                global::Behave.NewAssets.Tester tester8 = (c = new global::Behave.NewAssets.Tester());
                global::ProtoBuf.ProtoReader.NoteObject(tester8, e);
            }
            return c;
        }

        /// <summary>
        /// Writes a Reference as a reference-tracked Tree in field 1, followed by one field-2 entry
        /// per ParameterValue. A null or empty list writes no field 2 at all, so after a round trip
        /// into a new Reference the list is whatever that new object starts with.
        /// </summary>
        private static void Write(global::Behave.NewAssets.Reference c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.Reference))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.Reference), c.GetType());
            global::Behave.NewAssets.Tree m_Target = c.m_Target;
            if (m_Target != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.BclHelpers.WriteNetObject(m_Target, e, 52, global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            List<global::Behave.NewAssets.ParameterValue> m_ParameterValues = c.m_ParameterValues;
            if (m_ParameterValues != null) {
                List<global::Behave.NewAssets.ParameterValue> list = m_ParameterValues;
                // An explicit struct enumerator with Dispose in finally is what foreach over a
                // List expands to. Changing the list while this loop runs makes MoveNext throw.
                List<global::Behave.NewAssets.ParameterValue>.Enumerator enumerator = list.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        global::Behave.NewAssets.ParameterValue current = enumerator.Current;
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, e);
                        // Each element is reference-tracked on its own, so the same ParameterValue
                        // instance appearing twice in the list is written in full only once.
                        global::ProtoBuf.BclHelpers.WriteNetObject(current, e, 41, global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    }
                }
                finally {
                    enumerator.Dispose();
                }
            }
        }

        private static global::Behave.NewAssets.Reference Read(global::Behave.NewAssets.Reference c, global::ProtoBuf.ProtoReader e) {
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.Reference reference = (c = new global::Behave.NewAssets.Reference());
                            global::ProtoBuf.ProtoReader.NoteObject(reference, e);
                        }
                        global::Behave.NewAssets.Reference reference2 = c;
                        // As with the Tester target, the existing Tree is handed in for merging,
                        // and a null result keeps the current m_Target.
                        global::Behave.NewAssets.Tree tree = (global::Behave.NewAssets.Tree)global::ProtoBuf.BclHelpers.ReadNetObject(c.m_Target, e, 52, typeof(global::Behave.NewAssets.Tree), global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        if (tree != null) {
                            reference2.m_Target = tree;
                        }
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.Reference reference3 = (c = new global::Behave.NewAssets.Reference());
                            global::ProtoBuf.ProtoReader.NoteObject(reference3, e);
                        }
                        global::Behave.NewAssets.Reference reference4 = c;
                        // The existing list, if any, is kept in both locals. Items are appended to
                        // it in place, and the later comparison shows whether a new list had to be
                        // created.
                        List<global::Behave.NewAssets.ParameterValue> parameterValues = reference4.m_ParameterValues;
                        List<global::Behave.NewAssets.ParameterValue> list = parameterValues;
                        if (parameterValues == null) {
                            parameterValues = new List<global::Behave.NewAssets.ParameterValue>();
                        }
                        // Consecutive field-2 entries are read in one pass because
                        // TryReadFieldHeader consumes the next header only when it carries this
                        // same field number. Entries split up by another field come back here on a
                        // later pass of the outer loop and are appended to the same list.
                        int list2 = e.FieldNumber;
                        do {
                            // Passing null as the existing value makes each element either a new
                            // ParameterValue or one resolved by reference; nothing is merged into
                            // elements already in the list.
                            parameterValues.Add((global::Behave.NewAssets.ParameterValue)global::ProtoBuf.BclHelpers.ReadNetObject(null, e, 41, typeof(global::Behave.NewAssets.ParameterValue), global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference | global::ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        }
                        while (e.TryReadFieldHeader(list2));
                        List<global::Behave.NewAssets.ParameterValue> list3;
                        // The property is assigned only when a new list was created here; when the
                        // Reference already had a list, the elements went straight into it. For
                        // example, an existing list of two items followed by three field-2 entries
                        // ends with five items in that same list object.
                        if (list != parameterValues) {
                            list3 = parameterValues;
                        }
                        else {
                            list3 = null;
                        }
                        if (list3 != null) {
                            reference4.m_ParameterValues = list3;
                        }
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.Reference reference5 = (c = new global::Behave.NewAssets.Reference());
                    global::ProtoBuf.ProtoReader.NoteObject(reference5, e);
                }
                e.SkipField();
            }
            if (c == null) {
                global::Behave.NewAssets.Reference reference6 = (c = new global::Behave.NewAssets.Reference());
                global::ProtoBuf.ProtoReader.NoteObject(reference6, e);
            }
            return c;
        }

        /// <summary>
        /// Writes an AddAgent with ID always present, even when it is 0, and Name only when it is
        /// not null. Extension data is appended last, so fields this type does not define, captured
        /// earlier by Read, are written back out.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddAgent c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddAgent))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddAgent), c.GetType());
            int iD = c.ID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(iD, e);
            string name = c.Name;
            if (name != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.ProtoWriter.WriteString(name, e);
            }
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads ID from field 1 and Name from field 2; a later duplicate of either overwrites the
        /// earlier value.
        /// </summary>
        private static global::Behave.NewAssets.AddAgent Read(global::Behave.NewAssets.AddAgent c, global::ProtoBuf.ProtoReader e) {
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.AddAgent addAgent = (c = new global::Behave.NewAssets.AddAgent());
                            global::ProtoBuf.ProtoReader.NoteObject(addAgent, e);
                        }
                        c.ID = e.ReadInt32();
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.AddAgent addAgent2 = (c = new global::Behave.NewAssets.AddAgent());
                            global::ProtoBuf.ProtoReader.NoteObject(addAgent2, e);
                        }
                        global::Behave.NewAssets.AddAgent addAgent3 = c;
                        string text = e.ReadString();
                        if (text != null) {
                            addAgent3.Name = text;
                        }
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.AddAgent addAgent4 = (c = new global::Behave.NewAssets.AddAgent());
                    global::ProtoBuf.ProtoReader.NoteObject(addAgent4, e);
                }
                // Types with extension support store unknown fields on the object instead of
                // skipping them, and the matching Write re-emits them after the known fields.
                e.AppendExtensionData(c);
            }
            if (c == null) {
                global::Behave.NewAssets.AddAgent addAgent5 = (c = new global::Behave.NewAssets.AddAgent());
                global::ProtoBuf.ProtoReader.NoteObject(addAgent5, e);
            }
            return c;
        }

        /// <summary>
        /// Writes ID every time and each tree ID as its own unpacked field-2 varint. Read accepts
        /// this form and also the packed form.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddAgentTrees c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddAgentTrees))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddAgentTrees), c.GetType());
            int iD = c.ID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(iD, e);
            int[] treeIDs = c.TreeIDs;
            // A null TreeIDs writes nothing, and so does an empty array, so either one leaves a
            // reader's TreeIDs as it was.
            if (treeIDs != null) {
                int[] array = treeIDs;
                foreach (int value in array) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, e);
                    global::ProtoBuf.ProtoWriter.WriteInt32(value, e);
                }
            }
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads ID and TreeIDs; tree IDs are appended to any existing array, and unknown fields
        /// are kept as extension data.
        /// </summary>
        private static global::Behave.NewAssets.AddAgentTrees Read(global::Behave.NewAssets.AddAgentTrees c, global::ProtoBuf.ProtoReader e) {
            int num2;
            while ((num2 = e.ReadFieldHeader()) > 0) {
                switch (num2) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.AddAgentTrees addAgentTrees = (c = new global::Behave.NewAssets.AddAgentTrees());
                            global::ProtoBuf.ProtoReader.NoteObject(addAgentTrees, e);
                        }
                        c.ID = e.ReadInt32();
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.AddAgentTrees addAgentTrees2 = (c = new global::Behave.NewAssets.AddAgentTrees());
                            global::ProtoBuf.ProtoReader.NoteObject(addAgentTrees2, e);
                        }
                        global::Behave.NewAssets.AddAgentTrees obj2 = c;
                        // The current TreeIDs array is kept so that the values read now are
                        // appended after it instead of replacing it.
                        int[] array = obj2.TreeIDs;
                        List<int> list = new List<int>();
                        int num4;
                        // A length-delimited header means the ints are packed into one block;
                        // otherwise each int came with its own header. In the unpacked branch,
                        // TryReadFieldHeader keeps going while the next header is still this
                        // field, so a run of three field-2 varints in a row is gathered in one
                        // pass.
                        if (e.WireType != global::ProtoBuf.WireType.String) {
                            int list2 = e.FieldNumber;
                            do {
                                list.Add(e.ReadInt32());
                            }
                            while (e.TryReadFieldHeader(list2));
                        }
                        else {
                            // StartSubItem limits reading to the block's length, and HasSubValue
                            // reports whether bytes remain before that end. EndSubItem checks that
                            // the block was fully consumed and returns to the outer message.
                            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(e);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, e)) {
                                list.Add(e.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, e);
                        }
                        int[] array2 = array;
                        int num3;
                        if (array == null) {
                            num3 = 0;
                        }
                        else {
                            num3 = array2.Length;
                        }
                        num4 = num3;
                        // The new array is the old length plus the new count. For example,
                        // existing TreeIDs [4, 5] and a packed block holding 7 and 8 give a 4-slot
                        // array: the old values go to slots 0 and 1 and the new ones to 2 and 3,
                        // making [4, 5, 7, 8]. With no old array, the first copy is skipped and
                        // the list fills the array from index 0.
                        int[] array3 = new int[num3 + list.Count];
                        if (num4 != 0) {
                            array.CopyTo(array3, 0);
                        }
                        list.CopyTo(array3, num4);
                        int[] array4 = array3;
                        if (array3 != null) {
                            obj2.TreeIDs = array4;
                        }
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.AddAgentTrees addAgentTrees3 = (c = new global::Behave.NewAssets.AddAgentTrees());
                    global::ProtoBuf.ProtoReader.NoteObject(addAgentTrees3, e);
                }
                e.AppendExtensionData(c);
            }
            if (c == null) {
                global::Behave.NewAssets.AddAgentTrees addAgentTrees4 = (c = new global::Behave.NewAssets.AddAgentTrees());
                global::ProtoBuf.ProtoReader.NoteObject(addAgentTrees4, e);
            }
            return c;
        }

        /// <summary>
        /// Both TreeID and ComponentID are written every time, including zero, so a reader always
        /// receives both fields; extension data follows them.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddBreakPoint c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddBreakPoint))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddBreakPoint), c.GetType());
            int treeID = c.TreeID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(treeID, e);
            int componentID = c.ComponentID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(componentID, e);
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads the two IDs. A missing field leaves that property as it was on c, and unknown
        /// fields are kept as extension data.
        /// </summary>
        private static global::Behave.NewAssets.AddBreakPoint Read(global::Behave.NewAssets.AddBreakPoint c, global::ProtoBuf.ProtoReader e) {
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.AddBreakPoint addBreakPoint = (c = new global::Behave.NewAssets.AddBreakPoint());
                            global::ProtoBuf.ProtoReader.NoteObject(addBreakPoint, e);
                        }
                        c.TreeID = e.ReadInt32();
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.AddBreakPoint addBreakPoint2 = (c = new global::Behave.NewAssets.AddBreakPoint());
                            global::ProtoBuf.ProtoReader.NoteObject(addBreakPoint2, e);
                        }
                        c.ComponentID = e.ReadInt32();
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.AddBreakPoint addBreakPoint3 = (c = new global::Behave.NewAssets.AddBreakPoint());
                    global::ProtoBuf.ProtoReader.NoteObject(addBreakPoint3, e);
                }
                e.AppendExtensionData(c);
            }
            if (c == null) {
                global::Behave.NewAssets.AddBreakPoint addBreakPoint4 = (c = new global::Behave.NewAssets.AddBreakPoint());
                global::ProtoBuf.ProtoReader.NoteObject(addBreakPoint4, e);
            }
            return c;
        }

        /// <summary>
        /// Writes ID, then Name, raw AssetData bytes, one field-4 varint per record ID and one
        /// field-5 string per record name. Null entries in RecordNames are dropped rather than
        /// written, so ["a", null, "b"] reads back into an empty object as ["a", "b"], one entry
        /// shorter.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddCollection c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddCollection))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddCollection), c.GetType());
            int iD = c.ID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(iD, e);
            string name = c.Name;
            if (name != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.ProtoWriter.WriteString(name, e);
            }
            byte[] assetData = c.AssetData;
            if (assetData != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, e);
                // WriteBytes emits the length and then the bytes. A zero-length array is still
                // written as an empty field, unlike a null one.
                global::ProtoBuf.ProtoWriter.WriteBytes(assetData, e);
            }
            int[] recordIDs = c.RecordIDs;
            if (recordIDs != null) {
                int[] array = recordIDs;
                foreach (int value in array) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, e);
                    global::ProtoBuf.ProtoWriter.WriteInt32(value, e);
                }
            }
            string[] recordNames = c.RecordNames;
            if (recordNames != null) {
                string[] array2 = recordNames;
                foreach (string text in array2) {
                    if (text != null) {
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, e);
                        global::ProtoBuf.ProtoWriter.WriteString(text, e);
                    }
                }
            }
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }

        private static global::Behave.NewAssets.AddCollection Read(global::Behave.NewAssets.AddCollection c, global::ProtoBuf.ProtoReader e) {
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.AddCollection addCollection = (c = new global::Behave.NewAssets.AddCollection());
                            global::ProtoBuf.ProtoReader.NoteObject(addCollection, e);
                        }
                        c.ID = e.ReadInt32();
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.AddCollection addCollection2 = (c = new global::Behave.NewAssets.AddCollection());
                            global::ProtoBuf.ProtoReader.NoteObject(addCollection2, e);
                        }
                        global::Behave.NewAssets.AddCollection addCollection3 = c;
                        string text = e.ReadString();
                        if (text != null) {
                            addCollection3.Name = text;
                        }
                        continue;
                    }
                    case 3: {
                        if (c == null) {
                            global::Behave.NewAssets.AddCollection addCollection4 = (c = new global::Behave.NewAssets.AddCollection());
                            global::ProtoBuf.ProtoReader.NoteObject(addCollection4, e);
                        }
                        global::Behave.NewAssets.AddCollection addCollection5 = c;
                        // AppendBytes adds the incoming bytes to the end of the existing
                        // AssetData, so two field-3 entries of 3 and 2 bytes leave one 5-byte
                        // array. If c had no AssetData, the result is just the bytes read.
                        byte[] array = global::ProtoBuf.ProtoReader.AppendBytes(c.AssetData, e);
                        if (array != null) {
                            addCollection5.AssetData = array;
                        }
                        continue;
                    }
                    case 4: {
                        if (c == null) {
                            global::Behave.NewAssets.AddCollection addCollection6 = (c = new global::Behave.NewAssets.AddCollection());
                            global::ProtoBuf.ProtoReader.NoteObject(addCollection6, e);
                        }
                        global::Behave.NewAssets.AddCollection addCollection7 = c;
                        int[] recordIDs = addCollection7.RecordIDs;
                        List<int> list = new List<int>();
                        int num3;
                        // Same packed-or-unpacked handling as TreeIDs above, with the results
                        // appended after any existing RecordIDs.
                        if (e.WireType != global::ProtoBuf.WireType.String) {
                            int num2 = e.FieldNumber;
                            do {
                                list.Add(e.ReadInt32());
                            }
                            while (e.TryReadFieldHeader(num2));
                        }
                        else {
                            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(e);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, e)) {
                                list.Add(e.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, e);
                        }
                        int[] array2 = recordIDs;
                        int num5;
                        if (recordIDs == null) {
                            num5 = 0;
                        }
                        else {
                            num5 = array2.Length;
                        }
                        num3 = num5;
                        int[] array3 = new int[num5 + list.Count];
                        if (num3 != 0) {
                            recordIDs.CopyTo(array3, 0);
                        }
                        list.CopyTo(array3, num3);
                        int[] array4 = array3;
                        if (array3 != null) {
                            addCollection7.RecordIDs = array4;
                        }
                        continue;
                    }
                    case 5: {
                        if (c == null) {
                            global::Behave.NewAssets.AddCollection addCollection8 = (c = new global::Behave.NewAssets.AddCollection());
                            global::ProtoBuf.ProtoReader.NoteObject(addCollection8, e);
                        }
                        global::Behave.NewAssets.AddCollection addCollection9 = c;
                        string[] array5 = addCollection9.RecordNames;
                        string[] array6;
                        List<string> list2 = new List<string>();
                        // Strings cannot be packed, so only the repeated-header form is read here.
                        // num2 is reused: first as the field number for TryReadFieldHeader, then
                        // as the old array length once the loop is done.
                        int num2 = e.FieldNumber;
                        do {
                            list2.Add(e.ReadString());
                        }
                        while (e.TryReadFieldHeader(num2));
                        string[] array7 = array5;
                        int num6;
                        if (array5 == null) {
                            num6 = 0;
                        }
                        else {
                            num6 = array7.Length;
                        }
                        num2 = num6;
                        // Concatenates the same way as the int arrays: existing names first, then
                        // the names just read.
                        array6 = new string[num6 + list2.Count];
                        if (num2 != 0) {
                            array5.CopyTo(array6, 0);
                        }
                        list2.CopyTo(array6, num2);
                        string[] array8 = array6;
                        if (array6 != null) {
                            addCollection9.RecordNames = array8;
                        }
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.AddCollection addCollection10 = (c = new global::Behave.NewAssets.AddCollection());
                    global::ProtoBuf.ProtoReader.NoteObject(addCollection10, e);
                }
                e.AppendExtensionData(c);
            }
            if (c == null) {
                global::Behave.NewAssets.AddCollection addCollection11 = (c = new global::Behave.NewAssets.AddCollection());
                global::ProtoBuf.ProtoReader.NoteObject(addCollection11, e);
            }
            return c;
        }

        /// <summary>
        /// TreeID, Value and Enabled are written every time and Name only when it is not null.
        /// Enabled goes out as a varint 0 or 1.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddOverride c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddOverride))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddOverride), c.GetType());
            int treeID = c.TreeID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(treeID, e);
            string name = c.Name;
            if (name != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.ProtoWriter.WriteString(name, e);
            }
            int value = c.Value;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(value, e);
            bool enabled = c.Enabled;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteBoolean(enabled, e);
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }

        /// <summary>
        /// Reads the four AddOverride fields. A repeated occurrence of a scalar overwrites the
        /// previous value, and unknown fields go to extension data.
        /// </summary>
        private static global::Behave.NewAssets.AddOverride Read(global::Behave.NewAssets.AddOverride c, global::ProtoBuf.ProtoReader e) {
            int num;
            while ((num = e.ReadFieldHeader()) > 0) {
                switch (num) {
                    case 1: {
                        if (c == null) {
                            global::Behave.NewAssets.AddOverride addOverride = (c = new global::Behave.NewAssets.AddOverride());
                            global::ProtoBuf.ProtoReader.NoteObject(addOverride, e);
                        }
                        c.TreeID = e.ReadInt32();
                        continue;
                    }
                    case 2: {
                        if (c == null) {
                            global::Behave.NewAssets.AddOverride addOverride2 = (c = new global::Behave.NewAssets.AddOverride());
                            global::ProtoBuf.ProtoReader.NoteObject(addOverride2, e);
                        }
                        global::Behave.NewAssets.AddOverride addOverride3 = c;
                        string text = e.ReadString();
                        if (text != null) {
                            addOverride3.Name = text;
                        }
                        continue;
                    }
                    case 3: {
                        if (c == null) {
                            global::Behave.NewAssets.AddOverride addOverride4 = (c = new global::Behave.NewAssets.AddOverride());
                            global::ProtoBuf.ProtoReader.NoteObject(addOverride4, e);
                        }
                        c.Value = e.ReadInt32();
                        continue;
                    }
                    case 4: {
                        if (c == null) {
                            global::Behave.NewAssets.AddOverride addOverride5 = (c = new global::Behave.NewAssets.AddOverride());
                            global::ProtoBuf.ProtoReader.NoteObject(addOverride5, e);
                        }
                        c.Enabled = e.ReadBoolean();
                        continue;
                    }
                }
                if (c == null) {
                    global::Behave.NewAssets.AddOverride addOverride6 = (c = new global::Behave.NewAssets.AddOverride());
                    global::ProtoBuf.ProtoReader.NoteObject(addOverride6, e);
                }
                e.AppendExtensionData(c);
            }
            if (c == null) {
                global::Behave.NewAssets.AddOverride addOverride7 = (c = new global::Behave.NewAssets.AddOverride());
                global::ProtoBuf.ProtoReader.NoteObject(addOverride7, e);
            }
            return c;
        }

        /// <summary>
        /// Writes ID, Name, AssetData and one field-4 string per library action name, then appends
        /// extension data. Name and AssetData are skipped when null, so a reader sees them as
        /// absent rather than empty, and null action names are dropped from the sequence.
        /// </summary>
        private static void Write(global::Behave.NewAssets.AddTree c, global::ProtoBuf.ProtoWriter e) {
            if (c.GetType() != typeof(global::Behave.NewAssets.AddTree))
                ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.AddTree), c.GetType());
            int iD = c.ID;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, e);
            global::ProtoBuf.ProtoWriter.WriteInt32(iD, e);
            string name = c.Name;
            if (name != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.ProtoWriter.WriteString(name, e);
            }
            byte[] assetData = c.AssetData;
            if (assetData != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, e);
                global::ProtoBuf.ProtoWriter.WriteBytes(assetData, e);
            }
            string[] libraryActionNames = c.LibraryActionNames;
            if (libraryActionNames != null) {
                string[] array = libraryActionNames;
                foreach (string text in array) {
                    if (text != null) {
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, e);
                        global::ProtoBuf.ProtoWriter.WriteString(text, e);
                    }
                }
            }
            global::ProtoBuf.ProtoWriter.AppendExtensionData(c, e);
        }
}}
