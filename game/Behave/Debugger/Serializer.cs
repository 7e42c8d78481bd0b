/*
 * Reads and writes the Behave asset and debugger types in protobuf-net's format using fixed field
 * numbers, with one static Write and one static Read overload per type. Each Write first checks
 * for a known subtype and emits it as a nested, length-prefixed sub-message under a field numbered
 * from 101. It then writes its own fields. The Node writer wraps the Component writer, which wraps
 * the concrete subtype's writer, so Read meets the subtype field first, builds the concrete object
 * there and then fills in the base fields. The keys in knownTypes match the integers passed to
 * WriteNetObject and ReadNetObject for shared objects such as Tree, Connection and Parameter.
 */
using System.Collections.Generic;

namespace Behave.Debugger
{
    internal sealed partial class Serializer : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Maps each type to its integer key. Subclasses reuse the key of their hierarchy root:
        /// Action, Selector and Component all map to 22, Node's own key, and the GraphNode and
        /// Record families use 32 and 36. Tree's key, 52, is the same number passed when
        /// Component.m_Tree is written. The field is static, so it is filled once in the static
        /// constructor and shared by every Serializer instance.
        /// </summary>
        private static readonly Dictionary<System.Type, int> knownTypes;

        /// <summary>
        /// Needs no per-instance setup, because all type lookups use the static knownTypes table
        /// and the static Write/Read overloads.
        /// </summary>
        public Serializer()
        {
        }

