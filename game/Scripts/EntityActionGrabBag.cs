using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bag of actions drawn at random: the actions are the Action components on this object's active
/// children. Each draw takes one the bag still holds; once every action has been drawn the bag is
/// refilled, so all of them come up before any repeats. What is left in the bag is saved.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityActionGrabBag")]
public class EntityActionGrabBag : Entity {

	private List<int> remaining = new List<int>();

	/// <summary>
	/// The next action out of the bag, or null when the bag has no actions.
	/// </summary>
	public Action GetAction() {
		List<Action> actions = GetBagActions();
		if (actions.Count == 0) return null;

		remaining.RemoveAll(ix => ix >= actions.Count);
		if (remaining.Count == 0) {
			for (int i = 0; i < actions.Count; i++) remaining.Add(i);
		}

		int pick = Random.Range(0, remaining.Count);
		int actionIx = remaining[pick];
		remaining.RemoveAt(pick);
		return actions[actionIx];
	}

	private List<Action> GetBagActions() {
		List<Action> actions = new List<Action>();
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) continue;
			actions.AddRange(child.gameObject.GetComponents<Action>());
		}
		return actions;
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal(es2reader);
		remaining = new List<int>(es2reader.ReadArray<int>(GUID + "GrabBagRemaining"));
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);
		es2writer.Write<int>(remaining.ToArray(), GUID + "GrabBagRemaining");
	}
}
