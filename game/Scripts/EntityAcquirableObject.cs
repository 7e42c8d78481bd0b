using UnityEngine;

/// <summary>
/// Base of every item that can be picked up in a stage (EntityAO*). Lifecycle:
/// lying in the world (visible, with its special FX) → acquired by an agent, on contact, from a
/// box or given by a script (hidden; the player's items go to Stage.playerAcquiredObjects) →
/// equipped (in the agent's hand and on the HUD weapon button; the object is active again so that
/// its scripts run, but its world mesh is put away) → consumed (taken out of the stage inventory,
/// and out of the saved inventory when it stands for an item the player brought in) and removed,
/// or unequipped back into the bag.
/// Subclasses give the button icon, the FX resource names and what a tap or hold does.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityAcquirableObject (base class)")]
public class EntityAcquirableObject : Entity, IAgentInteractTarget {

	/// <summary>
	/// Item key in the item database; empty for pickups that are no item (money).
	/// </summary>
	public string iKey = string.Empty;

	/// <summary>
	/// The model shown while the item lies in the world; cutscenes and menus borrow it for display.
	/// </summary>
	public GameObject worldMeshGameObject;

	/// <summary>
	/// Whether the player picking this up is announced in the HUD ticker.
	/// </summary>
	public bool showAcquiredInTicker = true;

	/// <summary>
	/// Set when this object was made for an item of the player's saved inventory; using it up
	/// consumes that item.
	/// </summary>
	[HideInInspector]
	public bool representsItemInRoar = false;

	[HideInInspector]
	public Agent equippingAgent;

	private GameObject specialFXInstance;
	private bool stageObjectRemoved;
	private bool consumed;

	public virtual WeaponButtonIcon guiIcon {
		get { return WeaponButtonIcon.None; }
	}

	/// <summary>
	/// True for guns that show their own mesh in the player's hands (and switch the player to the
	/// armed animations).
	/// </summary>
	public virtual bool gunMeshOnPlayer {
		get { return false; }
	}

	/// <summary>
	/// Resource of the effect shown around the item while it lies in the world; null for none.
	/// </summary>
	protected virtual string SpecialFXResourceName() {
		return null;
	}

	/// <summary>
	/// Resource of the effect the item makes when used; the subclasses spawn it themselves.
	/// </summary>
	protected virtual string ActivationSpecialFXResourceName() {
		return null;
	}

