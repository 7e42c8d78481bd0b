// Stand-in for the Roar SDK's domain objects (Roar.DomainObjects) with the game's own fields, written for this
// project from the game's callers: tasks with costs and rewards (LocalTask.CopyServerData), item archetypes
// (ItemData.CopyServerData), leaderboard pages (RankingManager) and players (YourPageManager).
// Name constraints of the callers: `Costs`, `Modifiers` are types in Roar.DomainObjects (written `Costs.Stat`
// with only `using Roar.DomainObjects;`), `ItemStats` is a global type (`ItemStats.EquipAttribute`), while
// `Roar.DomainObjects.ItemStats` must be a namespace (LocalTaskDatabase.cs imports it): it holds the base type
// of the item stat entries.
using System.Collections.Generic;

namespace Roar.DomainObjects
{
	public class Task
	{
		public string ikey;
		public string label;
		public IList<Cost> costs = new List<Cost>();
		public IList<Modifier> rewards = new List<Modifier>();
	}

	public abstract class Cost
	{
	}

	public class Costs
	{
		public class Stat : Cost
		{
			public string ikey;
			public int value;
		}

		public class Item : Cost
		{
			public string ikey;
		}
	}

	public abstract class Modifier
	{
	}

	public class Modifiers
	{
		public class GrantStat : Modifier
		{
			public string ikey;
			public int value;
		}

		public class GrantXp : Modifier
		{
			public int value;
		}

		public class GrantItem : Modifier
		{
			public string ikey;
		}
	}

	public class ItemArchetype
	{
		public string ikey;
		public string label;
		public string description;
		/// <summary>item, hair, face, tops, bottoms, shoes, propMainHand or ticket.</summary>
		public string type;
		/// <summary>gamecontinue, worldunlock or empty.</summary>
		public string ticketType;
		public bool consumable;
		public bool sellable;
		/// <summary>Prices as Modifiers.GrantStat (luna, premium_currency).</summary>
		public IList<Modifier> price = new List<Modifier>();
		/// <summary>Entries typed global::ItemStats.EquipAttribute or global::ItemStats.GrantStat.</summary>
		public IList<ItemStats.ItemStat> stats = new List<ItemStats.ItemStat>();
		public IList<ItemArchetypeProperty> properties = new List<ItemArchetypeProperty>();
	}

	public class ItemArchetypeProperty
	{
		public string ikey;
		public string value;
	}

	public class LeaderboardData
	{
		public string eventText;
		public string eventDate1;
		public string eventDate2;
		/// <summary>An image URL (relative ones are under roarAPIUrl), or base64 image data when longer than 200 characters.</summary>
		public string eventImage;
	}

	public class LeaderboardEntry
	{
		public string player_id;
		public int rank;
		public long value;
		public IList<LeaderboardExtraProperties> properties = new List<LeaderboardExtraProperties>();
	}

	public class LeaderboardExtraProperties
	{
		public string ikey;
		public string value;
	}

	public class Player
	{
		public string name;
		public Dictionary<string, PlayerAttribute> attributes = new Dictionary<string, PlayerAttribute>();
	}

	public class PlayerAttribute
	{
		public string value;
	}
}

namespace Roar.DomainObjects.ItemStats
{
	/// <summary>Base of an item archetype's stat entries: which stat, by how much.</summary>
	public abstract class ItemStat
	{
		public string ikey;
		public int value;
	}
}

/// <summary>The kinds of item archetype stat entry.</summary>
public static class ItemStats
{
	/// <summary>Applied while the item is equipped.</summary>
	public class EquipAttribute : Roar.DomainObjects.ItemStats.ItemStat
	{
	}

	/// <summary>Granted when the item is consumed.</summary>
	public class GrantStat : Roar.DomainObjects.ItemStats.ItemStat
	{
	}
}
