/*
 * Converts debugger update messages and a set of enums to and from the protobuf wire format using
 * protobuf-net's ProtoWriter and ProtoReader. Each message type has a Write that emits numbered
 * fields and a Read that loops over field headers until the reader reports none left, creating the
 * target object only when it is first needed. UpdateTree can hold another UpdateTree as a
 * length-delimited sub-message, so its Write and Read recurse down that chain. Each enum travels
 * as a single varint field 1, with its numbers fixed by the switch tables in its Write and Read,
 * and a value outside the table throws in either direction. GetKeyImpl maps a CLR type to its
 * index in the knownTypes table.
 */
namespace Behave.Debugger
{
    #pragma warning disable CS1591, CS0612, CS3021

    internal sealed partial class Serializer : global::ProtoBuf.Meta.TypeModel
    {
      
      /// <summary>
      /// Writes fields 1 to 4 in order. TreeID, Value and Enabled are written even when they are
      /// zero or false, but Name is left out when it is null. Example: TreeID 5, Name "a", Value 0
      /// and Enabled false give the bytes 08 05, 12 01 61, 18 00, 20 00. Each key byte is the field
      /// number shifted left three bits, plus the wire type: 0 for varint and 2 for
      /// length-delimited.
      /// </summary>
      private static void Write(global::Behave.NewAssets.UpdateOverride instance, global::ProtoBuf.ProtoWriter writer)
      {
        // Only the exact type is accepted. A derived instance throws through
        // ThrowUnexpectedSubtype instead of being written with only the base type's fields.
        if(instance.GetType() != typeof(global::Behave.NewAssets.UpdateOverride))
        {
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.UpdateOverride), instance.GetType());
        }
        int field = instance.TreeID;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteInt32(field, writer);
        string field1 = instance.Name;
        // A null name writes nothing. On read the field is then absent, so Name keeps whatever
        // value the new object starts with.
        if(field1 != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(field1, writer);
        }
        int field2 = instance.Value;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteInt32(field2, writer);
        bool field3 = instance.Enabled;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteBoolean(field3, writer);
        // Writes back any unmapped fields that Read stored on this instance, so they survive a
        // read followed by a write.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
      }
      
      /// <summary>
      /// Fills the given instance, or a new one when it is null, one field at a time until
      /// ReadFieldHeader returns zero or less at the end of the message. Fields may arrive in any
      /// order. A field that appears twice overwrites the earlier value.
      /// </summary>
      private static global::Behave.NewAssets.UpdateOverride Read(global::Behave.NewAssets.UpdateOverride instance, global::ProtoBuf.ProtoReader reader)
      {
        int num;
        while((num = reader.ReadFieldHeader()) > 0)
        switch(num)
        {
          case 1:
            // The object is created only when the first field arrives. NoteObject registers it
            // with the reader straight away, before any member is set. The same guard is repeated
            // in every case, because any field number can be the first one seen.
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateOverride();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.TreeID = reader.ReadInt32();
            break;
          case 2:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateOverride();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            global::Behave.NewAssets.UpdateOverride target = instance;
            // ReadString's result is checked before it is assigned, so a null leaves the current
            // Name in place rather than clearing it.
            var name = reader.ReadString();
            
            if (name != null)
            {
                target.Name = name;
            }
            break;
          case 3:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateOverride();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.Value = reader.ReadInt32();
            break;
          case 4:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateOverride();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.Enabled = reader.ReadBoolean();
            break;
          // An unrecognised field number is stored on the instance as extension data instead of
          // being dropped. AppendExtensionData in Write later emits it again.
          default:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateOverride();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            reader.AppendExtensionData(instance);
            break;
        }
        // A message with no fields still produces a fresh, registered object, so this method never
        // returns null.
        if(instance == null)
        {
          instance = new global::Behave.NewAssets.UpdateOverride();
          global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
        }
        return instance;
      }
      
      /// <summary>
      /// ID, ActiveComponentID and Plugged are always written, even when zero or false.
      /// SubtreeUpdate is written only when it is set, as field 4 wrapped in a length-delimited
      /// sub-item holding a whole nested UpdateTree.
      /// </summary>
      private static void Write(global::Behave.NewAssets.UpdateTree instance, global::ProtoBuf.ProtoWriter writer)
      {
        if(instance.GetType() != typeof(global::Behave.NewAssets.UpdateTree))
        {
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.UpdateTree), instance.GetType());
        }
        int field = instance.ID;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteInt32(field, writer);
        int field1 = instance.ActiveComponentID;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteInt32(field1, writer);
        bool field2 = instance.Plugged;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteBoolean(field2, writer);
        global::Behave.NewAssets.UpdateTree field3 = instance.SubtreeUpdate;
        if(field3 != null)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
          // StartSubItem and EndSubItem bracket the nested message so the writer can produce its
          // length prefix. The recursive Write emits the child's fields between them, and a chain
          // of N nested updates recurses N levels deep.
          var token = global::ProtoBuf.ProtoWriter.StartSubItem(field3, writer);
          Write(field3, writer);
          global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        // Unmapped fields kept by Read are re-emitted after the known ones, as in the
        // UpdateOverride writer.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
      }
      
      /// <summary>
      /// Uses the same header loop and lazy creation as the UpdateOverride reader. Field 4 recurses
      /// into this method for the nested update.
      /// </summary>
      private static global::Behave.NewAssets.UpdateTree Read(global::Behave.NewAssets.UpdateTree instance, global::ProtoBuf.ProtoReader reader)
      {
        int num;
        while((num = reader.ReadFieldHeader()) > 0)
        switch(num)
        {
          case 1:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateTree();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.ID = reader.ReadInt32();
            break;
          case 2:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateTree();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.ActiveComponentID = reader.ReadInt32();
            break;
          case 3:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateTree();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.Plugged = reader.ReadBoolean();
            break;
          case 4:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateTree();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            global::Behave.NewAssets.UpdateTree target = instance;
            // The existing SubtreeUpdate is passed to the recursive Read, so a second field 4
            // merges into the same child instead of replacing it. When there is no child yet, the
            // inner Read creates one.
            var existing = instance.SubtreeUpdate;
            // StartSubItem limits the inner Read to the child's length, so the inner header loop
            // stops at the child's end instead of consuming the parent's remaining fields.
            // EndSubItem must follow to return the reader to the parent's position.
            var token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
            var subtree = Read(existing, reader);
            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
            // The inner Read returns a non-null object whenever it runs. In practice the child is
            // assigned every time field 4 is present.
            if (subtree != null)
            {
                target.SubtreeUpdate = subtree;
            }
            break;
          default:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.UpdateTree();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            // Unknown fields are kept as extension data, matching AppendExtensionData in the
            // UpdateTree writer.
            reader.AppendExtensionData(instance);
            break;
        }
        if(instance == null)
        {
          instance = new global::Behave.NewAssets.UpdateTree();
          global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
        }
        return instance;
      }
      
      /// <summary>
      /// m_Version is the only field, and it is omitted when it equals zero, so version 0 produces
      /// an empty message. Unlike the update types, this writer appends no extension data.
      /// </summary>
      private static void Write(global::Behave.NewAssets.VersionContainer instance, global::ProtoBuf.ProtoWriter writer)
      {
        if(instance.GetType() != typeof(global::Behave.NewAssets.VersionContainer))
        {
          global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Behave.NewAssets.VersionContainer), instance.GetType());
        }
        int field = instance.m_Version;
        // For example, version 3 gives the bytes 08 03, while version 0 gives no bytes at all.
        if(field != default(int))
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
          global::ProtoBuf.ProtoWriter.WriteInt32(field, writer);
        }
      }
      
      /// <summary>
      /// Reads the single version field. With an empty message, the new object's m_Version is left
      /// as the constructor sets it, because field 1 never arrives.
      /// </summary>
      private static global::Behave.NewAssets.VersionContainer Read(global::Behave.NewAssets.VersionContainer instance, global::ProtoBuf.ProtoReader reader)
      {
        int num;
        while((num = reader.ReadFieldHeader()) > 0)
        switch(num)
        {
          case 1:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.VersionContainer();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            instance.m_Version = reader.ReadInt32();
            break;
          default:
            if(instance == null)
            {
              instance = new global::Behave.NewAssets.VersionContainer();
              global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            // Unlike the update readers, unknown fields here are skipped and discarded, so a later
            // Write will not reproduce them.
            reader.SkipField();
            break;
        }
        if(instance == null)
        {
          instance = new global::Behave.NewAssets.VersionContainer();
          global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
        }
        return instance;
      }
      
      /// <summary>
      /// Writes the selector kind as varint field 1, mapping Standard to 0 and Record to 1. Any
      /// other value, such as an integer cast to the enum, reaches ThrowEnumException.
      /// </summary>
      private static void Write(global::Behave.NewAssets.PrioritySelectorType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.PrioritySelectorType.Standard:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.PrioritySelectorType.Record:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// Reads the varint and maps it back through the same table, so 0 becomes Standard and 1
      /// becomes Record. Any other number throws. The return after ThrowEnumException exists only
      /// because the compiler needs a value on every path.
      /// </summary>
      private static global::Behave.NewAssets.PrioritySelectorType Read(global::Behave.NewAssets.PrioritySelectorType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.PrioritySelectorType.Standard;
          case (int)1:
            return global::Behave.NewAssets.PrioritySelectorType.Record;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.PrioritySelectorType), value);
            return default(global::Behave.NewAssets.PrioritySelectorType);
        }
      }
      
      /// <summary>
      /// This table starts at 1: One is written as 1 and All as 2. No member maps to 0.
      /// </summary>
      private static void Write(global::Behave.NewAssets.ComponentCompletionType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.ComponentCompletionType.One:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.ComponentCompletionType.All:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// A stored 0, or any number other than 1 and 2, reaches ThrowEnumException. The returned
      /// default is only there for the compiler.
      /// </summary>
      private static global::Behave.NewAssets.ComponentCompletionType Read(global::Behave.NewAssets.ComponentCompletionType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)1:
            return global::Behave.NewAssets.ComponentCompletionType.One;
          case (int)2:
            return global::Behave.NewAssets.ComponentCompletionType.All;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.ComponentCompletionType), value);
            return default(global::Behave.NewAssets.ComponentCompletionType);
        }
      }
      
      /// <summary>
      /// Maps Success to 0, Failure to 1 and SuccessOrFailure to 2, and throws for anything else.
      /// </summary>
      private static void Write(global::Behave.NewAssets.ChildCompletionType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.ChildCompletionType.Success:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.ChildCompletionType.Failure:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.ChildCompletionType.SuccessOrFailure:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// The reverse table of the writer above, so 2 reads back as SuccessOrFailure and 3 or higher
      /// throws.
      /// </summary>
      private static global::Behave.NewAssets.ChildCompletionType Read(global::Behave.NewAssets.ChildCompletionType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.ChildCompletionType.Success;
          case (int)1:
            return global::Behave.NewAssets.ChildCompletionType.Failure;
          case (int)2:
            return global::Behave.NewAssets.ChildCompletionType.SuccessOrFailure;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.ChildCompletionType), value);
            return default(global::Behave.NewAssets.ChildCompletionType);
        }
      }
      
      /// <summary>
      /// Comparison kinds are written as Larger 0, Smaller 1 and Equal 2.
      /// </summary>
      private static void Write(global::Behave.NewAssets.TesterType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.TesterType.Larger:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.TesterType.Smaller:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.TesterType.Equal:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// Numbers 0 to 2 map back to Larger, Smaller and Equal. Any other number throws instead of
      /// falling back to a default.
      /// </summary>
      private static global::Behave.NewAssets.TesterType Read(global::Behave.NewAssets.TesterType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.TesterType.Larger;
          case (int)1:
            return global::Behave.NewAssets.TesterType.Smaller;
          case (int)2:
            return global::Behave.NewAssets.TesterType.Equal;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.TesterType), value);
            return default(global::Behave.NewAssets.TesterType);
        }
      }
      
      /// <summary>
      /// The four arithmetic operators are written as 0 to 3 in the order addition, subtraction,
      /// multiplication, division.
      /// </summary>
      private static void Write(global::Behave.NewAssets.OperatorType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.OperatorType.Addition:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.OperatorType.Subtraction:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.OperatorType.Multiplication:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          case global::Behave.NewAssets.OperatorType.Division:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)3, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// Reading 3 yields Division, and 4 or any negative number throws through ThrowEnumException.
      /// </summary>
      private static global::Behave.NewAssets.OperatorType Read(global::Behave.NewAssets.OperatorType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.OperatorType.Addition;
          case (int)1:
            return global::Behave.NewAssets.OperatorType.Subtraction;
          case (int)2:
            return global::Behave.NewAssets.OperatorType.Multiplication;
          case (int)3:
            return global::Behave.NewAssets.OperatorType.Division;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.OperatorType), value);
            return default(global::Behave.NewAssets.OperatorType);
        }
      }
      
      /// <summary>
      /// Largest, Smallest and Equal are written as 0, 1 and 2.
      /// </summary>
      private static void Write(global::Behave.NewAssets.GateType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.GateType.Largest:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.GateType.Smallest:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.GateType.Equal:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// The same three numbers map back. The GateType and TesterType tables are kept separately,
      /// so changing one does not affect the other.
      /// </summary>
      private static global::Behave.NewAssets.GateType Read(global::Behave.NewAssets.GateType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.GateType.Largest;
          case (int)1:
            return global::Behave.NewAssets.GateType.Smallest;
          case (int)2:
            return global::Behave.NewAssets.GateType.Equal;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.GateType), value);
            return default(global::Behave.NewAssets.GateType);
        }
      }
      
      /// <summary>
      /// Message kinds are numbered 0 to 20 with no gaps. For example, Ping is written as key byte
      /// 08 followed by varint 14 hex, which is 20. A new message kind needs a matching case here
      /// and in Read with the same number, or it throws when written or read.
      /// </summary>
      private static void Write(global::Behave.NewAssets.MessageType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.MessageType.BroadcastAvailable:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.MessageType.InitialStateEnd:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddAgent:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddTree:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)3, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddAgentTrees:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)4, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddCollection:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)5, writer);
            break;
          case global::Behave.NewAssets.MessageType.UpdateTree:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)6, writer);
            break;
          case global::Behave.NewAssets.MessageType.UpdateCollection:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)7, writer);
            break;
          case global::Behave.NewAssets.MessageType.SetTreePlugged:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)8, writer);
            break;
          case global::Behave.NewAssets.MessageType.TickTree:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)9, writer);
            break;
          case global::Behave.NewAssets.MessageType.ResetTree:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)10, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddOverride:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)11, writer);
            break;
          case global::Behave.NewAssets.MessageType.RemoveOverride:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)12, writer);
            break;
          case global::Behave.NewAssets.MessageType.UpdateOverride:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)13, writer);
            break;
          case global::Behave.NewAssets.MessageType.RemoveTree:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)14, writer);
            break;
          case global::Behave.NewAssets.MessageType.RemoveAgent:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)15, writer);
            break;
          case global::Behave.NewAssets.MessageType.RemoveCollection:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)16, writer);
            break;
          case global::Behave.NewAssets.MessageType.AddBreakPoint:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)17, writer);
            break;
          case global::Behave.NewAssets.MessageType.RemoveBreakPoint:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)18, writer);
            break;
          case global::Behave.NewAssets.MessageType.UpdateBreakPoint:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)19, writer);
            break;
          case global::Behave.NewAssets.MessageType.Ping:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)20, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// Maps 0 to 20 back to their message kinds. A number from the peer outside that range, such
      /// as 21, throws rather than being treated as a default kind.
      /// </summary>
      private static global::Behave.NewAssets.MessageType Read(global::Behave.NewAssets.MessageType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.MessageType.BroadcastAvailable;
          case (int)1:
            return global::Behave.NewAssets.MessageType.InitialStateEnd;
          case (int)2:
            return global::Behave.NewAssets.MessageType.AddAgent;
          case (int)3:
            return global::Behave.NewAssets.MessageType.AddTree;
          case (int)4:
            return global::Behave.NewAssets.MessageType.AddAgentTrees;
          case (int)5:
            return global::Behave.NewAssets.MessageType.AddCollection;
          case (int)6:
            return global::Behave.NewAssets.MessageType.UpdateTree;
          case (int)7:
            return global::Behave.NewAssets.MessageType.UpdateCollection;
          case (int)8:
            return global::Behave.NewAssets.MessageType.SetTreePlugged;
          case (int)9:
            return global::Behave.NewAssets.MessageType.TickTree;
          case (int)10:
            return global::Behave.NewAssets.MessageType.ResetTree;
          case (int)11:
            return global::Behave.NewAssets.MessageType.AddOverride;
          case (int)12:
            return global::Behave.NewAssets.MessageType.RemoveOverride;
          case (int)13:
            return global::Behave.NewAssets.MessageType.UpdateOverride;
          case (int)14:
            return global::Behave.NewAssets.MessageType.RemoveTree;
          case (int)15:
            return global::Behave.NewAssets.MessageType.RemoveAgent;
          case (int)16:
            return global::Behave.NewAssets.MessageType.RemoveCollection;
          case (int)17:
            return global::Behave.NewAssets.MessageType.AddBreakPoint;
          case (int)18:
            return global::Behave.NewAssets.MessageType.RemoveBreakPoint;
          case (int)19:
            return global::Behave.NewAssets.MessageType.UpdateBreakPoint;
          case (int)20:
            return global::Behave.NewAssets.MessageType.Ping;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.MessageType), value);
            return default(global::Behave.NewAssets.MessageType);
        }
      }
      
      /// <summary>
      /// Writes Context as 0, String as 1 and Float as 2.
      /// </summary>
      private static void Write(global::Behave.NewAssets.ParameterType instance, global::ProtoBuf.ProtoWriter writer)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(instance)
        {
          case global::Behave.NewAssets.ParameterType.Context:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            break;
          case global::Behave.NewAssets.ParameterType.String:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            break;
          case global::Behave.NewAssets.ParameterType.Float:
            global::ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            break;
          default:
            global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, instance);
            break;
        }
      }
      
      /// <summary>
      /// Reads the same numbers back, and anything outside 0 to 2 throws through
      /// ThrowEnumException.
      /// </summary>
      private static global::Behave.NewAssets.ParameterType Read(global::Behave.NewAssets.ParameterType instance, global::ProtoBuf.ProtoReader reader)
      {
        int value = reader.ReadInt32();
        switch(value)
        {
          case (int)0:
            return global::Behave.NewAssets.ParameterType.Context;
          case (int)1:
            return global::Behave.NewAssets.ParameterType.String;
          case (int)2:
            return global::Behave.NewAssets.ParameterType.Float;
          default:
            reader.ThrowEnumException(typeof(global::Behave.NewAssets.ParameterType), value);
            return default(global::Behave.NewAssets.ParameterType);
        }
      }
      
      /// <summary>
      /// Looks the type up in knownTypes and returns its stored index. A type that is not in the
      /// table returns -1, marking it as not found.
      /// </summary>
      protected override int GetKeyImpl(global::System.Type key)
      {
        int index;
        if(knownTypes.TryGetValue(key, out index))
        {
          return index;
        }
        return -1;
      }
    }
    
}

#pragma warning restore CS1591, CS0612, CS3021
