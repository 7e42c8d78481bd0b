/*
 * Lets the player enter one spot and come out at its linked warpTo spot through taps on the
 * context button. A tap on an empty spot runs the entry cutscene. When that cutscene ends, the
 * agent's mesh is hidden, the agent and orbit camera move to the target's entry point, and the
 * target runs its exit cutscene, which shows the agent again. warpAgent and the agent's warpSpot
 * link agent and spot during a warp, and doingCutscene blocks taps until a cutscene finishes. The
 * spot also registers with the stage influence map and weighs 0.1 while on.
 */
using System;
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityWarpSpot")]
public class EntityWarpSpot : Entity, IAgentInteractTarget, IInfluenceMapPropagator {

	public GameObject[] warpDoor;
	public Transform[] warpDoorFullOpen;
	public Transform[] warpDoorFullShut;
	
	public Transform warpCameraInitialTarget;

	public Transform warpCameraFullOpen;
	public Transform warpCameraFullShut;
  private const float camToEntryAnimCameraTransformTime = 0.3f;
  private const float camToInsideCameraTransformTime = 0.3f;

  public Transform entryTransform;
  public Transform entryAnimCameraTransform;

  public string entryAnimName;
  public float entryAnimSpeed = 1.0f;
  public string entrySoundName = "EnterDumpster";

  public string exitAnimName;
  public float exitAnimSpeed = -1.0f;
  public string exitSoundName = "ExitDumpster";

	public EntityWarpSpot warpTo;
  public Action[] triggerOnAgentEntered;
  public Action[] triggerOnAgentExited;

  private bool doingCutscene;
  
  private float percentOpen;
	
	[HideInInspector]
	public Agent warpAgent;
  private GraphPoint_InfluenceMap influenceMapPos;

  public GraphPoint_InfluenceMap influenceMapPosition { get { return influenceMapPos; } }
  public float influenceMapValue { get { return on ? 0.1f : 0f; } }

  #region MonoBehaviour

  protected override void Awake() {
		base.Awake();

    NavMeshHit navHit;
    // Moves the entry point onto the nav mesh if a point lies within 5 units, so agents leaving
    // here can resume navigation there; otherwise it stays put.
    if (NavMesh.SamplePosition(entryTransform.position, out navHit, 5f, -1)) {
      entryTransform.position = navHit.position;
    }

		// Doors start fully shut.
		SetDoorOpenPercent(0);

    influenceMapPos = Stage.instance.influenceMap.GetPosition(this.transform.position);
    Stage.instance.influenceMap.RegisterPropagator(this);
  }

  #endregion


  #region Enter/Exit

  public void OnUIButtonTap(Agent sender)
	{
		if(!on || sender == null)
			return;
    
    if (doingCutscene)
      return;

		if(sender.agentType == Agent.AgentType.Player)
		{
			// A player tap is recorded as hiding even when the tap is then refused.
			Stage.instance.didPlayerHide = true;
		}

		// if this warpSpot already has a warpAgent,
		// then the warpAgent might leave via this same
		// warpSpot.
		if(warpAgent != null)
		{
			// if the tapper was already the warp agent, then they
			// were going to exit so just exit.
			if(warpAgent == sender)
			{
        doingCutscene = true;
        // warpAgent equals the sender here, so a non-player sender is switched off.
        if (sender.agentType != Agent.AgentType.Player)
          sender.on = warpAgent == null;

				ExitWarp(sender);
			}else{
				// Any other agent is refused while the spot is occupied.
				return;
			}
		}
		else
		{
      doingCutscene = true;
      // warpAgent is null here, so a non-player sender is switched on.
      if (sender.agentType != Agent.AgentType.Player)
        sender.on = warpAgent == null;

			EnterWarp(sender);
		}
	}
	
	#region Update

  private void Update()
  {
  }

	#endregion
	
	#region Exit Warp

  private void ExitWarp(Agent agent)
  {
    // Unlinks both sides before moving the agent to this spot's entry point.
    warpAgent.warpSpot = null;
    warpAgent = null;

    Transform at = agent.transform;
    at.position = entryTransform.position;
    at.rotation = entryTransform.rotation;

    // Navigation resumes at the entry point that Awake moved onto the nav mesh.
    agent.navAgent.enabled = true;

    CutsceneController.NewCustscene<WarpSpotExitCutsceneController>(() =>
    {
      agent.animation.Play(agent.standingClip.name);
      doingCutscene = false;
      agent.HideMesh(false);
      foreach (Action action in triggerOnAgentExited)
      {
        action.Act(agent);
      }
    })
      .Do(agent, this, camToEntryAnimCameraTransformTime, camToInsideCameraTransformTime);
  }
	
