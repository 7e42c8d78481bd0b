/*
 * Lets one agent at a time hide inside an object with animated doors. A tap either starts an entry
 * or an exit cutscene, and each cutscene's completion callback finishes the swap and fires the
 * configured actions. A timer is enabled only while someone is inside. Once it reports no time
 * left, Update puts the agent out and AgentCanEnter refuses everyone. The object registers with
 * the stage's influence map and reports 0.1 to it while switched on.
 */
using System;
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityHidingPlace")]
public class EntityHidingPlace : Entity, IAgentInteractTarget, IInfluenceMapPropagator {
	private const float camToEntryAnimCameraTransformTime = 0.3f;
	private const float camToInsideCameraTransformTime = 0.3f;
	
	public GameObject[] hidingDoor;
	public Transform[] hidingDoorFullOpen;
	public Transform[] hidingDoorFullShut;
	public Transform hidingCameraInitialTarget;
	public Transform hidingCameraFullOpen;
	public Transform hidingCameraFullShut;
	public Transform entryTransform;
	public Transform entryAnimCameraTransform;
	public string entryAnimName;
	public float entryAnimSpeed = 1;
	public string entrySoundName = "EnterDumpster";
	public string exitAnimName;
	public float exitAnimSpeed = -1;
	public string exitSoundName = "ExitDumpster";
	public Action[] triggerOnAgentEntered;
	public Action[] triggerOnAgentExited;
	/// <summary>
	/// True from the moment a tap starts an entry or exit until that cutscene's completion callback
	/// runs, and OnUIButtonTap ignores taps during that time.
	/// </summary>
	private bool doingCutscene;
	/// <summary>
	/// Created in Awake with 20 seconds and left disabled. EnterHiding enables it and both exit
	/// paths disable it.
	/// </summary>
	private Timer timeRemainingTimer;
	private float percentOpen;
	[HideInInspector]
	public Agent hidingAgent;
	private GraphPoint_InfluenceMap influenceMapPos;
	
	public GraphPoint_InfluenceMap influenceMapPosition { get { return influenceMapPos; } }
	public float influenceMapValue { get { return (on)?0.1f:0.0f; } }
	
	protected override void Awake() {
		base.Awake();
		timeRemainingTimer = new Timer(false);
		timeRemainingTimer.Start(20f);
		timeRemainingTimer.enabled = false;
		
		#region Sanity check the entryTransform to make sure it is on the NavMesh
		NavMeshHit hit;
		// Moves the entry point onto the nearest NavMesh position within 5 units, in any area,
		// because exiting agents are placed there with navigation back on. If nothing is found,
		// the point stays where it was placed.
		if(NavMesh.SamplePosition(entryTransform.position, out hit, 5f, -1)) {
			entryTransform.position = hit.position;
		}
		#endregion

		SetDoorOpenPercent(0.0f);
		influenceMapPos = Stage.instance.influenceMap.GetPosition(transform.position);
		Stage.instance.influenceMap.RegisterPropagator(this);
	}
	
	public Timer GetTimeRemainingTimer() {
		return timeRemainingTimer;
	}
	
	public float GetTimePercentRemaining() {
		return (timeRemainingTimer != null) ? timeRemainingTimer.percentTimeRemaining : 1f;
	}
	
