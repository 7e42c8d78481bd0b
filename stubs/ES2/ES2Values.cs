// Stand-in for Easy Save 2 (global namespace), written for this project: turns the values the game writes
// into tag records of the stand-in's entry format (ES2Store) and back.
//
// Value types: bool, byte, short, int, long, float, double, string (null allowed), enums (stored as their
// underlying integer), Vector2, Vector3, Quaternion, Color, Transform (local position, rotation and scale;
// read back into an existing Transform). A tag holds one such value, an array or List of them (element
// count, -1 for null, then the elements), or a Dictionary of them (pair count, then key, value, ...).
// Reading converts between number types; any other mismatch between the stored and the asked type throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

internal static class ES2Values
{
	public const byte Single = 0;
	public const byte Collection = 1;
	public const byte Map = 2;

	const byte TBool = 1;
	const byte TByte = 2;
	const byte TShort = 3;
	const byte TInt = 4;
	const byte TLong = 5;
	const byte TFloat = 6;
	const byte TDouble = 7;
	const byte TString = 8;
	const byte TVector2 = 9;
	const byte TVector3 = 10;
	const byte TQuaternion = 11;
	const byte TColor = 12;
	const byte TTransform = 13;

	static byte Code(Type type)
	{
		if (type.IsEnum)
			type = Enum.GetUnderlyingType(type);
		if (type == typeof(bool)) return TBool;
		if (type == typeof(byte)) return TByte;
		if (type == typeof(short)) return TShort;
		if (type == typeof(int)) return TInt;
		if (type == typeof(long)) return TLong;
		if (type == typeof(float)) return TFloat;
		if (type == typeof(double)) return TDouble;
		if (type == typeof(string)) return TString;
		if (type == typeof(Vector2)) return TVector2;
		if (type == typeof(Vector3)) return TVector3;
		if (type == typeof(Quaternion)) return TQuaternion;
		if (type == typeof(Color)) return TColor;
		if (type == typeof(Transform)) return TTransform;
		throw new NotSupportedException("Easy Save: values of type " + type + " cannot be saved.");
	}

	static bool IsNumber(byte code)
	{
		return code >= TByte && code <= TDouble;
	}

	static bool IsGeneric(Type type, Type definition)
	{
		return type.IsGenericType && type.GetGenericTypeDefinition() == definition;
	}

