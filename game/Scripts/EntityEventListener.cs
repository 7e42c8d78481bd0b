using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene entity that waits for one game notification and then runs its actions, with the player
/// as subject; tutorial steps and stage scripts hang on these. eventData narrows it to one event
/// detail (a HUD element name, an item key...); empty takes any. A listener with handlesEvent
/// takes the event over: DistributeEvent then returns true and the sender skips what it would do
/// by default. Only listeners that are on hear events.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityEventListener")]
public class EntityEventListener : Entity {

	public RFMNotifications notification;
	public string eventData = string.Empty;
	public bool handlesEvent = false;
	public Action[] triggerOnEvent = new Action[0];

	private static List<EntityEventListener> allListeners = new List<EntityEventListener>(20);

	/// <summary>
	/// Forgets every listener; called when a stage scene starts, since listeners of an earlier
	/// scene may be gone.
	/// </summary>
	public static void ResetListenerCache() {
		allListeners.Clear();
	}

	/// <summary>
	/// Sends the notification to every listener that is on and waits for it. Returns true when
	/// one of them handles the event.
	/// </summary>
	public static bool DistributeEvent(RFMNotifications notification, string data = "") {
		if (data == null) data = string.Empty;

		bool handled = false;
		// A copy, since the actions may switch listeners or spawn new ones.
		foreach (EntityEventListener listener in allListeners.ToArray()) {
			if (listener == null || !listener.on) continue;
			if (listener.notification != notification) continue;
			if (!string.IsNullOrEmpty(listener.eventData) && listener.eventData != data) continue;

			listener.OnEvent(data);
			if (listener.handlesEvent) handled = true;
		}
		return handled;
	}

	protected override void Awake() {
		base.Awake();
		if (!allListeners.Contains(this)) allListeners.Add(this);
	}

	void OnDestroy() {
		allListeners.Remove(this);
	}

	protected virtual void OnEvent(string data) {
		Agent subject = (StageManager.instance != null && Stage.instance != null) ? Stage.instance.playerAgent : null;
		foreach (Action action in triggerOnEvent) {
			if (action != null) action.Act(subject);
		}
	}
}
