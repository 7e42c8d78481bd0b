// Stand-in for the game's server, written for this project: reads back the protobuf uploads of /customdb/sync_pb/
// (SybeDor.PBInventory, PBPlayerCustomAttributes, PBPlayerStats as the field numbers of game/SybeDor
// give them) with the plain protobuf wire format, so the server keeps the player's attributes, stats
// and inventory and can show them on the ranking boards.
using System;
using System.Collections.Generic;
using System.Text;

namespace ServerStandIn
{
	internal static class ProtoUploads
	{
		/// <summary>PBPlayerCustomAttributes: field 100 = PBPlayerCustomAttribute { 1 ikey, 2 value }.</summary>
		public static Dictionary<string, string> ReadCustomAttributes(byte[] data)
		{
			var result = new Dictionary<string, string>();
			foreach (var field in Fields(data))
			{
				if (field.Number != 100 || field.Bytes == null)
					continue;
				string key = null, value = string.Empty;
				foreach (var inner in Fields(field.Bytes))
				{
					if (inner.Number == 1 && inner.Bytes != null)
						key = Encoding.UTF8.GetString(inner.Bytes);
					else if (inner.Number == 2 && inner.Bytes != null)
						value = Encoding.UTF8.GetString(inner.Bytes);
				}
				if (key != null)
					result[key] = value;
			}
			return result;
		}

		/// <summary>PBPlayerStats: field 1 = PBPlayerStatEntry { 1 id (uint), 2 value (int) }.</summary>
		public static Dictionary<uint, int> ReadStats(byte[] data)
		{
			var result = new Dictionary<uint, int>();
			foreach (var field in Fields(data))
			{
				if (field.Number != 1 || field.Bytes == null)
					continue;
				uint id = 0;
				int value = 0;
				foreach (var inner in Fields(field.Bytes))
				{
					if (inner.Number == 1)
						id = (uint)inner.Varint;
					else if (inner.Number == 2)
						value = (int)inner.Varint;
				}
				result[id] = value;
			}
			return result;
		}

		/// <summary>PBInventory: field 2 = PBItem { 1 id, 2 ikey, 3 stack_count, 4 equipped }.</summary>
		public static List<InventoryEntry> ReadInventory(byte[] data)
		{
			var result = new List<InventoryEntry>();
			foreach (var field in Fields(data))
			{
				if (field.Number != 2 || field.Bytes == null)
					continue;
				// absent fields keep the contract's defaults ("invalid", 0, false)
				var entry = new InventoryEntry { Ikey = "invalid" };
				foreach (var inner in Fields(field.Bytes))
				{
					switch (inner.Number)
					{
						case 1: entry.Id = inner.Varint; break;
						case 2: if (inner.Bytes != null) entry.Ikey = Encoding.UTF8.GetString(inner.Bytes); break;
						case 3: entry.StackCount = (uint)inner.Varint; break;
						case 4: entry.Equipped = inner.Varint != 0; break;
					}
				}
				result.Add(entry);
			}
			return result;
		}

		struct Field
		{
			public int Number;
			public ulong Varint;
			public byte[] Bytes;
		}

		static IEnumerable<Field> Fields(byte[] data)
		{
			int pos = 0;
			while (pos < data.Length)
			{
				ulong key = ReadVarint(data, ref pos);
				var field = new Field { Number = (int)(key >> 3) };
				switch ((int)(key & 7))
				{
					case 0:
						field.Varint = ReadVarint(data, ref pos);
						break;
					case 1:
						field.Varint = BitConverter.ToUInt64(data, pos);
						pos += 8;
						break;
					case 2:
						int length = (int)ReadVarint(data, ref pos);
						if (length < 0 || pos + length > data.Length)
							throw new FormatException("protobuf length past the end");
						field.Bytes = new byte[length];
						Buffer.BlockCopy(data, pos, field.Bytes, 0, length);
						pos += length;
						break;
					case 5:
						field.Varint = BitConverter.ToUInt32(data, pos);
						pos += 4;
						break;
					default:
						throw new FormatException("unsupported protobuf wire type " + (key & 7));
				}
				yield return field;
			}
		}

		static ulong ReadVarint(byte[] data, ref int pos)
		{
			ulong value = 0;
			int shift = 0;
			while (true)
			{
				if (pos >= data.Length)
					throw new FormatException("protobuf varint past the end");
				byte b = data[pos++];
				value |= (ulong)(b & 0x7F) << shift;
				if ((b & 0x80) == 0)
					return value;
				shift += 7;
				if (shift > 63)
					throw new FormatException("protobuf varint too long");
			}
		}
	}
}