	protected virtual void Start() {
		if (equippingAgent == null && !stageObjectRemoved) {
			string fxName = SpecialFXResourceName();
			if (!string.IsNullOrEmpty(fxName) && specialFXInstance == null) {
				Object fxResource = Resources.Load(fxName);
				if (fxResource != null) {
					specialFXInstance = Instantiate(fxResource) as GameObject;
					specialFXInstance.transform.parent = transform;
					specialFXInstance.transform.localPosition = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// Picked up by walking into it, by an agent that can carry items.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		if (!on || equippingAgent != null || stageObjectRemoved) return;
		Agent agent = other.GetComponent<Agent>();
		if (agent == null || !agent.canAcquireObjects || agent.IsDead) return;
		AgentWillAcquire(agent, false);
	}

	/// <summary>
	/// Offers the item to the agent; if the agent takes it, the item leaves the world.
	/// </summary>
	public void AgentWillAcquire(Agent agent, bool suppressSound) {
		if (agent == null) return;
		if (agent.TryAcquireItem(this)) {
			OnAcquiredByAgent(agent, suppressSound);
		}
	}

	protected virtual void OnAcquiredByAgent(Agent agent, bool suppressSound = false) {
		RemoveSpecialFX();
		hidden = true;

		if (agent.agentType == Agent.AgentType.Player) {
			if (!suppressSound) {
				AudioManager.OneShot("GotItem");
			}
			if (showAcquiredInTicker && !string.IsNullOrEmpty(iKey) && GameUI.instance != null) {
				ItemData itemData = ItemDatabase.Instance.GetItem(iKey);
				if (itemData != null) {
					GameUI.instance.hudTicker.AddString(itemData.localizedItemName, "[#ffffff]");
				}
			}
		}
	}

	/// <summary>
	/// Puts the item in the agent's hand; for the player it also goes on the weapon button.
	/// </summary>
	public virtual void EquipOnAgent(Agent agent) {
		equippingAgent = agent;
		agent.currentWeaponInHand = this;

		// Active again so that the item's own scripts (firing, timers) run while in hand, but
		// without its world look.
		hidden = false;
		RemoveSpecialFX();
		if (worldMeshGameObject != null) {
			worldMeshGameObject.SetActive(false);
		}
		transform.position = agent.transform.position;

		if (agent.agentType == Agent.AgentType.Player && GameUI.instance != null) {
			GameUI.instance.ConfigureWeaponButton(guiIcon, this, iKey);
		}
	}

	/// <summary>
	/// Takes the item out of the agent's hand and back into the bag (or out of the stage when it
	/// was used up or only stood for a saved item). Subclasses refuse while the item is busy.
	/// </summary>
	public virtual bool UnequipFromAgent(Agent agent) {
		ReleaseFromAgent(agent);
		if (consumed || representsItemInRoar) {
			Entity.DestroyEntity(this);
		} else {
			hidden = true;
		}
		return true;
	}

	/// <summary>
	/// Uses the item up, takes it out of the agent's hand and removes it from the stage.
	/// </summary>
	public virtual bool ConsumeItemAndUnequip(Agent agent) {
		ConsumeItem(agent);
		ReleaseFromAgent(agent);
		Entity.DestroyEntity(this);
		return true;
	}

	/// <summary>
	/// Uses the item up once: the player's stage inventory (and saved inventory, for an item the
	/// player brought in) loses it. The item itself stays until it is unequipped.
	/// </summary>
	public void ConsumeItem(Agent agent) {
		if (consumed) return;
		consumed = true;

		if (agent == null || agent.agentType != Agent.AgentType.Player) return;

		Stage.instance.didPlayerUseItem = true;
		if (representsItemInRoar) {
			ItemDataInstance savedItem = PlayerData.instance.equipment.GetAnInstanceInInventoryByType(iKey);
			if (savedItem != null) {
				PlayerData.instance.equipment.Consume(savedItem.instanceId);
			}
		}
		Stage.instance.OnConsumeAcquiredItem(this);

		StageData stageData = Stage.instance.GetStageData();
		if (stageData != null && !string.IsNullOrEmpty(iKey)) {
			GoogleAnalytics.ReportConsumedItemInStage(stageData.unityLevelName, stageData.stageObjectName, iKey);
		}
	}

	/// <summary>
	/// Called every frame for the item in the agent's hand.
	/// </summary>
	public virtual void AgentUpdate(Agent agent) {
	}

	public virtual void OnUIButtonTap(Agent sender) {
	}

	public virtual void OnUIButtonHolding(Agent sender) {
	}

	/// <summary>
	/// Whether the HUD weapon cover may close by itself while this item is in hand.
	/// </summary>
	public virtual bool AllowsWeaponCoverToAutoclose() {
		return true;
	}

	/// <summary>
	/// Removes the item's presence in the stage world (model, effect and pickup trigger), so it
	/// cannot be collected again.
	/// </summary>
	public void DestroyStageObject() {
		stageObjectRemoved = true;
		RemoveSpecialFX();
		if (worldMeshGameObject != null) {
			Destroy(worldMeshGameObject);
			worldMeshGameObject = null;
		}
		if (GetComponent<Collider>() != null) {
			GetComponent<Collider>().enabled = false;
		}
	}

	private void ReleaseFromAgent(Agent agent) {
		if (agent != null && agent.currentWeaponInHand == this) {
			agent.currentWeaponInHand = null;
		}
		if (agent != null && agent.agentType == Agent.AgentType.Player && GameUI.instance != null) {
			GameUI.instance.ConfigureDefaultWeaponButton();
		}
		equippingAgent = null;
	}

	private void RemoveSpecialFX() {
		if (specialFXInstance != null) {
			Destroy(specialFXInstance);
			specialFXInstance = null;
		}
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal(es2reader);

		string agentGUID = es2reader.Read<string>(GUID + "EquippingAgent");
		equippingAgent = string.IsNullOrEmpty(agentGUID) ? null : Agent.AgentWithGUID(agentGUID);
		representsItemInRoar = es2reader.Read<bool>(GUID + "RepresentsItemInRoar");
		consumed = es2reader.Read<bool>(GUID + "Consumed");
		if (es2reader.Read<bool>(GUID + "StageObjectRemoved")) {
			DestroyStageObject();
		}
		if (equippingAgent != null) {
			RemoveSpecialFX();
			if (worldMeshGameObject != null) {
				worldMeshGameObject.SetActive(false);
			}
		}
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);

		es2writer.Write<string>(equippingAgent == null ? string.Empty : equippingAgent.GUID, GUID + "EquippingAgent");
		es2writer.Write<bool>(representsItemInRoar, GUID + "RepresentsItemInRoar");
		es2writer.Write<bool>(consumed, GUID + "Consumed");
		es2writer.Write<bool>(stageObjectRemoved, GUID + "StageObjectRemoved");
	}
}
