/*
 * Short-lived effect behaviours that act on hunter agents, and each one puts its object on layer
 * 19 when it wakes. The firecracker goes off once, five seconds after it wakes. The smoke and oil
 * volumes hit hunters harder on entry than on later physics steps inside. The freeze gun trigger
 * builds its own box collider and freezes hunters it touches.
 */
using UnityEngine;

public class EntityFirecrackerEffect : MonoBehaviour {
	[System.NonSerialized]
	public bool mute;
	private float awakeTime;
	void Awake() {
		awakeTime = Time.time;
		gameObject.layer = 19;
	}
	void Update() {
		// Disabling the component after the first pass makes it go off once, and mute silences
		// only the sound.
		if (Time.time - awakeTime > 5) {
			if (!mute) AudioManager.OneShot("Firecracker");
			foreach (AgentHunter a in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
				if (a.on) a.FireCrackerEffect(gameObject.transform.position);
			}
			enabled = false;
		}
	}
}
public class EntityOilCanEffect : MonoBehaviour {
	void Awake() {
		gameObject.layer = 19;
	}
	void OnTriggerEnter(Collider other) {
		if (other.GetComponent<AgentHunter>() != null) {
			// Uses strength 2 on the first contact, then 1 on every physics step the hunter stays
			// inside.
			other.GetComponent<AgentHunter>().HitBySmokeBomb(transform.position, 2);
		}
	}
	void OnTriggerStay(Collider other) {
		if (other.GetComponent<AgentHunter>() != null) {
			other.GetComponent<AgentHunter>().HitBySmokeBomb(transform.position, 1);
		}
	}
}
public class EntitySmokeBombEffect : MonoBehaviour {
	void Awake() {
		gameObject.layer = 19;
	}
	void OnTriggerEnter(Collider other) {
		if (other.GetComponent<AgentHunter>() != null) {
			other.GetComponent<AgentHunter>().HitBySmokeBomb(transform.position, 2);
		}
	}
	void OnTriggerStay(Collider other) {
		if (other.GetComponent<AgentHunter>() != null) {
			other.GetComponent<AgentHunter>().HitBySmokeBomb(transform.position,1);
		}
	}
}
public class FreezeGunFreezerTrigger : MonoBehaviour {
	[System.NonSerialized]
	public Agent equippingAgent;
	void Awake() {
		gameObject.layer = 19;
	}
	void Start() {
		BoxCollider bc = gameObject.AddComponent<BoxCollider>();
		// Builds a 1.5 x 3 x 1.5 box, raised 1 unit and pushed 1.2 units along local forward.
		bc.center = new Vector3(0,1,1.2f);
		bc.size = new Vector3(1.5f, 3, 1.5f);
		bc.isTrigger = true;
	}
	public void OnTriggerEnter(Collider other) {
		Agent a = other.GetComponent<Agent>();
		if (a != null && a.agentType == Agent.AgentType.Hunter) {
			// OnFrozen fires only for the player's gun and only for a hunter that was not already
			// frozen. The hit sound plays on every player hit.
			bool wasFrozen = ((AgentHunter)a).IsFrozen;
			((AgentHunter)a).Freeze();
			if (equippingAgent != null && equippingAgent.agentType == Agent.AgentType.Player) {
				if (!wasFrozen) EntityEventListener.DistributeEvent(RFMNotifications.OnFrozen, a.ToString ());
				AudioManager.OneShot("FreezeGunHit");
			}
		}
	}
}