	public static ES2Record ToRecord(object value, Type type)
	{
		ES2Record record = new ES2Record();
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
		{
			if (type.IsArray || IsGeneric(type, typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				record.kind = Collection;
				record.type = Code(element);
				IList list = (IList)value;
				writer.Write(list == null ? -1 : list.Count);
				if (list != null)
				{
					foreach (object item in list)
						WriteValue(writer, record.type, item);
				}
			}
			else if (IsGeneric(type, typeof(Dictionary<,>)))
			{
				Type[] arguments = type.GetGenericArguments();
				record.kind = Map;
				record.type = Code(arguments[0]);
				record.valueType = Code(arguments[1]);
				IDictionary map = (IDictionary)value;
				writer.Write(map == null ? -1 : map.Count);
				if (map != null)
				{
					foreach (DictionaryEntry entry in map)
					{
						WriteValue(writer, record.type, entry.Key);
						WriteValue(writer, record.valueType, entry.Value);
					}
				}
			}
			else
			{
				record.kind = Single;
				record.type = Code(type);
				WriteValue(writer, record.type, value);
			}
		}
		record.payload = stream.ToArray();
		return record;
	}

	// existing: the object a Transform tag is read into (Read<Transform>(tag, transform)).
	public static object FromRecord(ES2Record record, Type type, object existing, string tag)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(record.payload), Encoding.UTF8))
		{
			if (type.IsArray || IsGeneric(type, typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				if (record.kind != Collection)
					throw Mismatch(tag, type);
				int count = reader.ReadInt32();
				if (count < 0)
					return null;
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, count);
					for (int i = 0; i < count; i++)
						array.SetValue(ReadValue(reader, record.type, element, null, tag), i);
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
					list.Add(ReadValue(reader, record.type, element, null, tag));
				return list;
			}
			if (IsGeneric(type, typeof(Dictionary<,>)))
			{
				Type[] arguments = type.GetGenericArguments();
				if (record.kind != Map)
					throw Mismatch(tag, type);
				int count = reader.ReadInt32();
				if (count < 0)
					return null;
				IDictionary map = (IDictionary)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					object key = ReadValue(reader, record.type, arguments[0], null, tag);
					map[key] = ReadValue(reader, record.valueType, arguments[1], null, tag);
				}
				return map;
			}
			if (record.kind != Single)
				throw Mismatch(tag, type);
			return ReadValue(reader, record.type, type, existing, tag);
		}
	}

	static void WriteValue(BinaryWriter writer, byte code, object value)
	{
		switch (code)
		{
			case TBool: writer.Write((bool)value); break;
			case TByte: writer.Write(Convert.ToByte(value)); break;
			case TShort: writer.Write(Convert.ToInt16(value)); break;
			case TInt: writer.Write(Convert.ToInt32(value)); break;
			case TLong: writer.Write(Convert.ToInt64(value)); break;
			case TFloat: writer.Write((float)value); break;
			case TDouble: writer.Write((double)value); break;
			case TString:
				writer.Write(value != null);
				if (value != null)
					writer.Write((string)value);
				break;
			case TVector2:
				Vector2 v2 = (Vector2)value;
				writer.Write(v2.x); writer.Write(v2.y);
				break;
			case TVector3:
				WriteVector3(writer, (Vector3)value);
				break;
			case TQuaternion:
				WriteQuaternion(writer, (Quaternion)value);
				break;
			case TColor:
				Color c = (Color)value;
				writer.Write(c.r); writer.Write(c.g); writer.Write(c.b); writer.Write(c.a);
				break;
			case TTransform:
				Transform t = (Transform)value;
				if (t == null)
					throw new ArgumentNullException("value", "Easy Save: cannot save a null Transform.");
				WriteVector3(writer, t.localPosition);
				WriteQuaternion(writer, t.localRotation);
				WriteVector3(writer, t.localScale);
				break;
		}
	}

	static void WriteVector3(BinaryWriter writer, Vector3 v)
	{
		writer.Write(v.x); writer.Write(v.y); writer.Write(v.z);
	}

	static void WriteQuaternion(BinaryWriter writer, Quaternion q)
	{
		writer.Write(q.x); writer.Write(q.y); writer.Write(q.z); writer.Write(q.w);
	}

	static Vector3 ReadVector3(BinaryReader reader)
	{
		return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}

	static Quaternion ReadQuaternion(BinaryReader reader)
	{
		Quaternion q = new Quaternion();
		q.x = reader.ReadSingle(); q.y = reader.ReadSingle(); q.z = reader.ReadSingle(); q.w = reader.ReadSingle();
		return q;
	}

	static object ReadValue(BinaryReader reader, byte stored, Type type, object existing, string tag)
	{
		byte wanted = Code(type);
		if (stored != wanted && !(IsNumber(stored) && IsNumber(wanted)))
			throw Mismatch(tag, type);

		object value;
		switch (stored)
		{
			case TBool: value = reader.ReadBoolean(); break;
			case TByte: value = reader.ReadByte(); break;
			case TShort: value = reader.ReadInt16(); break;
			case TInt: value = reader.ReadInt32(); break;
			case TLong: value = reader.ReadInt64(); break;
			case TFloat: value = reader.ReadSingle(); break;
			case TDouble: value = reader.ReadDouble(); break;
			case TString: value = reader.ReadBoolean() ? reader.ReadString() : null; break;
			case TVector2: value = new Vector2(reader.ReadSingle(), reader.ReadSingle()); break;
			case TVector3: value = ReadVector3(reader); break;
			case TQuaternion: value = ReadQuaternion(reader); break;
			case TColor: value = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); break;
			case TTransform:
				Transform t = existing as Transform;
				if (t == null)
					throw new NotSupportedException("Easy Save: tag '" + tag + "' holds a Transform, which is read into an existing Transform.");
				t.localPosition = ReadVector3(reader);
				t.localRotation = ReadQuaternion(reader);
				t.localScale = ReadVector3(reader);
				return t;
			default:
				throw new InvalidDataException("Easy Save: tag '" + tag + "' holds an unknown type.");
		}

		if (IsNumber(stored) && stored != wanted)
			value = Convert.ChangeType(value, type.IsEnum ? Enum.GetUnderlyingType(type) : type, CultureInfo.InvariantCulture);
		if (type.IsEnum)
			value = Enum.ToObject(type, value);
		return value;
	}

	static Exception Mismatch(string tag, Type type)
	{
		return new InvalidCastException("Easy Save: tag '" + tag + "' does not hold a " + type + ".");
	}
}
