using UnityEngine;

/// <summary>
/// Item box. The player opens it by walking into its trigger, or a script opens it for the player
/// (ForceOpenForAgent). The items it holds wait hidden inside and are handed over through the
/// got-item cutscene; the box is then used for good (saved) and the stage counts it for the box
/// bonus. Other agents opening a box just take its items.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityContainer")]
public class EntityContainer : Entity {

	public EntityContainerQuality quality = EntityContainerQuality.normal;

	/// <summary>
	/// Keeps the platinum-box system from showing its "boxes found" alert for this box.
	/// </summary>
	public bool suppressPlatinumSystemInterstitial = false;

	/// <summary>
	/// Items in the box, placed in the scene.
	/// </summary>
	public EntityAcquirableObject[] contents = new EntityAcquirableObject[0];

	/// <summary>
	/// Optional models of the closed and the opened box.
	/// </summary>
	public GameObject closedModel;
	public GameObject openedModel;

	[HideInInspector]
	public bool used = false;

	protected override void AwakeNotLoadingSavedFile() {
		base.AwakeNotLoadingSavedFile();
		HideItems(contents);
		ShowUsedState();
	}

	public void OnTriggerEnter(Collider other) {
		if (!on || used) return;
		Agent agent = other.GetComponent<Agent>();
		if (agent == null || agent.agentType != Agent.AgentType.Player || agent.IsDead) return;
		OpenForAgent(agent);
	}

	/// <summary>
	/// Opens the box for the agent without contact, even while the box is switched off; a used or
	/// permanently disabled box stays shut.
	/// </summary>
	public void ForceOpenForAgent(Agent agent) {
		if (used || isPermanentlyDisabled || agent == null) return;
		OpenForAgent(agent);
	}

	protected void OpenForAgent(Agent agent) {
		used = true;
		ShowUsedState();

		EntityAcquirableObject[] items = TakeItemsToGive();
		if (agent.agentType == Agent.AgentType.Player) {
			if (items.Length > 0) {
				// The cutscene shows each item and hands it to the player when it ends.
				foreach (EntityAcquirableObject item in items) {
					item.hidden = false;
				}
				CutsceneController.NewCustscene<GotNewItemCutsceneController>().DoPreInstantiatedItem(items);
			}
			Stage.instance.OnPlayerOpenedBox(this);
		} else {
			foreach (EntityAcquirableObject item in items) {
				item.AgentWillAcquire(agent, true);
			}
		}
	}

	/// <summary>
	/// The items this opening hands out; they leave the box.
	/// </summary>
	protected virtual EntityAcquirableObject[] TakeItemsToGive() {
		System.Collections.Generic.List<EntityAcquirableObject> items = new System.Collections.Generic.List<EntityAcquirableObject>();
		foreach (EntityAcquirableObject item in contents) {
			if (item != null) items.Add(item);
		}
		contents = new EntityAcquirableObject[0];
		return items.ToArray();
	}

	protected static void HideItems(EntityAcquirableObject[] items) {
		if (items == null) return;
		foreach (EntityAcquirableObject item in items) {
			if (item != null) item.hidden = true;
		}
	}

	protected void ShowUsedState() {
		if (closedModel != null) closedModel.SetActive(!used);
		if (openedModel != null) openedModel.SetActive(used);
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal(es2reader);
		used = es2reader.Read<bool>(GUID + "Used");
		if (used) contents = new EntityAcquirableObject[0];
		ShowUsedState();
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);
		es2writer.Write<bool>(used, GUID + "Used");
	}
}
