/*
 * Routes protobuf-net's key-based calls to typed Write and Read overloads for Behave asset, node
 * and debugger message types. The TypeModel base passes an integer key to Serialize and
 * Deserialize, and both switches map keys 0 to 65 to the same types. Each case casts the incoming
 * object to the mapped type, and that static type picks the overload. Keys 58 to 65 behave
 * differently on reading: a null incoming value is replaced by default of the type instead of
 * being cast. A key outside 0 to 65 is ignored on write and yields null on read, and the static
 * Read helpers repeat the null rule for the types of keys 58 to 65.
 */
using System;
using ProtoBuf.Meta;
using ProtoBuf;

namespace Behave.Debugger
{
    sealed partial class Serializer : TypeModel
    {
        /// <summary>
        /// Writes value to dest through the overload chosen by key. The key decides the cast, so
        /// value must be an instance of the mapped type. A mismatched class throws
        /// InvalidCastException before anything is written, while a null value of a reference type
        /// passes the cast and reaches Write as null. Nothing is returned, and any output comes
        /// only from the Write call.
        /// </summary>
        protected override void Serialize(int key, object value, ProtoWriter dest)
        {
            // Keys 0 to 65 each appear once here and map to the same type as in Deserialize, so a
            // new type needs the same key added to both switches.
            switch (key)
            {
                // Example: key 0 with an Action instance casts and calls the Action overload,
                // while key 0 with a Tree instance throws InvalidCastException before dest is
                // touched.
                case 0:
                    Write((global::Behave.NewAssets.Action)value, dest);
                    break;
                // Component is abstract, so a non-null value here is a subtype instance such as an
                // Action. The cast to the base type succeeds, and overload resolution picks the
                // Component overload, not the subtype's.
                case 1:
                    Write((global::Behave.NewAssets.Component)value, dest);
                    break;
                case 2:
                    Write((global::Behave.NewAssets.OutputComponent)value, dest);
                    break;
                case 3:
                    Write((global::Behave.NewAssets.Selector)value, dest);
                    break;
                case 4:
                    Write((global::Behave.NewAssets.Decorator)value, dest);
                    break;
                case 5:
                    Write((global::Behave.NewAssets.DecoratorComponent)value, dest);
                    break;
                case 6:
                    Write((global::Behave.NewAssets.Repeater)value, dest);
                    break;
                case 7:
                    Write((global::Behave.NewAssets.Interrupter)value, dest);
                    break;
                case 8:
                    Write((global::Behave.NewAssets.Sequence)value, dest);
                    break;
                case 9:
                    Write((global::Behave.NewAssets.PrioritySelector)value, dest);
                    break;
                case 10:
                    Write((global::Behave.NewAssets.Parallel)value, dest);
                    break;
                case 11:
                    Write((global::Behave.NewAssets.Writer)value, dest);
                    break;
                case 12:
                    Write((global::Behave.NewAssets.Tester)value, dest);
                    break;
                case 13:
                    Write((global::Behave.NewAssets.Reference)value, dest);
                    break;
                case 14:
                    Write((global::Behave.NewAssets.CombineNode)value, dest);
                    break;
                case 15:
                    Write((global::Behave.NewAssets.RecordNode)value, dest);
                    break;
                case 16:
                    Write((global::Behave.NewAssets.ConstantNode)value, dest);
                    break;
                case 17:
                    Write((global::Behave.NewAssets.OperatorNode)value, dest);
                    break;
                case 18:
                    Write((global::Behave.NewAssets.GateNode)value, dest);
                    break;
                case 19:
                    Write((global::Behave.NewAssets.Field)value, dest);
                    break;
                case 20:
                    Write((global::Behave.NewAssets.UtilityCurve)value, dest);
                    break;
                case 21:
                    Write((global::Behave.NewAssets.UtilityGraph)value, dest);
                    break;
                case 22:
                    Write((global::Behave.NewAssets.Node)value, dest);
                    break;
                // Keys 23 to 28 cover the Add message types, which derive from ProtocolMessage and
                // carry their fields as required protobuf members.
                case 23:
                    Write((global::Behave.NewAssets.AddAgent)value, dest);
                    break;
                case 24:
                    Write((global::Behave.NewAssets.AddAgentTrees)value, dest);
                    break;
                case 25:
                    Write((global::Behave.NewAssets.AddBreakPoint)value, dest);
                    break;
                case 26:
                    Write((global::Behave.NewAssets.AddCollection)value, dest);
                    break;
                case 27:
                    Write((global::Behave.NewAssets.AddOverride)value, dest);
                    break;
                case 28:
                    Write((global::Behave.NewAssets.AddTree)value, dest);
                    break;
                case 29:
                    Write((global::Behave.NewAssets.AgentBlueprint)value, dest);
                    break;
                case 30:
                    Write((global::Behave.NewAssets.BroadcastAvailable)value, dest);
                    break;
                case 31:
                    Write((global::Behave.NewAssets.Collection)value, dest);
                    break;
                case 32:
                    Write((global::Behave.NewAssets.GraphNode)value, dest);
                    break;
                case 33:
                    Write((global::Behave.NewAssets.Connection)value, dest);
                    break;
                case 34:
                    Write((global::Behave.NewAssets.CurveKey)value, dest);
                    break;
                case 35:
                    Write((global::Behave.NewAssets.DebuggerSettings)value, dest);
                    break;
                case 36:
                    Write((global::Behave.NewAssets.Record)value, dest);
                    break;
                case 37:
                    Write((global::Behave.NewAssets.InitialStateEnd)value, dest);
                    break;
                case 38:
                    Write((global::Behave.NewAssets.Library)value, dest);
                    break;
                case 39:
                    Write((global::Behave.NewAssets.MessageContainer)value, dest);
                    break;
                case 40:
                    Write((global::Behave.NewAssets.Parameter)value, dest);
                    break;
                case 41:
                    Write((global::Behave.NewAssets.ParameterValue)value, dest);
                    break;
                case 42:
                    Write((global::Behave.NewAssets.Ping)value, dest);
                    break;
                case 43:
                    Write((global::Behave.NewAssets.Point)value, dest);
                    break;
                case 44:
                    Write((global::Behave.NewAssets.RemoveAgent)value, dest);
                    break;
                case 45:
                    Write((global::Behave.NewAssets.RemoveBreakPoint)value, dest);
                    break;
                case 46:
                    Write((global::Behave.NewAssets.RemoveCollection)value, dest);
                    break;
                case 47:
                    Write((global::Behave.NewAssets.RemoveOverride)value, dest);
                    break;
                case 48:
                    Write((global::Behave.NewAssets.RemoveTree)value, dest);
                    break;
                case 49:
                    Write((global::Behave.NewAssets.ResetTree)value, dest);
                    break;
                case 50:
                    Write((global::Behave.NewAssets.SetTreePlugged)value, dest);
                    break;
                case 51:
                    Write((global::Behave.NewAssets.TickTree)value, dest);
                    break;
                case 52:
                    Write((global::Behave.NewAssets.Tree)value, dest);
                    break;
                case 53:
                    Write((global::Behave.NewAssets.UpdateBreakPoint)value, dest);
                    break;
                case 54:
                    Write((global::Behave.NewAssets.UpdateCollection)value, dest);
                    break;
                case 55:
                    Write((global::Behave.NewAssets.UpdateOverride)value, dest);
                    break;
                case 56:
                    Write((global::Behave.NewAssets.UpdateTree)value, dest);
                    break;
                case 57:
                    Write((global::Behave.NewAssets.VersionContainer)value, dest);
                    break;
                // For keys 58 to 65, value must be non-null on this side because nothing checks
                // for null here. If the type is a value type, unboxing null throws
                // NullReferenceException.
                case 58:
                    Write((global::Behave.NewAssets.PrioritySelectorType)value, dest);
                    break;
                case 59:
                    Write((global::Behave.NewAssets.ComponentCompletionType)value, dest);
                    break;
                case 60:
                    Write((global::Behave.NewAssets.ChildCompletionType)value, dest);
                    break;
                case 61:
                    Write((global::Behave.NewAssets.TesterType)value, dest);
                    break;
                case 62:
                    Write((global::Behave.NewAssets.OperatorType)value, dest);
                    break;
                case 63:
                    Write((global::Behave.NewAssets.GateType)value, dest);
                    break;
                case 64:
                    Write((global::Behave.NewAssets.MessageType)value, dest);
                    break;
                case 65:
                    Write((global::Behave.NewAssets.ParameterType)value, dest);
                    break;
                // An unmapped key, such as 66 or -1, falls through without an exception and writes
                // nothing to dest.
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads one object of the type mapped to key from source and returns whatever the matching
        /// Read overload returns. value is the existing instance handed in by the caller and may be
        /// null. For keys 0 to 57 it is cast and passed on as is, null included.
        /// </summary>
        protected override object Deserialize(int key, object value, ProtoReader source)
        {
            // Same key-to-type mapping as Serialize, so a value written under a key must be read
            // back under that same key.
            switch (key)
            {
                // A non-null value of the wrong class throws InvalidCastException on this cast,
                // before the Read overload is called.
                case 0:
                    return Read((global::Behave.NewAssets.Action)value, source);
                case 1:
                    return Read((global::Behave.NewAssets.Component)value, source);
                case 2:
                    return Read((global::Behave.NewAssets.OutputComponent)value, source);
                case 3:
                    return Read((global::Behave.NewAssets.Selector)value, source);
                case 4:
                    return Read((global::Behave.NewAssets.Decorator)value, source);
                case 5:
                    return Read((global::Behave.NewAssets.DecoratorComponent)value, source);
                case 6:
                    return Read((global::Behave.NewAssets.Repeater)value, source);
                case 7:
                    return Read((global::Behave.NewAssets.Interrupter)value, source);
                case 8:
                    return Read((global::Behave.NewAssets.Sequence)value, source);
                case 9:
                    return Read((global::Behave.NewAssets.PrioritySelector)value, source);
                case 10:
                    return Read((global::Behave.NewAssets.Parallel)value, source);
                case 11:
                    return Read((global::Behave.NewAssets.Writer)value, source);
                case 12:
                    return Read((global::Behave.NewAssets.Tester)value, source);
                case 13:
                    return Read((global::Behave.NewAssets.Reference)value, source);
                case 14:
                    return Read((global::Behave.NewAssets.CombineNode)value, source);
                case 15:
                    return Read((global::Behave.NewAssets.RecordNode)value, source);
                case 16:
                    return Read((global::Behave.NewAssets.ConstantNode)value, source);
                case 17:
                    return Read((global::Behave.NewAssets.OperatorNode)value, source);
                case 18:
                    return Read((global::Behave.NewAssets.GateNode)value, source);
                case 19:
                    return Read((global::Behave.NewAssets.Field)value, source);
                case 20:
                    return Read((global::Behave.NewAssets.UtilityCurve)value, source);
                case 21:
                    return Read((global::Behave.NewAssets.UtilityGraph)value, source);
                case 22:
                    return Read((global::Behave.NewAssets.Node)value, source);
                case 23:
                    return Read((global::Behave.NewAssets.AddAgent)value, source);
                case 24:
                    return Read((global::Behave.NewAssets.AddAgentTrees)value, source);
                case 25:
                    return Read((global::Behave.NewAssets.AddBreakPoint)value, source);
                case 26:
                    return Read((global::Behave.NewAssets.AddCollection)value, source);
                case 27:
                    return Read((global::Behave.NewAssets.AddOverride)value, source);
                case 28:
                    return Read((global::Behave.NewAssets.AddTree)value, source);
                case 29:
                    return Read((global::Behave.NewAssets.AgentBlueprint)value, source);
                case 30:
                    return Read((global::Behave.NewAssets.BroadcastAvailable)value, source);
                case 31:
                    return Read((global::Behave.NewAssets.Collection)value, source);
                case 32:
                    return Read((global::Behave.NewAssets.GraphNode)value, source);
                case 33:
                    return Read((global::Behave.NewAssets.Connection)value, source);
                case 34:
                    return Read((global::Behave.NewAssets.CurveKey)value, source);
                case 35:
                    return Read((global::Behave.NewAssets.DebuggerSettings)value, source);
                case 36:
                    return Read((global::Behave.NewAssets.Record)value, source);
                case 37:
                    return Read((global::Behave.NewAssets.InitialStateEnd)value, source);
                case 38:
                    return Read((global::Behave.NewAssets.Library)value, source);
                case 39:
                    return Read((global::Behave.NewAssets.MessageContainer)value, source);
                case 40:
                    return Read((global::Behave.NewAssets.Parameter)value, source);
                case 41:
                    return Read((global::Behave.NewAssets.ParameterValue)value, source);
                case 42:
                    return Read((global::Behave.NewAssets.Ping)value, source);
                case 43:
                    return Read((global::Behave.NewAssets.Point)value, source);
                case 44:
                    return Read((global::Behave.NewAssets.RemoveAgent)value, source);
                case 45:
                    return Read((global::Behave.NewAssets.RemoveBreakPoint)value, source);
                case 46:
                    return Read((global::Behave.NewAssets.RemoveCollection)value, source);
                case 47:
                    return Read((global::Behave.NewAssets.RemoveOverride)value, source);
                case 48:
                    return Read((global::Behave.NewAssets.RemoveTree)value, source);
                case 49:
                    return Read((global::Behave.NewAssets.ResetTree)value, source);
                case 50:
                    return Read((global::Behave.NewAssets.SetTreePlugged)value, source);
                case 51:
                    return Read((global::Behave.NewAssets.TickTree)value, source);
                case 52:
                    return Read((global::Behave.NewAssets.Tree)value, source);
                case 53:
                    return Read((global::Behave.NewAssets.UpdateBreakPoint)value, source);
                case 54:
                    return Read((global::Behave.NewAssets.UpdateCollection)value, source);
                case 55:
                    return Read((global::Behave.NewAssets.UpdateOverride)value, source);
                case 56:
                    return Read((global::Behave.NewAssets.UpdateTree)value, source);
                case 57:
                    return Read((global::Behave.NewAssets.VersionContainer)value, source);
                // A null value is swapped for default of the type instead of being cast, because
                // unboxing null to a value type would throw NullReferenceException. A non-null
                // value is cast and passed as the starting value.
                case 58:
                    // Example: a null value on key 58 reads starting from
                    // default(PrioritySelectorType), while a boxed PrioritySelectorType reads
                    // starting from that value.
                    return value == null ? Read(default(global::Behave.NewAssets.PrioritySelectorType), source) : Read((global::Behave.NewAssets.PrioritySelectorType)value, source);
                case 59:
                    return value == null ? Read(default(global::Behave.NewAssets.ComponentCompletionType), source) : Read((global::Behave.NewAssets.ComponentCompletionType)value, source);
                case 60:
                    return value == null ? Read(default(global::Behave.NewAssets.ChildCompletionType), source) : Read((global::Behave.NewAssets.ChildCompletionType)value, source);
                case 61:
                    return value == null ? Read(default(global::Behave.NewAssets.TesterType), source) : Read((global::Behave.NewAssets.TesterType)value, source);
                case 62:
                    return value == null ? Read(default(global::Behave.NewAssets.OperatorType), source) : Read((global::Behave.NewAssets.OperatorType)value, source);
                case 63:
                    return value == null ? Read(default(global::Behave.NewAssets.GateType), source) : Read((global::Behave.NewAssets.GateType)value, source);
                case 64:
                    return value == null ? Read(default(global::Behave.NewAssets.MessageType), source) : Read((global::Behave.NewAssets.MessageType)value, source);
                case 65:
                    return value == null ? Read(default(global::Behave.NewAssets.ParameterType), source) : Read((global::Behave.NewAssets.ParameterType)value, source);
                // An unknown key returns null without reading anything from source, so this method
                // leaves the reader where it was.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Static counterpart of key 58 in Deserialize. It reads a PrioritySelectorType from
        /// source, starting from value when value is non-null and from default otherwise. Being
        /// static, it needs no Serializer instance.
        /// </summary>
        internal static object ReadPrioritySelectorType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.PrioritySelectorType)value, source);
            }
            // Reached only when value is null. Default of the type becomes the starting value; for
            // an enum that is the zero value.
            return Read(default(global::Behave.NewAssets.PrioritySelectorType), source);
        }

