/*
 * Defines the protobuf-net contracts for a player's saved data: an inventory of items and the
 * player's custom attributes and stats. Each item can carry its own attribute records, custom
 * integer attributes and a nested set of keyed variables. Player stats are a flat list of id and
 * value pairs. The numbers in ProtoMember are the wire tags, so changing one stops existing data
 * from being read into that field.
 */
using System.ComponentModel;
using ProtoBuf;

namespace SybeDor
{


[ProtoContract]
public class PBInventory
{
	/// <summary>
	/// Items use wire tag 2, and tag 1 is not used in this contract.
	/// </summary>
	[ProtoMember(2)] public PBItem[] item;
}

[ProtoContract]
public class PBVariables
{
	[ProtoMember(1)] public PBSingleVariable[] variable;
}

[ProtoContract]
public class PBSingleVariable
{
	/// <summary>
	/// IsRequired makes protobuf-net write the key even when it holds a default value.
	/// </summary>
	[ProtoMember(1, IsRequired = true)] public string ikey;
	/// <summary>
	/// A variable holds its value in d as a number, in s as text, or in both.
	/// </summary>
	[ProtoMember(2, IsRequired = false)] public double d;
	[ProtoMember(3, IsRequired = false)] public string s;
}

[ProtoContract]
public class PBItem
{
	public PBItem(string newIkey, uint newStackCount)
	{
		ikey = newIkey;
		stack_count = newStackCount;
	}

	[ProtoMember(1, IsRequired = false)]
	public ulong id
	{
		get;
		set;
	}
	
	[DefaultValue("invalid"), ProtoMember(2, IsRequired = false)]
	public string ikey
	{
		get;
		set;
	}
	
	/// <summary>
	/// protobuf-net does not write a value that equals its DefaultValue, so a stack_count of 0
	/// never appears on the wire.
	/// </summary>
	[DefaultValue(0), ProtoMember(3, IsRequired = false)]
	public uint stack_count
	{
		get;
		set;
	}
	
	[DefaultValue(false), ProtoMember(4, IsRequired = false)]
	public bool equipped
	{
		get;
		set;
	}
	
	/// <summary>
	/// Tags need not follow declaration order; tag 100 is read the same wherever it is declared.
	/// </summary>
	[ProtoMember(100, IsRequired = false)] public PBItemCustomAttribute[] custom_attributes;
	[ProtoMember(10, IsRequired = false)] public PBAttributeData[] attribute_data;
	[ProtoMember(11, IsRequired = false)] public PBVariables variables;
}

[ProtoContract]
public class PBAttributeData
{
	[ProtoMember(1, IsRequired = true)] public ulong id;
	[ProtoMember(10, IsRequired = false)] public ulong scheduled;
	[ProtoMember(11, IsRequired = false)] public int times_used;
	[ProtoMember(12, IsRequired = false)] public int repeat;
}

[ProtoContract]
public class PBItemCustomAttribute
{
	[ProtoMember(1, IsRequired = false)] public string ikey;
	[ProtoMember(2, IsRequired = false)] public int value;
}

[ProtoContract]
public class PBPlayerCustomAttribute
{
	public PBPlayerCustomAttribute(string newIkey, string newValue)
	{
		ikey = newIkey;
		value = newValue;
	}
	
	[ProtoMember(1)]
	public string ikey
	{
		get;
		set;
	}
	
	[ProtoMember(2)]
	public string value
	{
		get;
		set;
	}
}

[ProtoContract]
public class PBPlayerCustomAttributes
{
	[ProtoMember(100)]
	public PBPlayerCustomAttribute[] custom_attributes
	{
		get;
		set;
	}
}

[ProtoContract]
public class PBPlayerStatEntry
{
	public PBPlayerStatEntry(uint newID, int newValue)
	{
		id = newID;
		value = newValue;
	}

	[ProtoMember(1)]
	public uint id
	{
		get;
		set;
	}
	
	[ProtoMember(2)]
	public int value
	{
		get;
		set;
	}
}

[ProtoContract]
public class PBPlayerStats
{
	/// <summary>
	/// These constants are meant to be compared with PBPlayerStatEntry.id when looking up entries
	/// in stats.
	/// </summary>
	public const uint stamina_id = 3295;
	public const uint stealth_id = 3961;
	public const uint speed_id = 3958;
	public const uint premium_currency_id = 4000;
	public const uint luna_id = 4539;
	public const uint daily_currency_id = 4090;
	public const uint event1_currency_id = 4878;
	public const uint event2_currency_id = 4913;
	public const uint weekly_currency_id = 4722;
	public const uint monthly_currency_id = 4626;
	public const uint trypoints_id = 4460;
	public const uint cumulative_luna_id = 4784;
	public const uint consume_counter_id = 4917;
	public const uint luna_gacha_prepaid = 4975;
	public const uint terra_gacha_prepaid = 4976;

	/// <summary>
	/// Each stat is stored as a separate id and value entry rather than as a named field.
	/// </summary>
	[ProtoMember(1)]
	public PBPlayerStatEntry[] stats
	{
		get;
		set;
	}
}

}