	#endregion
	
	#region Enter Warp

  private void EnterWarp(Agent agent)
  {
    warpAgent = agent;
    warpAgent.warpSpot = this;
    percentOpen = 0;
    // Navigation stays off from here until the exit at the target spot turns it back on.
    agent.navAgent.enabled = false;

    agent.animation.Play(agent.standingClip.name);

    CutsceneController.NewCustscene<WarpSpotEntryCutsceneController>(() =>
    {
      agent.HideMesh(true);
      doingCutscene = false;
      percentOpen = 0;

      foreach (Action action in triggerOnAgentEntered)
      {
        action.Act(agent);
      }

      // The agent is moved while its mesh is hidden, so the jump to the target spot is not seen.
      agent.transform.position = warpTo.entryTransform.position;
      agent.transform.rotation = warpTo.entryTransform.rotation;

      KGFOrbitCam orbitCam = Stage.instance.playerCameraGroup.GetComponent<KGFOrbitCam>();
      if (orbitCam)
        orbitCam.SetCurrentPosition(warpTo.entryTransform.position);

      // The link to warpTo lasts only briefly, because its ExitWarp clears it at once.
      warpTo.warpAgent = agent;
      this.warpAgent = null;
      agent.warpSpot = warpTo;
      warpTo.ExitWarp(agent);
    })
      .Do(agent, this, camToEntryAnimCameraTransformTime, camToInsideCameraTransformTime);
  }

	#endregion
	
	#region Doors

	/// <summary>
	/// Gets the door open percent.
	/// </summary>
	/// <returns>The door open percent.</returns>
	public float GetPercentOpen()
	{
		return percentOpen;
	}

	/// <summary>
	/// use this to animate the door
	/// </summary>
	/// <param name="p">Percent open.</param>
	public void SetDoorOpenPercent(float p)
	{
		percentOpen = p;

		for(int i = 0; i < warpDoor.Length; i++)
		{
			Transform xf = warpDoor[i].transform;
			// p runs from 0 for shut to 1 for open, and door i blends between its own shut and
			// open rotations, so 0.5 sits halfway; the three door arrays are matched by index.
			xf.localRotation = Quaternion.Lerp(warpDoorFullShut[i].localRotation, warpDoorFullOpen[i].localRotation, p);
		}
	}
	
	#endregion
	
  #endregion

  #region IAgentInteractTarget

  public void OnUIButtonHolding(Agent sender)
  {
  }
  #endregion

	protected override void OnValueChanged(bool newValue)
	{
		if(!newValue && GameUI.instance.IsContextTarget(this))
		{
			GameUI.instance.ConfigureDefaultContextButton();
		}
	}
	
	#region Trigger

	public bool AgentCanEnter(Agent a)
	{
		if(a == null)
			return false;
		
		// A spot without a target never offers entry.
		if(warpTo == null)
			return false;
		
		if(a.agentType == Agent.AgentType.Player)
			return true;
		
		return false;
	}

	public void OnTriggerEnter(Collider other)
	{
		if(!on)
			return;

    Agent a = other.GetComponent<Agent>();

		if(!AgentCanEnter(a))
			return;

		
		if(a.agentType == Agent.AgentType.Player)
		{
			// we only want to show the exit button if the player tapped the ENTER button.
			// if they have triggered this entity, but did not click the enter button, then they are just
			// standing next to this trigger -- they are not actually hiding, so don't show the exit button!
			if(a.warpSpot == this)
			{
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.None, this);
			}else{
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.Interact, this);
			}
		}
	}
	
	public void OnTriggerExit(Collider other)
	{
		if(!on)
			return;

    Agent a = other.GetComponent<Agent>();

		if(!AgentCanEnter(a))
			return;

		
		if(a.agentType == Agent.AgentType.Player)
		{
			// While the player is inside this spot, leaving its collider keeps the current button.
			if(warpAgent != null && warpAgent.agentType == Agent.AgentType.Player)
			{
        return;
			}
			
			// The button is reset only if this spot owns it, so another target's button is left
			// alone.
			if(GameUI.instance.IsContextTarget(this))
			{
				GameUI.instance.ConfigureDefaultContextButton();
			}
		}
	}
	#endregion

}