        /// <summary>
        /// Applies the same null rule as key 59 in Deserialize, so a null existing value never
        /// reaches the cast and default(ComponentCompletionType) is used instead.
        /// </summary>
        internal static object ReadComponentCompletionType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.ComponentCompletionType)value, source);
            }
            return Read(default(global::Behave.NewAssets.ComponentCompletionType), source);
        }

        /// <summary>
        /// Standalone read path for key 60's type. It returns object, matching the return type of
        /// Deserialize, whichever branch runs.
        /// </summary>
        internal static object ReadChildCompletionType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.ChildCompletionType)value, source);
            }
            return Read(default(global::Behave.NewAssets.ChildCompletionType), source);
        }

        /// <summary>
        /// Reads a TesterType from source, starting from the cast value when one is given and from
        /// default(TesterType) when value is null, as key 61 does above.
        /// </summary>
        internal static object ReadTesterType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.TesterType)value, source);
            }
            return Read(default(global::Behave.NewAssets.TesterType), source);
        }

        /// <summary>
        /// Checks for null before the cast because, if OperatorType is a value type, the cast on
        /// the other branch cannot take null.
        /// </summary>
        internal static object ReadOperatorType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.OperatorType)value, source);
            }
            return Read(default(global::Behave.NewAssets.OperatorType), source);
        }

        /// <summary>
        /// Reads the type of key 63. GateNode stores a GateType in its m_Type field, so that
        /// field's type is read through this shape.
        /// </summary>
        internal static object ReadGateType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.GateType)value, source);
            }
            return Read(default(global::Behave.NewAssets.GateType), source);
        }

        /// <summary>
        /// Reads key 64's type. The default branch runs only when value is null; any non-null value
        /// is cast and used as the start.
        /// </summary>
        internal static object ReadMessageType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.MessageType)value, source);
            }
            return Read(default(global::Behave.NewAssets.MessageType), source);
        }

        /// <summary>
        /// The last of eight helpers, one for each of keys 58 to 65, all following the same shape:
        /// check for null, otherwise fall back to default.
        /// </summary>
        internal static object ReadParameterType(object value, ProtoReader source)
        {
            if (value != null)
            {
                return Read((global::Behave.NewAssets.ParameterType)value, source);
            }
            return Read(default(global::Behave.NewAssets.ParameterType), source);
        }
    }
}
