/*
 * Converts ten SybeDor message types to and from the protocol buffer wire format through
 * protobuf-net, with one Write and one Read overload per type. The runtime gets a type's key from
 * GetKeyImpl, which is its index in knownTypes, and passes that key to Serialize or Deserialize;
 * both switch on it to reach the matching overload. Nested messages are handled by a parent's
 * Write or Read calling the child type's overload inside a length-delimited sub-item. Data
 * therefore flows from an inventory down through items, attribute data, variables and custom
 * attributes, and from player stats to stat entries. Each Read fills the instance it is given, or
 * makes a new one, and appends repeated entries to any array already present.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;
using SybeDor;
using System.Collections.Generic;

/// <summary>
/// The set of supported types is the fixed knownTypes array. Each listed type has a Write and a
/// Read overload here, and the compiler picks the overload from the declared type of the argument.
/// </summary>
public sealed class CymeLix : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Holds no state, because every method is static, so any instance behaves the same as any
    /// other.
    /// </summary>
    public CymeLix() { }

    /// <summary>
    /// An entry's position in this array is the key used by Serialize and Deserialize: index 0 is
    /// PBAttributeData and index 9 is PBVariables. Reordering or inserting an entry without
    /// renumbering both switch statements sends values to the wrong overload, where the cast fails.
    /// </summary>
    private static readonly Type[] knownTypes = new Type[] {
        typeof(SybeDor.PBAttributeData), typeof(SybeDor.PBInventory), typeof(SybeDor.PBItem), typeof(SybeDor.PBItemCustomAttribute), typeof(SybeDor.PBPlayerCustomAttribute), typeof(SybeDor.PBPlayerCustomAttributes), typeof(SybeDor.PBPlayerStatEntry), typeof(SybeDor.PBPlayerStats), typeof(SybeDor.PBSingleVariable), typeof(SybeDor.PBVariables)};

    /// <summary>
    /// Writes field 1, then fields 10 to 12. Field 1 is written even when id is 0, while the other
    /// three are left out when they are zero, and a reader that skips them leaves them at zero.
    /// </summary>
    private static void Write(SybeDor.PBAttributeData instance, ProtoBuf.ProtoWriter writer)
    {
        // Accepts only the exact type, so an instance of a subclass throws instead of being
        // written with just the fields declared here.
        if(instance.GetType() != typeof(SybeDor.PBAttributeData)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBAttributeData), instance.GetType());
        var tmp1 = instance.id;   // uint64
        // The header packs the field number and the wire type. Variant means a base-128 varint
        // follows.
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
        ProtoWriter.WriteUInt64(tmp1, writer);
        var tmp2 = instance.scheduled;   // uint64
        if (tmp2 != default(ulong))
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteUInt64(tmp2, writer);
        }
        var tmp3 = instance.times_used;   // int32
        if (tmp3 != default(int))
        {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
            ProtoWriter.WriteInt32(tmp3, writer);
        }
        var tmp4 = instance.repeat;   // int32
        if (tmp4 != default(int))
        {
            ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
            ProtoWriter.WriteInt32(tmp4, writer);
        }
    }
    /// <summary>
    /// Reads field headers until ReadFieldHeader returns 0, which happens at the end of the data or
    /// of the enclosing sub-item. A null instance is created at the first field, or after the loop
    /// if no field arrived, so an empty message still yields an object with every field at its
    /// default. A non-null instance is updated in place, and fields absent from the data keep their
    /// current values.
    /// </summary>
    private static SybeDor.PBAttributeData Read(SybeDor.PBAttributeData instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    // NoteObject registers the new object with the reader before any field value
                    // is stored on it.
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
                    instance.id = (ulong)reader.ReadUInt64();
                    break;
                case 10:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
                    instance.scheduled = (ulong)reader.ReadUInt64();
                    break;
                case 11:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
                    instance.times_used = (int)reader.ReadInt32();
                    break;
                case 12:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
                    instance.repeat = (int)reader.ReadInt32();
                    break;
                // Unknown field numbers are skipped, not rejected, so data with extra fields still
                // loads. Those values are not kept on the object, so the next Write leaves them
                // out.
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
                    reader.SkipField();
                    break;
            }
        }

        // Covers the case where the message held no fields at all.
        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBAttributeData(), reader);
        return instance;
    }

    /// <summary>
    /// Each non-null item becomes its own field-2 entry. Null slots are skipped, so an array [a,
    /// null, b] is written as two entries and reads back with length 2. A null or empty array
    /// writes nothing.
    /// </summary>
    private static void Write(SybeDor.PBInventory instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBInventory)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBInventory), instance.GetType());
        var tmp5 = instance.item;   // PBItem[]
        if (tmp5 != null)
        {
            for(int i = 0; i < tmp5.Length; i++)
            {
                SybeDor.PBItem tmp6 = tmp5[i];
                if (tmp6 != null)
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    // StartSubItem and EndSubItem bracket the nested message so it is emitted as
                    // one length-prefixed block. They must be paired around exactly one Write, or
                    // the length prefix and the nesting go wrong.
                    SubItemToken token = ProtoWriter.StartSubItem(tmp6, writer);
                    Write(tmp6, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Fills an inventory from the reader, creating one if none is passed in, and appends items to
    /// any that are already present.
    /// </summary>
    private static SybeDor.PBInventory Read(SybeDor.PBInventory instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 2:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBInventory(), reader);
                    {
                        // Existing items are kept and new ones are appended, following the
                        // protobuf merge rule for repeated fields.
                        SybeDor.PBItem[] oldArr = instance.item;
                        SybeDor.PBItem[] newArr;
                        List<SybeDor.PBItem> list = new List<SybeDor.PBItem>();
                        int field = reader.FieldNumber;
                        // Consumes a run of consecutive field-2 entries in one pass.
                        // TryReadFieldHeader moves on only when the next header has the same field
                        // number; any other header is left for the outer loop.
                        do
                        {
                            // Limits the reader to this entry's length, so the nested Read stops
                            // at the entry's end and not at the end of the inventory.
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            // Passing null makes the PBItem reader create a fresh object for each
                            // entry.
                            SybeDor.PBItem item = Read((SybeDor.PBItem)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        // Example: an inventory that already holds 2 items and reads a run of 3
                        // gets a 5-element array, with the old items at 0 and 1 and the new ones
                        // at 2 to 4. Field-2 runs separated by another field are appended one
                        // after the other.
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBItem[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.item = newArr;
                    }
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBInventory(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBInventory(), reader);
        return instance;
    }

    /// <summary>
    /// Writes fields 1 to 4, then 10, 11 and 100, in that order. Scalars at zero or false, null
    /// references, and null or empty arrays are left out.
    /// </summary>
    private static void Write(SybeDor.PBItem instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBItem)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBItem), instance.GetType());
        var tmp7 = instance.id;   // uint64
        if (tmp7 != default(ulong))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteUInt64(tmp7, writer);
        }
        var tmp8 = instance.ikey;   // string
        // An ikey that is null or exactly "invalid" is not written, so after a round trip the
        // field holds whatever value the receiving instance already had.
        if (tmp8 != null && tmp8 != "invalid")
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(tmp8, writer);
        }
        var tmp9 = instance.stack_count;   // uint32
        if (tmp9 != default(uint))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteUInt32(tmp9, writer);
        }
        var tmp10 = instance.equipped;   // bool
        // Only true is written, as varint 1, and false produces no bytes.
        if (tmp10 != default(bool))
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(tmp10, writer);
        }
        // Each non-null attribute entry is written as its own field-10 sub-message, and null slots
        // are dropped, as in the inventory writer.
        var tmp11 = instance.attribute_data;   // PBAttributeData[]
        if (tmp11 != null)
        {
            for(int i = 0; i < tmp11.Length; i++)
            {
                SybeDor.PBAttributeData tmp12 = tmp11[i];
                if (tmp12 != null)
                {
                    ProtoWriter.WriteFieldHeader(10, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(tmp12, writer);
                    Write(tmp12, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        // Variables is a single nested message, not a repeated one, so it gets at most one
        // field-11 block.
        var tmp13 = instance.variables;   // PBVariables
        if (tmp13 != null)
        {
            ProtoWriter.WriteFieldHeader(11, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(tmp13, writer);
            Write(tmp13, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        var tmp14 = instance.custom_attributes;   // PBItemCustomAttribute[]
        if (tmp14 != null)
        {
            for(int i = 0; i < tmp14.Length; i++)
            {
                SybeDor.PBItemCustomAttribute tmp15 = tmp14[i];
                if (tmp15 != null)
                {
                    // Field numbers above 15 need a two-byte header, so each field-100 entry costs
                    // one byte more than a field-10 entry: 100 gives tag 802, while 10 gives 82.
                    ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(tmp15, writer);
                    Write(tmp15, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// A missing instance is made up front with GetUninitializedObject, not with new and NoteObject
    /// as in the PBAttributeData reader. No constructor and no field initializers run, so every
    /// field starts at null, zero or false until the data sets it.
    /// </summary>
    private static SybeDor.PBItem Read(SybeDor.PBItem instance, ProtoBuf.ProtoReader reader)
    {
        if(instance == null) instance = (SybeDor.PBItem)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SybeDor.PBItem));
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    instance.id = (ulong)reader.ReadUInt64();
                    break;
                case 2:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    var tmp8 = reader.ReadString();  // string
                    // A null string from the reader leaves the existing ikey unchanged.
                    if (tmp8 != null) instance.ikey = tmp8;
                    break;
                case 3:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    instance.stack_count = (uint)reader.ReadUInt32();
                    break;
                case 4:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    instance.equipped = (bool)reader.ReadBoolean();
                    break;
                case 10:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    {
                        // Merges attribute entries the same way the inventory reader merges items:
                        // consecutive field-10 entries are collected and then appended after the
                        // existing array.
                        SybeDor.PBAttributeData[] oldArr = instance.attribute_data;
                        SybeDor.PBAttributeData[] newArr;
                        List<SybeDor.PBAttributeData> list = new List<SybeDor.PBAttributeData>();
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            // Each entry is read into a new PBAttributeData, because null is
                            // passed in.
                            SybeDor.PBAttributeData item = Read((SybeDor.PBAttributeData)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBAttributeData[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.attribute_data = newArr;
                    }
                    break;
                case 11:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    // Passes the current variables object, so a second field-11 block merges into
                    // it instead of replacing it. If variables is still null, the PBVariables
                    // reader creates one.
                    var tmp13 = instance.variables;   // PBVariables
                    SubItemToken variablesToken = ProtoReader.StartSubItem(reader);
                    var tmp14 = Read(tmp13, reader);
                    ProtoReader.EndSubItem(variablesToken, reader);
                    // The PBVariables reader never returns null, so after a field-11 block
                    // variables is always set.
                    if (tmp14 != null) instance.variables = tmp14;
                    break;
                case 100:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    {
                        // Field-100 runs are appended after any custom attributes the item already
                        // holds.
                        SybeDor.PBItemCustomAttribute[] oldArr = instance.custom_attributes;
                        SybeDor.PBItemCustomAttribute[] newArr;
                        List<SybeDor.PBItemCustomAttribute> list = new List<SybeDor.PBItemCustomAttribute>();
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            SybeDor.PBItemCustomAttribute item = Read((SybeDor.PBItemCustomAttribute)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBItemCustomAttribute[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.custom_attributes = newArr;
                    }
                    break;
                default:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBItem));
        return instance;
    }

    /// <summary>
    /// Unlike the PBItem writer, this writer sends an ikey of "invalid" like any other value; only
    /// a null ikey is skipped. A value of 0 is left out.
    /// </summary>
    private static void Write(SybeDor.PBItemCustomAttribute instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBItemCustomAttribute)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBItemCustomAttribute), instance.GetType());
        var tmp16 = instance.ikey;   // string
        if (tmp16 != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(tmp16, writer);
        }
        var tmp17 = instance.value;   // int32
        if (tmp17 != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(tmp17, writer);
        }
    }
    /// <summary>
    /// Creates the instance lazily with new and NoteObject, like the PBAttributeData reader, so an
    /// empty sub-message still yields an attribute with a null ikey and value 0.
    /// </summary>
    private static SybeDor.PBItemCustomAttribute Read(SybeDor.PBItemCustomAttribute instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBItemCustomAttribute(), reader);
                    var tmp16 = reader.ReadString();  // string
                    // A null string leaves the current ikey in place.
                    if (tmp16 != null) instance.ikey = tmp16;
                    break;
                case 2:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBItemCustomAttribute(), reader);
                    instance.value = (int)reader.ReadInt32();
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBItemCustomAttribute(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBItemCustomAttribute(), reader);
        return instance;
    }

    /// <summary>
    /// Both fields are strings and either may be absent. A null value is skipped, so a null and a
    /// missing field look the same on the wire.
    /// </summary>
    private static void Write(SybeDor.PBPlayerCustomAttribute instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBPlayerCustomAttribute)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBPlayerCustomAttribute), instance.GetType());
        var tmp18 = instance.ikey;   // string
        if (tmp18 != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(tmp18, writer);
        }
        var tmp19 = instance.value;   // string
        if (tmp19 != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(tmp19, writer);
        }
    }
    /// <summary>
    /// Like the PBItem reader, makes a missing instance without running any constructor, so ikey
    /// and value stay null unless the data sets them.
    /// </summary>
    private static SybeDor.PBPlayerCustomAttribute Read(SybeDor.PBPlayerCustomAttribute instance, ProtoBuf.ProtoReader reader)
    {
        if(instance == null) instance = (SybeDor.PBPlayerCustomAttribute)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SybeDor.PBPlayerCustomAttribute));
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerCustomAttribute));
                    var tmp18 = reader.ReadString();  // string
                    if (tmp18 != null) instance.ikey = tmp18;
                    break;
                case 2:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerCustomAttribute));
                    var tmp19 = reader.ReadString();  // string
                    if (tmp19 != null) instance.value = tmp19;
                    break;
                default:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerCustomAttribute));
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerCustomAttribute));
        return instance;
    }

    /// <summary>
    /// Each non-null custom attribute becomes one field-100 entry, and null slots are dropped.
    /// </summary>
    private static void Write(SybeDor.PBPlayerCustomAttributes instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBPlayerCustomAttributes)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBPlayerCustomAttributes), instance.GetType());
        var tmp20 = instance.custom_attributes;   // PBPlayerCustomAttribute[]
        if (tmp20 != null)
        {
            for(int i = 0; i < tmp20.Length; i++)
            {
                SybeDor.PBPlayerCustomAttribute tmp21 = tmp20[i];
                if (tmp21 != null)
                {
                    ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(tmp21, writer);
                    Write(tmp21, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Field-100 runs are appended to any custom_attributes array already on the instance, so
    /// reading twice into one object doubles its entries.
    /// </summary>
    private static SybeDor.PBPlayerCustomAttributes Read(SybeDor.PBPlayerCustomAttributes instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 100:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerCustomAttributes(), reader);
                    {
                        SybeDor.PBPlayerCustomAttribute[] oldArr = instance.custom_attributes;
                        SybeDor.PBPlayerCustomAttribute[] newArr;
                        List<SybeDor.PBPlayerCustomAttribute> list = new List<SybeDor.PBPlayerCustomAttribute>();
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            SybeDor.PBPlayerCustomAttribute item = Read((SybeDor.PBPlayerCustomAttribute)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBPlayerCustomAttribute[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.custom_attributes = newArr;
                    }
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerCustomAttributes(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerCustomAttributes(), reader);
        return instance;
    }

    /// <summary>
    /// A stat with id 0 and value 0 writes no bytes. The parent still emits an empty sub-item for
    /// it, and that reads back as an entry with both fields zero.
    /// </summary>
    private static void Write(SybeDor.PBPlayerStatEntry instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBPlayerStatEntry)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBPlayerStatEntry), instance.GetType());
        var tmp22 = instance.id;   // uint32
        if (tmp22 != default(uint))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteUInt32(tmp22, writer);
        }
        var tmp23 = instance.value;   // int32
        if (tmp23 != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(tmp23, writer);
        }
    }
    /// <summary>
    /// Creates a missing instance without a constructor, so id and value start at 0 and any field
    /// absent from the data stays 0.
    /// </summary>
    private static SybeDor.PBPlayerStatEntry Read(SybeDor.PBPlayerStatEntry instance, ProtoBuf.ProtoReader reader)
    {
        if(instance == null) instance = (SybeDor.PBPlayerStatEntry)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SybeDor.PBPlayerStatEntry));
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerStatEntry));
                    instance.id = (uint)reader.ReadUInt32();
                    break;
                case 2:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerStatEntry));
                    instance.value = (int)reader.ReadInt32();
                    break;
                default:
                    if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerStatEntry));
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) TypeModel.ThrowCannotCreateInstance(typeof(SybeDor.PBPlayerStatEntry));
        return instance;
    }

    /// <summary>
    /// Each non-null stat entry is written as a field-1 sub-message, and null slots are dropped.
    /// </summary>
    private static void Write(SybeDor.PBPlayerStats instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBPlayerStats)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBPlayerStats), instance.GetType());
        var tmp24 = instance.stats;   // PBPlayerStatEntry[]
        if (tmp24 != null)
        {
            for(int i = 0; i < tmp24.Length; i++)
            {
                SybeDor.PBPlayerStatEntry tmp25 = tmp24[i];
                if (tmp25 != null)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(tmp25, writer);
                    Write(tmp25, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Appends stat entries after any already in stats. With an existing stats array of 4, a data
    /// run of 6 entries gives an array of 10.
    /// </summary>
    private static SybeDor.PBPlayerStats Read(SybeDor.PBPlayerStats instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerStats(), reader);
                    {
                        SybeDor.PBPlayerStatEntry[] oldArr = instance.stats;
                        SybeDor.PBPlayerStatEntry[] newArr;
                        List<SybeDor.PBPlayerStatEntry> list = new List<SybeDor.PBPlayerStatEntry>();
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            SybeDor.PBPlayerStatEntry item = Read((SybeDor.PBPlayerStatEntry)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBPlayerStatEntry[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.stats = newArr;
                    }
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerStats(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBPlayerStats(), reader);
        return instance;
    }

    /// <summary>
    /// d and s are separate fields, and both can be present in one entry. The zero test on d uses
    /// ==, so 0.0 and -0.0 are both left out and read back as 0.0, while NaN is not equal to zero
    /// and is written.
    /// </summary>
    private static void Write(SybeDor.PBSingleVariable instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBSingleVariable)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBSingleVariable), instance.GetType());
        var tmp26 = instance.ikey;   // string
        if (tmp26 != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(tmp26, writer);
        }
        var tmp27 = instance.d;   // double
        if (tmp27 != default(double))
        {
            // Fixed64 stores the double as 8 little-endian bytes, not as a varint.
            ProtoWriter.WriteFieldHeader(2, WireType.Fixed64, writer);
            ProtoWriter.WriteDouble(tmp27, writer);
        }
        var tmp28 = instance.s;   // string
        if (tmp28 != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteString(tmp28, writer);
        }
    }
    /// <summary>
    /// Creates a missing instance lazily with new and NoteObject. Fields not present in the data
    /// keep their current values, including a d of 0.0 that was left out when written.
    /// </summary>
    private static SybeDor.PBSingleVariable Read(SybeDor.PBSingleVariable instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBSingleVariable(), reader);
                    var tmp26 = reader.ReadString();  // string
                    if (tmp26 != null) instance.ikey = tmp26;
                    break;
                case 2:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBSingleVariable(), reader);
                    instance.d = (double)reader.ReadDouble();
                    break;
                case 3:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBSingleVariable(), reader);
                    // A null string leaves the current s unchanged.
                    var tmp28 = reader.ReadString();  // string
                    if (tmp28 != null) instance.s = tmp28;
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBSingleVariable(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBSingleVariable(), reader);
        return instance;
    }

    /// <summary>
    /// Each non-null variable is written as a field-1 sub-message, and null slots are dropped.
    /// </summary>
    private static void Write(SybeDor.PBVariables instance, ProtoBuf.ProtoWriter writer)
    {
        if(instance.GetType() != typeof(SybeDor.PBVariables)) TypeModel.ThrowUnexpectedSubtype(typeof(SybeDor.PBVariables), instance.GetType());
        var tmp29 = instance.variable;   // PBSingleVariable[]
        if (tmp29 != null)
        {
            for(int i = 0; i < tmp29.Length; i++)
            {
                SybeDor.PBSingleVariable tmp30 = tmp29[i];
                if (tmp30 != null)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(tmp30, writer);
                    Write(tmp30, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Called both from Deserialize and from the PBItem reader's field-11 case, which passes in the
    /// existing variables so repeated blocks accumulate entries.
    /// </summary>
    private static SybeDor.PBVariables Read(SybeDor.PBVariables instance, ProtoBuf.ProtoReader reader)
    {
        int num;
        while((num = reader.ReadFieldHeader()) > 0) { switch(num)
            {
                case 1:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBVariables(), reader);
                    {
                        // Appends new variables after the existing ones, so duplicate keys from
                        // separate blocks are all kept, not merged by ikey.
                        SybeDor.PBSingleVariable[] oldArr = instance.variable;
                        SybeDor.PBSingleVariable[] newArr;
                        List<SybeDor.PBSingleVariable> list = new List<SybeDor.PBSingleVariable>();
                        int field = reader.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            SybeDor.PBSingleVariable item = Read((SybeDor.PBSingleVariable)null, reader);
                            ProtoReader.EndSubItem(token, reader);
                            list.Add(item);
                        } while(reader.TryReadFieldHeader(field));
                        int oldLen = oldArr == null ? 0 : oldArr.Length;
                        newArr = new SybeDor.PBSingleVariable[oldLen + list.Count];
                        if(oldLen > 0) oldArr.CopyTo(newArr, 0);
                        list.CopyTo(newArr, oldLen);
                        if(newArr != null) instance.variable = newArr;
                    }
                    break;
                default:
                    if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBVariables(), reader);
                    reader.SkipField();
                    break;
            }
        }

        if(instance == null) ProtoReader.NoteObject(instance = new SybeDor.PBVariables(), reader);
        return instance;
    }

    /// <summary>
    /// Array.IndexOf compares with Equals, so only the exact Type matches; a subclass or any
    /// unlisted type gets -1.
    /// </summary>
    protected override int GetKeyImpl(Type type) { return Array.IndexOf(knownTypes, type); }

    /// <summary>
    /// Routes a value to the Write overload for its key. A key outside 0 to 9 matches no case and
    /// writes nothing, and a value whose type does not match the key fails at the cast.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
    {
        switch(key)
        {
            case 0: Write((SybeDor.PBAttributeData)value, dest); break;
            case 1: Write((SybeDor.PBInventory)value, dest); break;
            case 2: Write((SybeDor.PBItem)value, dest); break;
            case 3: Write((SybeDor.PBItemCustomAttribute)value, dest); break;
            case 4: Write((SybeDor.PBPlayerCustomAttribute)value, dest); break;
            case 5: Write((SybeDor.PBPlayerCustomAttributes)value, dest); break;
            case 6: Write((SybeDor.PBPlayerStatEntry)value, dest); break;
            case 7: Write((SybeDor.PBPlayerStats)value, dest); break;
            case 8: Write((SybeDor.PBSingleVariable)value, dest); break;
            case 9: Write((SybeDor.PBVariables)value, dest); break;
        }
    }
    /// <summary>
    /// value is the object to merge into, or null to have one created, and each Read returns the
    /// resulting instance. An unknown key returns null without reading from the source.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
    {
        switch(key)
        {
            case 0: return Read((SybeDor.PBAttributeData)value, source);
            case 1: return Read((SybeDor.PBInventory)value, source);
            case 2: return Read((SybeDor.PBItem)value, source);
            case 3: return Read((SybeDor.PBItemCustomAttribute)value, source);
            case 4: return Read((SybeDor.PBPlayerCustomAttribute)value, source);
            case 5: return Read((SybeDor.PBPlayerCustomAttributes)value, source);
            case 6: return Read((SybeDor.PBPlayerStatEntry)value, source);
            case 7: return Read((SybeDor.PBPlayerStats)value, source);
            case 8: return Read((SybeDor.PBSingleVariable)value, source);
            case 9: return Read((SybeDor.PBVariables)value, source);
            default: return null;
        }
    }
}
