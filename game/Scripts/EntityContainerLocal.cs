using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item box that hands out a random pick of the items placed in it: when opened it gives up to
/// maxRandomAwardsToGive of its slots, each slot at most once. Scripts can add slots
/// (CreateNewSlot) and change the number of awards.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityContainerLocal")]
public class EntityContainerLocal : EntityContainer {

	public int maxRandomAwardsToGive = 1;

	/// <summary>
	/// Adds an item to the box's slots; it waits hidden until the box hands it out.
	/// </summary>
	public void CreateNewSlot(EntityAcquirableObject acquirableObject) {
		if (acquirableObject == null) return;
		if (System.Array.IndexOf(contents, acquirableObject) >= 0) return;

		List<EntityAcquirableObject> slots = new List<EntityAcquirableObject>(contents);
		slots.Add(acquirableObject);
		contents = slots.ToArray();
		acquirableObject.hidden = true;
	}

	protected override EntityAcquirableObject[] TakeItemsToGive() {
		List<EntityAcquirableObject> slots = new List<EntityAcquirableObject>();
		foreach (EntityAcquirableObject item in contents) {
			if (item != null) slots.Add(item);
		}

		List<EntityAcquirableObject> awards = new List<EntityAcquirableObject>();
		while (awards.Count < maxRandomAwardsToGive && slots.Count > 0) {
			int ix = Random.Range(0, slots.Count);
			awards.Add(slots[ix]);
			slots.RemoveAt(ix);
		}

		// The items not drawn stay hidden in the box.
		contents = slots.ToArray();
		return awards.ToArray();
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		maxRandomAwardsToGive = es2reader.Read<int>(GUID + "MaxRandomAwards");
		string[] slotGUIDs = es2reader.ReadArray<string>(GUID + "SlotGUIDs");
		List<EntityAcquirableObject> slots = new List<EntityAcquirableObject>();
		foreach (string slotGUID in slotGUIDs) {
			EntityAcquirableObject item = Entity.EntityWithGUID(slotGUID) as EntityAcquirableObject;
			if (item != null) slots.Add(item);
		}
		contents = slots.ToArray();
		base.LoadGameDataInternal(es2reader);
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);
		es2writer.Write<int>(maxRandomAwardsToGive, GUID + "MaxRandomAwards");
		List<string> slotGUIDs = new List<string>();
		foreach (EntityAcquirableObject item in contents) {
			if (item != null) slotGUIDs.Add(item.GUID);
		}
		es2writer.Write<string>(slotGUIDs.ToArray(), GUID + "SlotGUIDs");
	}
}
