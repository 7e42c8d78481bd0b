/*
 * Reads and writes OutputComponent and its subtypes in the protobuf wire format, through static
 * Read and Write pairs, one pair per type, on a protobuf-net TypeModel. Each Read loops over field
 * headers until its sub-message ends. It creates the target the first time a field needs it,
 * registers the new object with the reader, and skips unknown fields. A subclass travels as a
 * nested sub-message under a field number from 101 up, so a base-type Read switches into the
 * subtype's Read, may swap the instance it holds, and then goes on with base fields. Connection
 * and Record values go through BclHelpers net-object calls keyed 33 and 36, which must match
 * between writer and reader.
 */
namespace Behave.Debugger
{
    using ProtoBuf;
    using System;
    using System.Collections.Generic;

    internal sealed partial class Serializer : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Merges one OutputComponent sub-message into c and returns the instance that holds the
        /// result, which can differ from c once a subtype field arrives. OutputComponent is never
        /// created here. If c is still null when a base field, an unknown field or the end of the
        /// message is reached, ThrowCannotCreateInstance throws. A null c therefore works only when
        /// a subtype field from 101 to 106 comes first and that subtype's Read creates the concrete
        /// object.
        /// </summary>
        private static Behave.NewAssets.OutputComponent Read(Behave.NewAssets.OutputComponent c, ProtoBuf.ProtoReader e)
        {
            int num;
            // ReadFieldHeader returns 0 at the end of the current sub-message, which ends the
            // loop; every case ends in continue so the next header is read.
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        if (c == null)
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.OutputComponent));
                            c = null;
                        }
                        Behave.NewAssets.OutputComponent __typedLcl = c;
                        // The list the object already had is kept in __oldLcl so that, after the
                        // loop, the code can tell whether a new list has to be assigned back.
                        System.Collections.Generic.List<Behave.NewAssets.Connection> _oldLcl = __typedLcl.m_Output;
                        System.Collections.Generic.List<Behave.NewAssets.Connection> __oldLcl = _oldLcl;
                        // A missing list is replaced by a new one, while an existing list is
                        // appended to, so reading into an object that already has connections adds
                        // to them rather than replacing them.
                        if (_oldLcl == null)
                        {
                            _oldLcl = new System.Collections.Generic.List<Behave.NewAssets.Connection>();
                        }
                        // Each entry of a repeated field carries its own header.
                        // TryReadFieldHeader consumes the next header only when it repeats this
                        // field number, so the do-while reads the whole adjacent run. A later,
                        // non-adjacent run of field 1 re-enters this case and appends again.
                        int __field = e.FieldNumber;
                        do
                        {
                            // Each Connection starts from null and is read by reference, as it is
                            // written, so a connection met before comes back as the same object.
                            // The key 33 passed here must match the one Write(DecoratorComponent)
                            // uses for Connection.
                            _oldLcl.Add((Behave.NewAssets.Connection)ProtoBuf.BclHelpers.ReadNetObject(null, e, 33, typeof(Behave.NewAssets.Connection), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        } while (e.TryReadFieldHeader(__field));
                        System.Collections.Generic.List<Behave.NewAssets.Connection> _newLcl;
                        // Example: m_Output was null and two connections arrive. _oldLcl is then a
                        // new list of 2, differs from __oldLcl, and is stored. Had m_Output held 3
                        // entries, that same list ends with 5 and nothing is reassigned.
                        if (__oldLcl == _oldLcl)
                        {
                            _newLcl = null;
                        }
                        else
                        {
                            _newLcl = _oldLcl;
                        }
                        if (_newLcl == null) { }
                        else
                        {
                            __typedLcl.m_Output = _newLcl;
                        }
                        continue;
                    }
                    // Field 101 carries the Decorator part as a nested sub-message. If c exists
                    // but is another type, a new Decorator is made, registered with the reader,
                    // and ProtoReader.Merge carries what was already read into it. If c is null,
                    // Read(Decorator) creates the instance itself.
                    case 101:
                    {
                        if (c != null && !(c is Behave.NewAssets.Decorator))
                        {
                            Behave.NewAssets.Decorator created101 = new Behave.NewAssets.Decorator();
                            // Registers the new instance with the reader, as is done for every
                            // object created in this class, before any of its nested fields are
                            // read.
                            ProtoBuf.ProtoReader.NoteObject(created101, e);
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, created101);
                        }
                        Behave.NewAssets.Decorator typedLcl101 = (Behave.NewAssets.Decorator)c;
                        // StartSubItem bounds the nested Read to the sub-message's length, and
                        // EndSubItem returns the reader to the outer message's bounds, so the two
                        // calls must stay paired around the nested Read.
                        ProtoBuf.SubItemToken token101 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Decorator _writeValue101 = Read(typedLcl101, e);
                        ProtoBuf.ProtoReader.EndSubItem(token101, e);
                        // The subtype Read may return a different object from the one passed in,
                        // so c is reassigned before later fields such as field 1 are read into it.
                        c = _writeValue101;
                        continue;
                    }
                    // Unlike the other subtype cases, no DecoratorComponent is created when c
                    // holds another type; ThrowCannotCreateInstance throws instead. With c null,
                    // Read(DecoratorComponent) depends on its own subtype field, 101 or 102, to
                    // create the object.
                    case 102:
                    {
                        if (c != null && !(c is Behave.NewAssets.DecoratorComponent))
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.DecoratorComponent));
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, null);
                        }
                        Behave.NewAssets.DecoratorComponent typedLcl102 = (Behave.NewAssets.DecoratorComponent)c;
                        ProtoBuf.SubItemToken token102 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.DecoratorComponent _writeValue102 = Read(typedLcl102, e);
                        ProtoBuf.ProtoReader.EndSubItem(token102, e);
                        c = _writeValue102;
                        continue;
                    }
                    case 103:
                    {
                        if (c != null && !(c is Behave.NewAssets.Sequence))
                        {
                            Behave.NewAssets.Sequence created103 = new Behave.NewAssets.Sequence();
                            ProtoBuf.ProtoReader.NoteObject(created103, e);
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, created103);
                        }
                        Behave.NewAssets.Sequence typedLcl103 = (Behave.NewAssets.Sequence)c;
                        ProtoBuf.SubItemToken token103 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Sequence _writeValue103 = Read(typedLcl103, e);
                        ProtoBuf.ProtoReader.EndSubItem(token103, e);
                        c = _writeValue103;
                        continue;
                    }
                    case 104:
                    {
                        if (c != null && !(c is Behave.NewAssets.Selector))
                        {
                            Behave.NewAssets.Selector created104 = new Behave.NewAssets.Selector();
                            ProtoBuf.ProtoReader.NoteObject(created104, e);
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, created104);
                        }
                        Behave.NewAssets.Selector typedLcl104 = (Behave.NewAssets.Selector)c;
                        ProtoBuf.SubItemToken token104 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Selector _writeValue104 = Read(typedLcl104, e);
                        ProtoBuf.ProtoReader.EndSubItem(token104, e);
                        c = _writeValue104;
                        continue;
                    }
                    case 105:
                    {
                        if (c != null && !(c is Behave.NewAssets.PrioritySelector))
                        {
                            Behave.NewAssets.PrioritySelector created105 = new Behave.NewAssets.PrioritySelector();
                            ProtoBuf.ProtoReader.NoteObject(created105, e);
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, created105);
                        }
                        Behave.NewAssets.PrioritySelector typedLcl105 = (Behave.NewAssets.PrioritySelector)c;
                        ProtoBuf.SubItemToken token105 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.PrioritySelector _writeValue105 = Read(typedLcl105, e);
                        ProtoBuf.ProtoReader.EndSubItem(token105, e);
                        c = _writeValue105;
                        continue;
                    }
                    case 106:
                    {
                        if (c != null && !(c is Behave.NewAssets.Parallel))
                        {
                            Behave.NewAssets.Parallel created106 = new Behave.NewAssets.Parallel();
                            ProtoBuf.ProtoReader.NoteObject(created106, e);
                            c = (Behave.NewAssets.OutputComponent)ProtoBuf.ProtoReader.Merge(e, c, created106);
                        }
                        Behave.NewAssets.Parallel typedLcl106 = (Behave.NewAssets.Parallel)c;
                        ProtoBuf.SubItemToken token106 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Parallel _writeValue106 = Read(typedLcl106, e);
                        ProtoBuf.ProtoReader.EndSubItem(token106, e);
                        c = _writeValue106;
                        continue;
                    }
                    // Unknown fields are skipped rather than rejected, but only once an instance
                    // exists; with no instance, the throw above comes first.
                    default:
                    {
                        if (c == null)
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.OutputComponent));
                            c = null;
                        }
                        e.SkipField();
                        continue;
                    }
                }
            }

            // An empty OutputComponent message with no instance passed in ends here and throws,
            // because no concrete type was named on the wire.
            if (c == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.OutputComponent));
                c = null;
            }
            return c;
        }
        /// <summary>
        /// Selector has no fields of its own here, so writing only checks that c is exactly a
        /// Selector. An instance of any subclass is rejected by ThrowUnexpectedSubtype, since this
        /// method writes no subtype field numbers.
        /// </summary>
        private static void Write(Behave.NewAssets.Selector c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Selector))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Selector), c.GetType());
            }
        }
        /// <summary>
        /// Skips every field in the sub-message, since Selector stores none here. It creates a
        /// Selector on the first header or, for an empty sub-message, after the loop, so a non-null
        /// instance always comes back.
        /// </summary>
        private static Behave.NewAssets.Selector Read(Behave.NewAssets.Selector c, ProtoBuf.ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                if (c == null)
                {
                    Behave.NewAssets.Selector created = new Behave.NewAssets.Selector();
                    ProtoBuf.ProtoReader.NoteObject(created, e);
                    c = created;
                }
                e.SkipField();
            }

            if (c == null)
            {
                Behave.NewAssets.Selector created = new Behave.NewAssets.Selector();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Writes Decorator's own fields 1 to 3, each only when it differs from its default. Null
        /// strings and a zero float are left out, so a reader keeps whatever the target already
        /// holds. -0F compares equal to 0F and is skipped too, while NaN is not equal to 0F and is
        /// written.
        /// </summary>
        private static void Write(Behave.NewAssets.Decorator c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Decorator))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Decorator), c.GetType());
            }
            string value1 = c.m_Name;
            if (value1 != null)
            {
                // WireType.String is the length-delimited wire type, the same one used below for
                // sub-messages and net objects.
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, e);
                ProtoBuf.ProtoWriter.WriteString(value1, e);
            }
            string value2 = c.m_StringParameter;
            if (value2 != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, e);
                ProtoBuf.ProtoWriter.WriteString(value2, e);
            }
            float value3 = c.m_FloatParameter;
            if (value3 != 0F)
            {
                // The float goes out as Fixed32, four bytes, matching ReadSingle in
                // Read(Decorator).
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Fixed32, e);
                ProtoBuf.ProtoWriter.WriteSingle(value3, e);
            }
        }
        /// <summary>
        /// Decorator can be created directly, so each case creates one on demand instead of
        /// throwing. The c passed in may already be a Decorator made by Read(OutputComponent) for
        /// its field 101.
        /// </summary>
        private static Behave.NewAssets.Decorator Read(Behave.NewAssets.Decorator c, ProtoBuf.ProtoReader e)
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
                            Behave.NewAssets.Decorator created = new Behave.NewAssets.Decorator();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.Decorator __typedLcl = c;
                        string _oldLcl = e.ReadString();
                        // A string is stored only when ReadString gives a non-null value, so a
                        // null leaves the existing name in place.
                        if (_oldLcl == null) { }
                        else
                        {
                            __typedLcl.m_Name = _oldLcl;
                        }
                        continue;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Decorator created = new Behave.NewAssets.Decorator();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.Decorator __typedLcl = c;
                        string _oldLcl = e.ReadString();
                        if (_oldLcl == null) { }
                        else
                        {
                            __typedLcl.m_StringParameter = _oldLcl;
                        }
                        continue;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Decorator created = new Behave.NewAssets.Decorator();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        // Unlike the strings, the float is stored unconditionally, including an
                        // explicit 0 that was sent on the wire.
                        c.m_FloatParameter = e.ReadSingle();
                        continue;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Decorator created = new Behave.NewAssets.Decorator();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        // Unknown fields are skipped, so data with extra field numbers still
                        // reads, and it leaves a Decorator behind even if only unknown fields
                        // arrived.
                        e.SkipField();
                        continue;
                    }
                }
            }

            if (c == null)
            {
                Behave.NewAssets.Decorator created = new Behave.NewAssets.Decorator();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Writes the subtype part first as a nested sub-message, 101 for an Interrupter and 102
        /// for a Repeater, and only then base field 1. That order lets Read(DecoratorComponent),
        /// which cannot create a DecoratorComponent itself, obtain the concrete instance before
        /// m_Control arrives.
        /// </summary>
        private static void Write(Behave.NewAssets.DecoratorComponent c, ProtoBuf.ProtoWriter e)
        {
            // The as-cast yields null for other types, and the type pattern matches only a
            // non-null value, so this case runs for an Interrupter or a subclass of it. A subclass
            // is then rejected by the exact-type check in Write(Interrupter).
            switch (((object)c) as Behave.NewAssets.Interrupter)
            {
                case Behave.NewAssets.Interrupter typedLcl:
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, e);
                    ProtoBuf.SubItemToken _token_typedLcl = ProtoBuf.ProtoWriter.StartSubItem((object)null, e);
                    Write(typedLcl, e);
                    ProtoBuf.ProtoWriter.EndSubItem(_token_typedLcl, e);
                    break;
                }
                default:
                {
                    switch (((object)c) as Behave.NewAssets.Repeater)
                    {
                        case Behave.NewAssets.Repeater typedLcl:
                        {
                            ProtoBuf.ProtoWriter.WriteFieldHeader(102, ProtoBuf.WireType.String, e);
                            ProtoBuf.SubItemToken _token_typedLcl = ProtoBuf.ProtoWriter.StartSubItem((object)null, e);
                            Write(typedLcl, e);
                            ProtoBuf.ProtoWriter.EndSubItem(_token_typedLcl, e);
                            break;
                        }
                        default:
                        {
                            // Neither subtype matched, so only an exact DecoratorComponent may go
                            // on and anything else is rejected.
                            if (c.GetType() != typeof(Behave.NewAssets.DecoratorComponent))
                            {
                                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.DecoratorComponent), c.GetType());
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            // m_Control is written without AsReference, so each write embeds the whole Connection
            // under key 33. Read(DecoratorComponent) reads it back with the same key and options.
            Behave.NewAssets.Connection value1 = c.m_Control;
            if (value1 != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, e);
                ProtoBuf.BclHelpers.WriteNetObject((object)value1, e, 33, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
        }
        /// <summary>
        /// Same shape as Read(OutputComponent), one level down: 101 switches to Interrupter and 102
        /// to Repeater. Base field 1, an unknown field, or the end of the message reached with no
        /// instance throws.
        /// </summary>
        private static Behave.NewAssets.DecoratorComponent Read(Behave.NewAssets.DecoratorComponent c, ProtoBuf.ProtoReader e)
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
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.DecoratorComponent));
                            c = null;
                        }
                        Behave.NewAssets.DecoratorComponent __typedLcl = c;
                        // The current m_Control is passed as the existing value for the net-object
                        // read. The field is reassigned only when the result is non-null.
                        Behave.NewAssets.Connection _oldLcl = (Behave.NewAssets.Connection)ProtoBuf.BclHelpers.ReadNetObject((object)c.m_Control, e, 33, typeof(Behave.NewAssets.Connection), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                        if (_oldLcl == null) { }
                        else
                        {
                            __typedLcl.m_Control = _oldLcl;
                        }
                        continue;
                    }
                    case 101:
                    {
                        // If c is a DecoratorComponent of another type, a fresh Interrupter is
                        // created and Merge carries the state already read, such as m_Control,
                        // into it.
                        if (c != null && !(c is Behave.NewAssets.Interrupter))
                        {
                            Behave.NewAssets.Interrupter created101 = new Behave.NewAssets.Interrupter();
                            ProtoBuf.ProtoReader.NoteObject(created101, e);
                            c = (Behave.NewAssets.DecoratorComponent)ProtoBuf.ProtoReader.Merge(e, c, created101);
                        }
                        Behave.NewAssets.Interrupter typedLcl101 = (Behave.NewAssets.Interrupter)c;
                        ProtoBuf.SubItemToken token101 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Interrupter _writeValue101 = Read(typedLcl101, e);
                        ProtoBuf.ProtoReader.EndSubItem(token101, e);
                        // Trace: an Interrupter read through Read(OutputComponent) with null sees
                        // field 102, then enters this method with null. Field 101 then calls
                        // Read(Interrupter) with null, which creates the Interrupter, and c
                        // becomes that object. Field 1 fills m_Control, and back in the outer
                        // Read, c is the Interrupter when m_Output arrives.
                        c = _writeValue101;
                        continue;
                    }
                    case 102:
                    {
                        if (c != null && !(c is Behave.NewAssets.Repeater))
                        {
                            Behave.NewAssets.Repeater created102 = new Behave.NewAssets.Repeater();
                            ProtoBuf.ProtoReader.NoteObject(created102, e);
                            c = (Behave.NewAssets.DecoratorComponent)ProtoBuf.ProtoReader.Merge(e, c, created102);
                        }
                        Behave.NewAssets.Repeater typedLcl102 = (Behave.NewAssets.Repeater)c;
                        ProtoBuf.SubItemToken token102 = ProtoBuf.ProtoReader.StartSubItem(e);
                        Behave.NewAssets.Repeater _writeValue102 = Read(typedLcl102, e);
                        ProtoBuf.ProtoReader.EndSubItem(token102, e);
                        c = _writeValue102;
                        continue;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.DecoratorComponent));
                            c = null;
                        }
                        e.SkipField();
                        continue;
                    }
                }
            }

            if (c == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.DecoratorComponent));
                c = null;
            }
            return c;
        }
        /// <summary>
        /// Repeater has no fields of its own here; writing only rejects any object whose runtime
        /// type is not exactly Repeater.
        /// </summary>
        private static void Write(Behave.NewAssets.Repeater c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Repeater))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Repeater), c.GetType());
            }
        }
        /// <summary>
        /// Same pattern as Read(Selector): every field is skipped, and a Repeater is created on the
        /// first header or at the end, so null never comes back.
        /// </summary>
        private static Behave.NewAssets.Repeater Read(Behave.NewAssets.Repeater c, ProtoBuf.ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                if (c == null)
                {
                    Behave.NewAssets.Repeater created = new Behave.NewAssets.Repeater();
                    ProtoBuf.ProtoReader.NoteObject(created, e);
                    c = created;
                }
                e.SkipField();
            }

            if (c == null)
            {
                Behave.NewAssets.Repeater created = new Behave.NewAssets.Repeater();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Interrupter writes no fields; the exact-type check is the whole body.
        /// </summary>
        private static void Write(Behave.NewAssets.Interrupter c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Interrupter))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Interrupter), c.GetType());
            }
        }
        /// <summary>
        /// Same pattern as Read(Selector): fields are skipped, and an Interrupter is created if
        /// none was passed in.
        /// </summary>
        private static Behave.NewAssets.Interrupter Read(Behave.NewAssets.Interrupter c, ProtoBuf.ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                if (c == null)
                {
                    Behave.NewAssets.Interrupter created = new Behave.NewAssets.Interrupter();
                    ProtoBuf.ProtoReader.NoteObject(created, e);
                    c = created;
                }
                e.SkipField();
            }

            if (c == null)
            {
                Behave.NewAssets.Interrupter created = new Behave.NewAssets.Interrupter();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Sequence writes no fields; only the exact runtime type is checked.
        /// </summary>
        private static void Write(Behave.NewAssets.Sequence c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Sequence))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Sequence), c.GetType());
            }
        }
        /// <summary>
        /// Same pattern as Read(Selector): fields are skipped, and a Sequence is created on demand
        /// or at the end.
        /// </summary>
        private static Behave.NewAssets.Sequence Read(Behave.NewAssets.Sequence c, ProtoBuf.ProtoReader e)
        {
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                if (c == null)
                {
                    Behave.NewAssets.Sequence created = new Behave.NewAssets.Sequence();
                    ProtoBuf.ProtoReader.NoteObject(created, e);
                    c = created;
                }
                e.SkipField();
            }

            if (c == null)
            {
                Behave.NewAssets.Sequence created = new Behave.NewAssets.Sequence();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Writes each name in m_OutputNames as its own field-1 entry, m_Type as field 2 when not
        /// the enum's default, and each Record in m_OutputRecords as field 3 under key 36. A null
        /// list and an empty list both write nothing, so after a round trip either one reads back
        /// as whatever list the target already had.
        /// </summary>
        private static void Write(Behave.NewAssets.PrioritySelector c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.PrioritySelector))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.PrioritySelector), c.GetType());
            }
            System.Collections.Generic.List<string> value1 = c.m_OutputNames;
            if (value1 != null)
            {
                System.Collections.Generic.List<string> _seq_value1 = value1;
                // The finally disposes the list enumerator on every exit, including an exception
                // thrown by a write inside the loop.
                System.Collections.Generic.List<string>.Enumerator _enum_seq_value1 = _seq_value1.GetEnumerator();
                try
                {
                    while (_enum_seq_value1.MoveNext())
                    {
                        string _item_seq_value1 = _enum_seq_value1.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, e);
                        ProtoBuf.ProtoWriter.WriteString(_item_seq_value1, e);
                    }
                }
                finally
                {
                    _enum_seq_value1.Dispose();
                }
            }
            Behave.NewAssets.PrioritySelectorType value2 = c.m_Type;
            // A default m_Type is not written at all. Any other value must map through the switch,
            // Standard to 0 and Record to 1, and a value outside those throws via
            // ThrowEnumException.
            if (value2 != default(Behave.NewAssets.PrioritySelectorType))
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, e);
                switch (value2)
                {
                    case Behave.NewAssets.PrioritySelectorType.Standard:
                        ProtoBuf.ProtoWriter.WriteInt32(0, e);
                        break;
                    case Behave.NewAssets.PrioritySelectorType.Record:
                        ProtoBuf.ProtoWriter.WriteInt32(1, e);
                        break;
                    default:
                        ProtoBuf.ProtoWriter.ThrowEnumException(e, value2);
                        break;
                }
            }
            System.Collections.Generic.List<Behave.NewAssets.Record> value3 = c.m_OutputRecords;
            if (value3 != null)
            {
                System.Collections.Generic.List<Behave.NewAssets.Record> _seq_value3 = value3;
                System.Collections.Generic.List<Behave.NewAssets.Record>.Enumerator _enum_seq_value3 = _seq_value3.GetEnumerator();
                try
                {
                    while (_enum_seq_value3.MoveNext())
                    {
                        Behave.NewAssets.Record _item_seq_value3 = _enum_seq_value3.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, e);
                        // Records are written without AsReference, each embedded in full;
                        // Read(PrioritySelector) reads them back under the same key 36.
                        ProtoBuf.BclHelpers.WriteNetObject((object)_item_seq_value3, e, 36, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                    }
                }
                finally
                {
                    _enum_seq_value3.Dispose();
                }
            }
        }
        /// <summary>
        /// Creates the PrioritySelector on the first field when c is null and merges fields into
        /// it. Names and records are appended to existing lists, while m_Type is replaced.
        /// </summary>
        private static Behave.NewAssets.PrioritySelector Read(Behave.NewAssets.PrioritySelector c, ProtoBuf.ProtoReader e)
        {
            // selectorType carries the decoded enum from the switch to the assignment; for each
            // field-2 entry the switch either sets it or throws before it is used.
            Behave.NewAssets.PrioritySelectorType selectorType = default(Behave.NewAssets.PrioritySelectorType);
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.PrioritySelector created = new Behave.NewAssets.PrioritySelector();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.PrioritySelector __typedLcl = c;
                        System.Collections.Generic.List<string> _oldLcl = __typedLcl.m_OutputNames;
                        System.Collections.Generic.List<string> __oldLcl = _oldLcl;
                        if (_oldLcl == null)
                        {
                            _oldLcl = new System.Collections.Generic.List<string>();
                        }
                        // As for m_Output, the loop takes every adjacent field-1 entry. For
                        // example, names "A" and "B" on the wire with m_OutputNames null give a
                        // new two-item list that is assigned to the object.
                        int __field = e.FieldNumber;
                        do
                        {
                            _oldLcl.Add(e.ReadString());
                        } while (e.TryReadFieldHeader(__field));
                        System.Collections.Generic.List<string> _newLcl;
                        if (__oldLcl == _oldLcl)
                        {
                            _newLcl = null;
                        }
                        else
                        {
                            _newLcl = _oldLcl;
                        }
                        if (_newLcl == null) { }
                        else
                        {
                            __typedLcl.m_OutputNames = _newLcl;
                        }
                        continue;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.PrioritySelector created = new Behave.NewAssets.PrioritySelector();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.PrioritySelector __typedLcl = c;
                        // Wire value 0 decodes to Standard and 1 to Record, mirroring
                        // Write(PrioritySelector); any other number throws through
                        // ThrowEnumException.
                        int rawValue = e.ReadInt32();
                        switch (rawValue)
                        {
                            case 0:
                            {
                                selectorType = Behave.NewAssets.PrioritySelectorType.Standard;
                                break;
                            }
                            case 1:
                            {
                                selectorType = Behave.NewAssets.PrioritySelectorType.Record;
                                break;
                            }
                            default:
                            {
                                e.ThrowEnumException(typeof(Behave.NewAssets.PrioritySelectorType), rawValue);
                                break;
                            }
                        }

                        __typedLcl.m_Type = selectorType;
                        continue;
                    }
                    case 3:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.PrioritySelector created = new Behave.NewAssets.PrioritySelector();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.PrioritySelector __typedLcl = c;
                        System.Collections.Generic.List<Behave.NewAssets.Record> _oldLcl = __typedLcl.m_OutputRecords;
                        System.Collections.Generic.List<Behave.NewAssets.Record> __oldLcl = _oldLcl;
                        if (_oldLcl == null)
                        {
                            _oldLcl = new System.Collections.Generic.List<Behave.NewAssets.Record>();
                        }
                        int __field = e.FieldNumber;
                        do
                        {
                            // Each Record is read with a null existing value and no AsReference,
                            // so every entry on the wire becomes its own new object in the list.
                            _oldLcl.Add((Behave.NewAssets.Record)ProtoBuf.BclHelpers.ReadNetObject(null, e, 36, typeof(Behave.NewAssets.Record), ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
                        } while (e.TryReadFieldHeader(__field));
                        System.Collections.Generic.List<Behave.NewAssets.Record> _newLcl;
                        if (__oldLcl == _oldLcl)
                        {
                            _newLcl = null;
                        }
                        else
                        {
                            _newLcl = _oldLcl;
                        }
                        if (_newLcl == null) { }
                        else
                        {
                            __typedLcl.m_OutputRecords = _newLcl;
                        }
                        continue;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.PrioritySelector created = new Behave.NewAssets.PrioritySelector();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        e.SkipField();
                        continue;
                    }
                }
            }

            if (c == null)
            {
                Behave.NewAssets.PrioritySelector created = new Behave.NewAssets.PrioritySelector();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Writes m_ComponentCompletion as field 1 and m_ChildCompletion as field 2, each skipped
        /// at the enum's default. The wire numbers come from these switches, not from the enums'
        /// underlying values: One to 1 and All to 2; Success to 0, Failure to 1 and
        /// SuccessOrFailure to 2. Any other value throws.
        /// </summary>
        private static void Write(Behave.NewAssets.Parallel c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Parallel))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Parallel), c.GetType());
            }
            Behave.NewAssets.ComponentCompletionType value1 = c.m_ComponentCompletion;
            if (value1 != default(Behave.NewAssets.ComponentCompletionType))
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, e);
                switch (value1)
                {
                    case Behave.NewAssets.ComponentCompletionType.One:
                        ProtoBuf.ProtoWriter.WriteInt32(1, e);
                        break;
                    case Behave.NewAssets.ComponentCompletionType.All:
                        ProtoBuf.ProtoWriter.WriteInt32(2, e);
                        break;
                    default:
                        ProtoBuf.ProtoWriter.ThrowEnumException(e, value1);
                        break;
                }
            }
            Behave.NewAssets.ChildCompletionType value2 = c.m_ChildCompletion;
            if (value2 != default(Behave.NewAssets.ChildCompletionType))
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, e);
                switch (value2)
                {
                    case Behave.NewAssets.ChildCompletionType.Success:
                        ProtoBuf.ProtoWriter.WriteInt32(0, e);
                        break;
                    case Behave.NewAssets.ChildCompletionType.Failure:
                        ProtoBuf.ProtoWriter.WriteInt32(1, e);
                        break;
                    case Behave.NewAssets.ChildCompletionType.SuccessOrFailure:
                        ProtoBuf.ProtoWriter.WriteInt32(2, e);
                        break;
                    default:
                        ProtoBuf.ProtoWriter.ThrowEnumException(e, value2);
                        break;
                }
            }
        }
        /// <summary>
        /// Inverts the mappings of Write(Parallel). Field 1 accepts only 1 or 2, so a field-1 value
        /// of 0 throws, even though 0 is a valid wire value for field 2.
        /// </summary>
        private static Behave.NewAssets.Parallel Read(Behave.NewAssets.Parallel c, ProtoBuf.ProtoReader e)
        {
            // These locals carry the decoded values from each switch to the assignment that
            // follows it; they are not kept between separate Read calls.
            Behave.NewAssets.ComponentCompletionType componentCompletion = default(Behave.NewAssets.ComponentCompletionType);
            Behave.NewAssets.ChildCompletionType childCompletion = default(Behave.NewAssets.ChildCompletionType);
            int num;
            while ((num = e.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parallel created = new Behave.NewAssets.Parallel();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.Parallel __typedLcl = c;
                        int rawValue = e.ReadInt32();
                        switch (rawValue)
                        {
                            case 1:
                            {
                                componentCompletion = Behave.NewAssets.ComponentCompletionType.One;
                                break;
                            }
                            case 2:
                            {
                                componentCompletion = Behave.NewAssets.ComponentCompletionType.All;
                                break;
                            }
                            default:
                            {
                                e.ThrowEnumException(typeof(Behave.NewAssets.ComponentCompletionType), rawValue);
                                break;
                            }
                        }

                        // An unmapped number has already thrown by this point, so only One or All
                        // is assigned to field 1.
                        __typedLcl.m_ComponentCompletion = componentCompletion;
                        continue;
                    }
                    case 2:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parallel created = new Behave.NewAssets.Parallel();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        Behave.NewAssets.Parallel __typedLcl = c;
                        int rawValue = e.ReadInt32();
                        switch (rawValue)
                        {
                            case 0:
                            {
                                childCompletion = Behave.NewAssets.ChildCompletionType.Success;
                                break;
                            }
                            case 1:
                            {
                                childCompletion = Behave.NewAssets.ChildCompletionType.Failure;
                                break;
                            }
                            case 2:
                            {
                                childCompletion = Behave.NewAssets.ChildCompletionType.SuccessOrFailure;
                                break;
                            }
                            default:
                            {
                                e.ThrowEnumException(typeof(Behave.NewAssets.ChildCompletionType), rawValue);
                                break;
                            }
                        }

                        // Only Success, Failure or SuccessOrFailure reaches this assignment; any
                        // other wire number threw in the switch.
                        __typedLcl.m_ChildCompletion = childCompletion;
                        continue;
                    }
                    default:
                    {
                        if (c == null)
                        {
                            Behave.NewAssets.Parallel created = new Behave.NewAssets.Parallel();
                            ProtoBuf.ProtoReader.NoteObject(created, e);
                            c = created;
                        }
                        // Unknown fields are skipped after a Parallel has been created, so a
                        // sub-message holding only unknown fields still yields an instance.
                        e.SkipField();
                        continue;
                    }
                }
            }

            if (c == null)
            {
                Behave.NewAssets.Parallel created = new Behave.NewAssets.Parallel();
                ProtoBuf.ProtoReader.NoteObject(created, e);
                c = created;
            }
            return c;
        }
        /// <summary>
        /// Writes the target Record as field 1 under key 36, the same key PrioritySelector uses for
        /// its records, and m_Value as a Fixed32 field 2. A null target or a zero value writes
        /// nothing for that field.
        /// </summary>
        private static void Write(Behave.NewAssets.Writer c, ProtoBuf.ProtoWriter e)
        {
            if (c.GetType() != typeof(Behave.NewAssets.Writer))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Writer), c.GetType());
            }
            Behave.NewAssets.Record value1 = c.m_Target;
            if (value1 != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, e);
                ProtoBuf.BclHelpers.WriteNetObject((object)value1, e, 36, ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            float value2 = c.m_Value;
            if (value2 != 0F)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Fixed32, e);
                ProtoBuf.ProtoWriter.WriteSingle(value2, e);
            }
        }
    }
}