        /// <summary>
        /// Runs once, before the type is first used. Dictionary.Add throws on a duplicate key, so
        /// registering the same type twice makes type initialization fail and leaves Serializer
        /// unusable.
        /// </summary>
        static Serializer()
        {
            // The capacity of 66 equals the number of Add calls below, so filling the table never
            // resizes it. Adding more entries still works; the dictionary just grows.
            knownTypes = new Dictionary<System.Type, int>(66);
            knownTypes.Add(typeof(Behave.NewAssets.Action), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Component), 22);
            knownTypes.Add(typeof(Behave.NewAssets.OutputComponent), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Selector), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Decorator), 22);
            knownTypes.Add(typeof(Behave.NewAssets.DecoratorComponent), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Repeater), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Interrupter), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Sequence), 22);
            knownTypes.Add(typeof(Behave.NewAssets.PrioritySelector), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Parallel), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Writer), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Tester), 22);
            knownTypes.Add(typeof(Behave.NewAssets.Reference), 22);
            // These GraphNode-derived types share 32, the key GraphNode itself gets further down.
            knownTypes.Add(typeof(Behave.NewAssets.CombineNode), 32);
            knownTypes.Add(typeof(Behave.NewAssets.RecordNode), 32);
            knownTypes.Add(typeof(Behave.NewAssets.ConstantNode), 32);
            knownTypes.Add(typeof(Behave.NewAssets.OperatorNode), 32);
            knownTypes.Add(typeof(Behave.NewAssets.GateNode), 32);
            // Field, UtilityCurve and UtilityGraph share 36, the key given to Record below.
            knownTypes.Add(typeof(Behave.NewAssets.Field), 36);
            knownTypes.Add(typeof(Behave.NewAssets.UtilityCurve), 36);
            knownTypes.Add(typeof(Behave.NewAssets.UtilityGraph), 36);
            // Node gets 22, the same key already given above to Component and the other tree-node
            // types.
            knownTypes.Add(typeof(Behave.NewAssets.Node), 22);
            // From here on, each entry gets its own key in ascending order, 23 through 65.
            knownTypes.Add(typeof(Behave.NewAssets.AddAgent), 23);
            knownTypes.Add(typeof(Behave.NewAssets.AddAgentTrees), 24);
            knownTypes.Add(typeof(Behave.NewAssets.AddBreakPoint), 25);
            knownTypes.Add(typeof(Behave.NewAssets.AddCollection), 26);
            knownTypes.Add(typeof(Behave.NewAssets.AddOverride), 27);
            knownTypes.Add(typeof(Behave.NewAssets.AddTree), 28);
            knownTypes.Add(typeof(Behave.NewAssets.AgentBlueprint), 29);
            knownTypes.Add(typeof(Behave.NewAssets.BroadcastAvailable), 30);
            knownTypes.Add(typeof(Behave.NewAssets.Collection), 31);
            knownTypes.Add(typeof(Behave.NewAssets.GraphNode), 32);
            knownTypes.Add(typeof(Behave.NewAssets.Connection), 33);
            knownTypes.Add(typeof(Behave.NewAssets.CurveKey), 34);
            knownTypes.Add(typeof(Behave.NewAssets.DebuggerSettings), 35);
            knownTypes.Add(typeof(Behave.NewAssets.Record), 36);
            knownTypes.Add(typeof(Behave.NewAssets.InitialStateEnd), 37);
            knownTypes.Add(typeof(Behave.NewAssets.Library), 38);
            knownTypes.Add(typeof(Behave.NewAssets.MessageContainer), 39);
            knownTypes.Add(typeof(Behave.NewAssets.Parameter), 40);
            knownTypes.Add(typeof(Behave.NewAssets.ParameterValue), 41);
            knownTypes.Add(typeof(Behave.NewAssets.Ping), 42);
            knownTypes.Add(typeof(Behave.NewAssets.Point), 43);
            knownTypes.Add(typeof(Behave.NewAssets.RemoveAgent), 44);
            knownTypes.Add(typeof(Behave.NewAssets.RemoveBreakPoint), 45);
            knownTypes.Add(typeof(Behave.NewAssets.RemoveCollection), 46);
            knownTypes.Add(typeof(Behave.NewAssets.RemoveOverride), 47);
            knownTypes.Add(typeof(Behave.NewAssets.RemoveTree), 48);
            knownTypes.Add(typeof(Behave.NewAssets.ResetTree), 49);
            knownTypes.Add(typeof(Behave.NewAssets.SetTreePlugged), 50);
            knownTypes.Add(typeof(Behave.NewAssets.TickTree), 51);
            knownTypes.Add(typeof(Behave.NewAssets.Tree), 52);
            knownTypes.Add(typeof(Behave.NewAssets.UpdateBreakPoint), 53);
            knownTypes.Add(typeof(Behave.NewAssets.UpdateCollection), 54);
            knownTypes.Add(typeof(Behave.NewAssets.UpdateOverride), 55);
            knownTypes.Add(typeof(Behave.NewAssets.UpdateTree), 56);
            knownTypes.Add(typeof(Behave.NewAssets.VersionContainer), 57);
            knownTypes.Add(typeof(Behave.NewAssets.PrioritySelectorType), 58);
            knownTypes.Add(typeof(Behave.NewAssets.ComponentCompletionType), 59);
            knownTypes.Add(typeof(Behave.NewAssets.ChildCompletionType), 60);
            knownTypes.Add(typeof(Behave.NewAssets.TesterType), 61);
            knownTypes.Add(typeof(Behave.NewAssets.OperatorType), 62);
            knownTypes.Add(typeof(Behave.NewAssets.GateType), 63);
            knownTypes.Add(typeof(Behave.NewAssets.MessageType), 64);
            knownTypes.Add(typeof(Behave.NewAssets.ParameterType), 65);
        }

        #region Action

        /// <summary>
        /// Writes only Action's own fields. Component's writer calls this inside the field-103
        /// sub-message and then writes the base-class fields after it.
        /// </summary>
        private static void Write(Behave.NewAssets.Action instance, ProtoBuf.ProtoWriter writer)
        {
            // Action is handled as a leaf type: an instance of any class derived from it throws
            // here rather than being written without its extra fields.
            if (instance.GetType() != typeof(Behave.NewAssets.Action))
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Action), instance.GetType());
            // m_Name
            if (instance.m_Name != null)
            {
                // A null string is skipped entirely. On read the field is then absent, and
                // whatever value the target object already holds stays in place.
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(instance.m_Name, writer);
            }
            // m_StringParameter
            if (instance.m_StringParameter != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(instance.m_StringParameter, writer);
            }
            // m_FloatParameter
            if (instance.m_FloatParameter != default(float))
            {
                // Only a non-zero float is written, as 4 fixed bytes. 0 and -0 compare equal to
                // the default and are omitted, while NaN compares unequal and is written.
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Fixed32, writer);
                ProtoBuf.ProtoWriter.WriteSingle(instance.m_FloatParameter, writer);
            }
        }

        /// <summary>
        /// The instance is null when a fresh Action is wanted, or an existing object to merge into.
        /// The result is returned because a new object may have been created here.
        /// </summary>
        private static Behave.NewAssets.Action Read(Behave.NewAssets.Action instance, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop. Fields may arrive in any order and may repeat, in which case the later
            // value wins.
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    // The object is created lazily on the first field, whichever it is. NoteObject
                    // registers it with the reader so that reference-tracked reads can point back
                    // to it.
                    if (instance == null) { instance = new Behave.NewAssets.Action(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
                    // m_Name
                    { var temp = reader.ReadString(); if (temp != null) instance.m_Name = temp; }
                    break;

                case 2:
                    if (instance == null) { instance = new Behave.NewAssets.Action(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
                    // m_StringParameter
                    { var temp = reader.ReadString(); if (temp != null) instance.m_StringParameter = temp; }
                    break;

                // Any float is accepted as read, including 0, even though the writer never emits
                // 0.
                case 3:
                    if (instance == null) { instance = new Behave.NewAssets.Action(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
                    // m_FloatParameter
                    instance.m_FloatParameter = reader.ReadSingle();
                    break;

                default:
                    // An unknown field still forces the object to exist, and is then skipped. Data
                    // written with extra fields therefore still loads.
                    if (instance == null) { instance = new Behave.NewAssets.Action(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
                    reader.SkipField();
                    break;
            }
            // An empty message, which the writer produces for an Action whose fields are all
            // default, still yields a fresh Action rather than null.
            if (instance == null)
            {
                instance = new Behave.NewAssets.Action();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        #endregion

        #region Component

        /// <summary>
        /// Writes a Component in two parts. First comes the concrete subtype as a nested
        /// sub-message under field 101–105, then the Component fields. The subtype must come first
        /// so that the reader creates the concrete object before the base fields arrive.
        /// </summary>
        private static void Write(Behave.NewAssets.Component instance, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.SubItemToken token;
            // The first `is` test that matches wins. Reordering these branches changes which field
            // number a type is written under, and existing data would then read back as a
            // different subtype.
            if (instance is Behave.NewAssets.OutputComponent)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
                // StartSubItem and EndSubItem must be paired: the token marks where the
                // length-prefixed nested message begins, so the writer can close it.
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.OutputComponent)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Reference)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(102, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Reference)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Action)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(103, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Action)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Writer)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(104, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Writer)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Tester)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(105, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Tester)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance.GetType() != typeof(Behave.NewAssets.Component))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Component), instance.GetType());
            }
            // m_Tree
            if (instance.m_Tree != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                // With AsReference, protobuf-net writes an object in full once and writes later
                // occurrences as a reference. A Tree shared by many components therefore reads
                // back as one object. Key 52 is Tree's entry in knownTypes.
                ProtoBuf.BclHelpers.WriteNetObject(instance.m_Tree, writer, 52, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            // m_Input
            if (instance.m_Input != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.BclHelpers.WriteNetObject(instance.m_Input, writer, 33, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
            }
            // m_Invert
            if (instance.m_Invert)
            {
                // Booleans are written only when true. On read, an absent field leaves the
                // target's current value untouched rather than resetting it to false.
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteBoolean(instance.m_Invert, writer);
            }
            // m_Instant
            if (instance.m_Instant)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteBoolean(instance.m_Instant, writer);
            }
            // m_Context
            if (instance.m_Context != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(instance.m_Context, writer);
            }
            // m_Comment
            if (instance.m_Comment != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(instance.m_Comment, writer);
            }
            // m_Parameters
            if (instance.m_Parameters != null)
            {
                // Each parameter becomes its own field-7 entry. A null or empty list writes
                // nothing, so a freshly read component keeps its initial m_Parameters value.
                foreach (var entry in instance.m_Parameters)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, writer);
                    ProtoBuf.BclHelpers.WriteNetObject(entry, writer, 40, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                }
            }
        }

        /// <summary>
        /// This reader never constructs a plain Component. The instance comes either from the
        /// caller or from one of the subtype cases 101–105.
        /// </summary>
        private static Behave.NewAssets.Component Read(Behave.NewAssets.Component instance, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    // A base field with no instance yet is an error. In the writer's output the
                    // subtype field always comes first, so the instance exists by the time these
                    // cases run.
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Tree
                    { var temp = (Behave.NewAssets.Tree)ProtoBuf.BclHelpers.ReadNetObject(instance.m_Tree, reader, 52, typeof(Behave.NewAssets.Tree), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor); if (temp != null) instance.m_Tree = temp; }
                    break;

                case 2:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Input
                    { var temp = (Behave.NewAssets.Connection)ProtoBuf.BclHelpers.ReadNetObject(instance.m_Input, reader, 33, typeof(Behave.NewAssets.Connection), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor); if (temp != null) instance.m_Input = temp; }
                    break;

                case 3:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Invert
                    instance.m_Invert = reader.ReadBoolean();
                    break;

                case 4:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Instant
                    instance.m_Instant = reader.ReadBoolean();
                    break;

                case 5:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Context
                    { var temp = reader.ReadString(); if (temp != null) instance.m_Context = temp; }
                    break;

                case 6:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Comment
                    { var temp = reader.ReadString(); if (temp != null) instance.m_Comment = temp; }
                    break;

                case 7:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    // m_Parameters
                    {
                        // The list that is already there is reused and appended to. Reading into a
                        // populated component therefore adds parameters after the existing ones
                        // instead of replacing them.
                        List<Behave.NewAssets.Parameter> value = instance.m_Parameters ?? new List<Behave.NewAssets.Parameter>();
                        // The loop has already consumed this field's header. Its number is kept so
                        // that the run of identical headers that follows can be recognised.
                        int num = reader.FieldNumber;
                        // The do-while reads the first element, then TryReadFieldHeader consumes
                        // the next header only if it is also 7. For example, fields 7,7,7,1 give
                        // three parameters here, and the outer loop then sees field 1. A later,
                        // non-adjacent 7 comes back through this case and appends to the same
                        // list.
                        do value.Add((Behave.NewAssets.Parameter)ProtoBuf.BclHelpers.ReadNetObject(null, reader, 40, typeof(Behave.NewAssets.Parameter), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor)); while (reader.TryReadFieldHeader(num));
                        // The field is assigned only when a new list was created above. An
                        // existing list was already filled in place.
                        if ((object)value != instance.m_Parameters) instance.m_Parameters = value;
                    }
                    break;

                case 101:
                    {
                        // An OutputComponent is never created here. If the existing instance is
                        // some other type, reading OutputComponent data into it throws.
                        if ((instance != null) && !(instance is Behave.NewAssets.OutputComponent))
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.OutputComponent));
                            instance = (Behave.NewAssets.Component)ProtoBuf.ProtoReader.Merge(reader, instance, null);
                        }
                        // The instance may still be null at this point. It is passed on as is, and
                        // the value returned from the nested read becomes the instance.
                        var outputComponent = (Behave.NewAssets.OutputComponent)instance;
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var result = Read(outputComponent, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        // Keeping the returned object means the Component fields that follow are
                        // stored on the concrete subtype that was just read.
                        instance = result;
                    }
                    break;

                case 102:
                    {
                        // If an existing instance has the wrong subtype, a new object of the type
                        // this field names is created. It is registered with the reader, and Merge
                        // carries the existing object's data into it before it replaces the
                        // instance.
                        if ((instance != null) && !(instance is Behave.NewAssets.Reference))
                        {
                            var created = new Behave.NewAssets.Reference();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            instance = (Behave.NewAssets.Component)ProtoBuf.ProtoReader.Merge(reader, instance, created);
                        }
                        var reference = (Behave.NewAssets.Reference)instance;
                        // Limits the nested read to this sub-message, so Read(Reference) stops at
                        // its end and does not consume the Component fields that follow.
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var result = Read(reference, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        instance = result;
                    }
                    break;

                case 103:
                    {
                        if ((instance != null) && !(instance is Behave.NewAssets.Action))
                        {
                            var created = new Behave.NewAssets.Action();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            instance = (Behave.NewAssets.Component)ProtoBuf.ProtoReader.Merge(reader, instance, created);
                        }
                        var action = (Behave.NewAssets.Action)instance;
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // When the instance was null on entry, Read(Action) creates and registers
                        // the Action itself.
                        var result = Read(action, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        instance = result;
                    }
                    break;

                case 104:
                    {
                        if ((instance != null) && !(instance is Behave.NewAssets.Writer))
                        {
                            var created = new Behave.NewAssets.Writer();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            instance = (Behave.NewAssets.Component)ProtoBuf.ProtoReader.Merge(reader, instance, created);
                        }
                        // `@writer` is the verbatim-identifier form. It lets the local share its
                        // name with the `writer` variable used in the Write methods.
                        var @writer = (Behave.NewAssets.Writer)instance;
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var result = Read(@writer, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        instance = result;
                    }
                    break;

                case 105:
                    {
                        if ((instance != null) && !(instance is Behave.NewAssets.Tester))
                        {
                            var created = new Behave.NewAssets.Tester();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            instance = (Behave.NewAssets.Component)ProtoBuf.ProtoReader.Merge(reader, instance, created);
                        }
                        // The same pattern as cases 102–104: cast, read the nested message, and
                        // keep the resulting object.
                        var tester = (Behave.NewAssets.Tester)instance;
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var result = Read(tester, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        instance = result;
                    }
                    break;

                default:
                    // An unknown field still requires an instance, so skipping it cannot happen
                    // before some subtype has created one.
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                    reader.SkipField();
                    break;
            }
            // A message that carries no subtype field and comes with no caller instance cannot
            // produce an object, so this throws.
            if (instance == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                return null;
            }
            return instance;
        }

        #endregion

        #region Node

        /// <summary>
        /// Outermost writer for tree nodes. A Component is nested under field 101, and the Node's
        /// position follows as field 1.
        /// </summary>
        private static void Write(Behave.NewAssets.Node instance, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.SubItemToken token;
            if (instance is Behave.NewAssets.Component)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Component)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance.GetType() != typeof(Behave.NewAssets.Node))
            {
                // A plain Node passes, and any Component passes through the branch above. Any
                // other subclass throws here.
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Node), instance.GetType());
            }
            // m_Position
            if (instance.m_Position != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                // The position is written by value as its own nested message through its Write
                // overload, not by reference like Tree or Connection.
                token = ProtoBuf.ProtoWriter.StartSubItem(instance.m_Position, writer);
                Write(instance.m_Position, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }

        /// <summary>
        /// Mirror of the Node writer. The Component sub-message under 101 creates or reshapes the
        /// object, and field 1 sets its position.
        /// </summary>
        private static Behave.NewAssets.Node Read(Behave.NewAssets.Node instance, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Node));
                    // m_Position
                    {
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // The current position is passed in so the nested data can be read into
                        // it. The field is replaced only when a non-null value comes back.
                        var temp = Read(instance.m_Position, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        if (temp != null) instance.m_Position = temp;
                    }
                    break;

                case 101:
                    {
                        // As in Component's case 101: an existing instance that is not a Component
                        // throws, because no Component is created at this level.
                        if ((instance != null) && !(instance is Behave.NewAssets.Component))
                        {
                            ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Component));
                            instance = (Behave.NewAssets.Node)ProtoBuf.ProtoReader.Merge(reader, instance, null);
                        }
                        var component = (Behave.NewAssets.Component)instance;
                        var subToken = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var result = Read(component, reader);
                        ProtoBuf.ProtoReader.EndSubItem(subToken, reader);
                        instance = result;
                    }
                    break;

                default:
                    // Unknown fields are skipped once an instance exists, so extra fields from
                    // other data still load.
                    if (instance == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Node));
                    reader.SkipField();
                    break;
            }
            if (instance == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Behave.NewAssets.Node));
            }
            // Runs only for PrioritySelector, and only after every field of the Node, including
            // its position, has been read, since this is the outermost level. Read(Component) has
            // no such call, so this hook fires only when the object is read through the Node
            // reader.
            if (instance is Behave.NewAssets.Component && instance is Behave.NewAssets.OutputComponent && instance is Behave.NewAssets.PrioritySelector)
            {
                ((Behave.NewAssets.PrioritySelector)instance).OnDeserialized();
            }
            // The result can be a different object from the one passed in when a subtype case
            // replaced it, so callers must use this return value.
            return instance;
        }

        #endregion

        #region OutputComponent

        /// <summary>
        /// Writes an OutputComponent's concrete subtype under field 101–106, then its output
        /// connections. It runs inside the field-101 sub-message written by Component's writer.
        /// </summary>
        private static void Write(Behave.NewAssets.OutputComponent instance, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.SubItemToken token;
            // The first matching branch wins, so a type that passes several of these tests is
            // written under the earliest one. Reordering these branches changes the field numbers
            // already in stored data.
            if (instance is Behave.NewAssets.Decorator)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Decorator)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.DecoratorComponent)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(102, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.DecoratorComponent)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Sequence)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(103, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Sequence)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Selector)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(104, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Selector)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.PrioritySelector)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(105, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.PrioritySelector)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance is Behave.NewAssets.Parallel)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(106, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write((Behave.NewAssets.Parallel)instance, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else if (instance.GetType() != typeof(Behave.NewAssets.OutputComponent))
            {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.OutputComponent), instance.GetType());
            }
            // m_Output
            if (instance.m_Output != null)
            {
                // Each connection becomes its own field-1 entry, keyed 33 and written by
                // reference. If the same Connection object is also some component's m_Input, which
                // uses the same key, it reads back as a single object. A null or empty list writes
                // nothing.
                foreach (var entry in instance.m_Output)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    ProtoBuf.BclHelpers.WriteNetObject(entry, writer, 33, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
                }
            }
        }

        #endregion
    }
}
