using System.Collections.Generic;
using System.IO;
using System.Text;
using SybeDor;
using Xunit;

public class ProtoSnapshotTests
{
	// Reads protobuf wire data into (field, value) pairs: varints as ulong, length-delimited as bytes.
	static List<(int field, object value)> Decode (byte[] data)
	{
		var fields = new List<(int, object)> ();
		int pos = 0;
		ulong Varint ()
		{
			ulong value = 0;
			for (int shift = 0; ; shift += 7) {
				byte b = data[pos++];
				value |= (ulong)(b & 0x7f) << shift;
				if ((b & 0x80) == 0)
					return value;
			}
		}
		while (pos < data.Length) {
			ulong key = Varint ();
			int field = (int)(key >> 3);
			switch (key & 7) {
			case 0: fields.Add ((field, Varint ())); break;
			case 2:
				int length = (int)Varint ();
				fields.Add ((field, data[pos..(pos + length)]));
				pos += length;
				break;
			default: throw new InvalidDataException ("unexpected wire type " + (key & 7));
			}
		}
		return fields;
	}

	static byte[] Write (object message)
	{
		using var stream = new MemoryStream ();
		new CymeLix ().Serialize (stream, message);
		return stream.ToArray ();
	}

	[Fact]
	public void CymeLixWritesTheSyncSnapshotMessages ()
	{
		var hat = new PBItem ("hat", 1) { equipped = true };
		hat.stack_count++;
		var inventory = Decode (Write (new PBInventory { item = new[] { hat, new PBItem ("shoes01", 1) } }));
		Assert.Equal (2, inventory.Count);
		Assert.All (inventory, f => Assert.Equal (2, f.field));
		var first = Decode ((byte[])inventory[0].value);
		Assert.Equal ((2, (object)"hat"), (first[0].field, Encoding.UTF8.GetString ((byte[])first[0].value)));
		Assert.Equal ((3, (object)2UL), first[1]);
		Assert.Equal ((4, (object)1UL), first[2]);
		var second = Decode ((byte[])inventory[1].value);
		Assert.Equal (2, second.Count); // equipped false is the default and not written

		var stats = Decode (Write (new PBPlayerStats { stats = new[] { new PBPlayerStatEntry (PBPlayerStats.luna_id, 1234), new PBPlayerStatEntry (4004, 7) } }));
		var luna = Decode ((byte[])stats[0].value);
		Assert.Equal ((1, (object)(ulong)PBPlayerStats.luna_id), luna[0]);
		Assert.Equal ((2, (object)1234UL), luna[1]);
		Assert.Equal ((2, (object)7UL), Decode ((byte[])stats[1].value)[1]);

		var attributes = Decode (Write (new PBPlayerCustomAttributes { custom_attributes = new[] { new PBPlayerCustomAttribute ("name", "Taro") } }));
		Assert.Equal (100, attributes[0].field);
		var name = Decode ((byte[])attributes[0].value);
		Assert.Equal ("name", Encoding.UTF8.GetString ((byte[])name[0].value));
		Assert.Equal ("Taro", Encoding.UTF8.GetString ((byte[])name[1].value));
	}

	[Fact]
	public void CymeLixReadsBackVariables ()
	{
		var variables = new PBVariables { variable = new[] { new PBSingleVariable { ikey = "score", d = 1.5, s = "x" } } };
		using var stream = new MemoryStream (Write (variables));
		var back = (PBVariables)new CymeLix ().Deserialize (stream, null, typeof(PBVariables));
		Assert.Equal ("score", back.variable[0].ikey);
		Assert.Equal (1.5, back.variable[0].d);
		Assert.Equal ("x", back.variable[0].s);
	}
}