	public void OnUIButtonTap(Agent sender) {
		if (!on || sender == null) return;
		if (doingCutscene) return;
		if (sender.agentType == Agent.AgentType.Player) Stage.instance.didPlayerHide = true;
		
		// Only the agent already inside can act on an occupied place, and taps from anyone else
		// are ignored.
		if (hidingAgent != null) {
			if (hidingAgent == sender) {
				doingCutscene = true;
				if (sender.agentType != Agent.AgentType.Player) {
					// Non-player agents are switched back on as they leave.
					sender.on = true;
				}
				ExitHiding(sender);
			}
			return;
		} else { // hidingAgent == null
			doingCutscene = true;
			if (sender.agentType != Agent.AgentType.Player) {
				sender.on = hidingAgent == null;
			} else {
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.Unhide,this);
			}

			EnterHiding(sender);
		}
	}
	
	private void Update() {
		// When time runs out with someone inside, they are put out at once with no cutscene. Any
		// flashers on this object are then stopped, painted red and removed.
		if(timeRemainingTimer.percentTimeRemaining <= 0f &&
			hidingAgent != null) {
			EjectHidingAgentImmediately();

			VertexColorDataFlasher[] flashers = gameObject.GetComponentsInChildren<VertexColorDataFlasher>();
			
			if(flashers != null) {
				//Destroy all flashers:
				foreach(VertexColorDataFlasher f in flashers) {
					f.Stop();
					f.SetMeshColors(Color.red);
					Destroy(f);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves obj from pathPt1 to pathPt2 over duration seconds of real time, so it keeps moving
	/// when Time.timeScale is 0. Both poses are read once, at the start.
	/// </summary>
	private System.Collections.IEnumerator FollowTransformPathLinear(Transform pathPt1, Transform pathPt2, Transform obj, float duration) {
		float T = 0;
		float startTime = Time.realtimeSinceStartup;
		Quaternion q1 = pathPt1.rotation;
		Quaternion q2 = pathPt2.rotation;
		Vector3 v1 = pathPt1.position;
		Vector3 v2 = pathPt2.position;
		while (T < 1) {
			yield return new WaitForEndOfFrame();
			T = Mathf.Clamp01((Time.realtimeSinceStartup-startTime) / duration);
			obj.position = Vector3.Lerp(v1, v2, T);
			float s, c;
			// The angle runs from 1.57 at T=0 to about 3.14 at T=1. Blending by 1-s then starts
			// near q1 and ends near q2 if s is that angle's sine, turning slowly at first and
			// faster near the end.
			PlayerGameCameras.FastSinCos(T * 1.57f + 1.57f, out s, out c);
			obj.rotation = Quaternion.Lerp(q1, q2, 1-s);
		}
	}

	/// <summary>
	/// Reaches the same end state as ExitHiding in one step, with no cutscene and without touching
	/// doingCutscene, and it also shuts the doors. It reads hidingAgent unchecked, so someone must
	/// be inside.
	/// </summary>
	public void EjectHidingAgentImmediately() {
		Agent a = hidingAgent;
		a.transform.position = entryTransform.position;
		a.transform.rotation = entryTransform.rotation;
		
		a.navAgent.enabled = true;

		a.HideMesh(false);

		if(a.agentType == Agent.AgentType.Player) {
			Stage.instance.playerAgent.controller1stPerson.DeactivateHidingPlace(this);
		}
		hidingAgent.hidingPlace = null;
		hidingAgent = null;

		timeRemainingTimer.enabled = false;
		SetDoorOpenPercent(0);

		foreach(Action act in triggerOnAgentExited) {
			act.Act(a);
		}
	}
	
	private void ExitHiding(Agent agent) {
		// The occupant is cleared before the cutscene plays, so the place counts as empty while
		// the agent is still animating out.
		hidingAgent.hidingPlace = null;
		hidingAgent = null;
		
		agent.transform.position = entryTransform.position;
		agent.transform.rotation = entryTransform.rotation;
		
		agent.navAgent.enabled = true;

		CutsceneController.NewCustscene<HidingPlaceExitCutsceneController>(
		new System.Action(()=>{
			if(agent.agentType == Agent.AgentType.Player) {
				Stage.instance.playerAgent.controller1stPerson.DeactivateHidingPlace(this);
			}
			agent.animation.Play(agent.standingClip.name);
			doingCutscene = false;
			agent.HideMesh(false);
			foreach(Action act in triggerOnAgentExited) {
				act.Act(agent);
			}
		}))
		.Do(agent, this, camToEntryAnimCameraTransformTime, camToInsideCameraTransformTime);

		timeRemainingTimer.enabled = false;
	}
	
	private void EnterHiding(Agent agent) {
		hidingAgent = agent;
		hidingAgent.hidingPlace = this;
		
		percentOpen = 0;
		
		agent.navAgent.enabled = false;
		agent.animation.Play(agent.standingClip.name);
		
		CutsceneController.NewCustscene<HidingPlaceEntryCutsceneController>(
			new System.Action(()=>{
			// Runs when the entry cutscene completes: hides the mesh, hands the player's
			// first-person controller to this place, reopens taps and fires the entry actions.
			agent.HideMesh(true);
			if(agent.agentType == Agent.AgentType.Player) {
				Stage.instance.playerAgent.controller1stPerson.ActivateHidingPlace(this);
			}
			doingCutscene = false;
			percentOpen = 0;

			foreach(Action act in triggerOnAgentEntered) {
				act.Act(agent);
			}
		}))
		.Do(agent, this, camToEntryAnimCameraTransformTime, camToInsideCameraTransformTime);
		
		timeRemainingTimer.enabled = true;
	}
	
	public float GetPercentOpen() {
		return percentOpen;
	}
	
	public float CalculateStealthValue() {
		// Gives the squared distance from fully open, scaled by 20: percentOpen 0 gives 400, 0.5
		// gives 100 and 1 gives 0.
		float pc = (percentOpen - 1f) * 20f;
		
		return pc*pc;
	}
	
	public void SetDoorOpenPercent(float p) {
		percentOpen = p;
		
		// The shut and open arrays must have at least as many entries as hidingDoor, matched by
		// index. Quaternion.Lerp clamps p to 0..1, while percentOpen keeps the raw value.
		for(int i=0; i < hidingDoor.Length; ++i) {
			Transform hidingDoorTransform = hidingDoor[i].transform;
			
			hidingDoorTransform.localRotation = Quaternion.Lerp(hidingDoorFullShut[i].localRotation, hidingDoorFullOpen[i].localRotation, p);
		}
	}
	
	public void OnUIButtonHolding(Agent sender) {}
	protected override void OnValueChanged (bool newValue)
	{
		if (!newValue && GameUI.instance.IsContextTarget(this))
			GameUI.instance.ConfigureDefaultContextButton ();
	}
	
    public bool AgentCanEnter(Agent a) {
		// When the timer is empty every agent is rejected, and that also stops the trigger
		// handlers from changing the button. Otherwise only the player qualifies.
		if (timeRemainingTimer.percentTimeRemaining <= 0f) return false;
		
		if(a == null) {
			return false;
		}
		
		if(a.agentType == Agent.AgentType.Player) {
			return true;
		}
		return false;
	}
	public void OnTriggerEnter(Collider other) {
		if (!on) return;
		Agent a = other.GetComponent<Agent>();
		if (!AgentCanEnter(a)) return;
		if (a.agentType == Agent.AgentType.Player) {
			if(a.hidingPlace == this) {
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.Unhide, this);
			} else {
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.Hide,this);
			}
		}
	}
	public void OnTriggerExit(Collider other) {
		if (!on) return;
		Agent a = other.GetComponent<Agent>();
		if (!AgentCanEnter(a)) return;
		if (a.agentType == Agent.AgentType.Player) {
			// A player hiding here keeps the Unhide button even after leaving the trigger volume.
			if (hidingAgent != null && hidingAgent.agentType == Agent.AgentType.Player) return;
			if (GameUI.instance.IsContextTarget(this))
				GameUI.instance.ConfigureDefaultContextButton ();
		}
	}
}
