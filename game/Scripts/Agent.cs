using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Agent - all agent types will inherit from this class
/// </summary>
public class Agent : Entity
{
	/// <summary>
	/// Unknown is 0, so an enum value left unset reads as Unknown.
	/// </summary>
	public enum AgentType
	{
		Unknown = 0,	// unsure of type ...
		Player,			// player character
		NPC,			// standard npc character
		Hunter,
		Runner		
	};
	
	public enum SpeedLevel
	{
		walk = 0,
		run,
		sprint,
	}
	
	/// <summary>
	/// Gets a value indicating whether this is a special participating agent type.
	/// </summary>
	/// <returns><c>true</c> if this instance is participating type; otherwise, <c>false</c>.</returns>
	public bool IsParticipatingType()
	{
		// Hunters, runners and players count as participating, so only they get smoothed velocity
		// tracking in LateUpdate; NPC and Unknown do not.
		return (	agentType == AgentType.Hunter || 
					agentType == AgentType.Player ||
					agentType == AgentType.Runner);
	}

	// global store agents
	static List<Agent> allAgents = new List<Agent>(20);
	/// <summary>
	/// The hunter and runner lists mirror entries in allAgents; Awake adds each agent to allAgents
	/// and to at most one of these.
	/// </summary>
	static List<Agent> allHunters = new List<Agent>(10);
	static List<Agent> allRunners = new List<Agent>(10);
	 
	/// <summary>
	/// Resets the internal cache of Agent instances. Should be used when starting a new round, to clean 
	/// up instances as they're created and destryoed. Safe as long as true Agent destruction is not 
	/// performed (most of our Agents just "Despawn", they live on in cache).
	/// </summary>
	public static void ResetAgentReferenceCache()
	{
		// Nothing re-registers agents that already exist, since registration happens only in
		// Awake; after a clear, only agents whose Awake runs later are listed again.
		allAgents.Clear();
		allHunters.Clear();
		allRunners.Clear();
	}

	/// <summary>
	/// Find the AgentNPC with the specified guid.
	/// </summary>
	/// <returns>The AgentNPC or null if not found.</returns>
	/// <param name="guid">The string GUID to search for.</param>
	public static Agent AgentWithGUID(string guid)
	{
		// search list for match
		foreach (Agent agent in allAgents)
			if (agent.GUID == guid)
				return agent;

		// didn't find it!
		return null;
	}

	/// <summary>
	/// Gets all agents of the specific type.
	/// </summary>
	/// <returns>A list of agents.</returns>
	public static IList<Agent> GetAllAgents()
	{
		// The read-only wrapper shows the live list, so later registrations or a reset appear in
		// it.
		return allAgents.AsReadOnly();
	}

	/// <summary>
	/// Gets all hunters that are not despawned
	/// </summary>
	/// <returns>The active hunters count.</returns>
	public static int GetActiveHuntersCount() 
	{
		int hunters = 0;
		foreach(Agent agent in allHunters)
		{
			// A hunter counts only when it is both alive and released; hunters still held by their
			// spawner are left out.
			if(!agent.IsDead && agent.wasReleasedFromSpawner)
				hunters++;
		}
		return hunters;
	}
		
	/// <summary>
	/// Gets all agents of the specific type.
	/// </summary>
	/// <returns>A list of agents.</returns>
	/// <param name="typeOfAgent">Type of agent.</param>
	public static IList<Agent> GetAllAgents(AgentType typeOfAgent)
	{
		// return matching type, or new list
		if(typeOfAgent == AgentType.Runner)
			return allRunners.AsReadOnly();
		// Runner and hunter results are live views of the cached lists; any other type gets a
		// fresh snapshot that later registrations will not change.
		if(typeOfAgent == AgentType.Hunter)
			return allHunters.AsReadOnly();
			
		// other type -- not cached currently
		List<Agent> result = new List<Agent>();
		
		// find each of specific type
		foreach (Agent agent in allAgents)
		{
			if (agent.agentType == typeOfAgent)
				result.Add(agent);
		}

		// return result
		return result.AsReadOnly();
	}

	/// <summary>
	/// The waypoint graph used by this agent type.
	/// </summary>
	protected EntityGraph_InfluenceMap searchGraph
	{
		// Every agent shares the stage's single influence map, so search buffers are sized from
		// that map.
		get { return Stage.instance.influenceMap; }
	}

	/// <summary>
	/// Called when Navmesh Layers are disabled ...
	/// </summary>
	public virtual void OnNavmeshLayerDisabled()
	{
		// current position may now be invalid on the navmesh
		if (navAgent != null && navAgent.enabled)
		{
			Debug.Log("OnNavmeshLayerDisabled() called PathStatus: " + navAgent.pathStatus);
			// The nav mesh is sampled using only this agent's walkable layers, with a 150-unit
			// search radius.
			PlaceAgentOnNavMesh(false, 150);
		}
	}


	/// <summary>
	/// Which type of agent this is. Base class (unknown type) returns AgentType.Unknown.
	/// </summary>
	public virtual AgentType agentType
	{
		get
		{
			// Subclasses override this; Awake reads it for list registration, so it must not
			// depend on state set after Awake.
			return AgentType.Unknown;
		}
	}

	/// <summary>
	/// Can this agent acquire items / weapons?
	/// </summary>
	/// <value><c>true</c> if can acquire objects; otherwise, <c>false</c>.</value>
	public virtual bool canAcquireObjects
	{
		get { return false; }
	}

	/// <summary>
	/// Tries to acquire the given item.
	/// </summary>
	/// <returns><c>true</c> if item was acquired; <c>false</c> otherwise.</returns>
	/// <param name="item">Item to acquire.</param>
	public virtual bool TryAcquireItem(EntityAcquirableObject item)
	{
		return false;
	}

	/// <summary>
	/// Is this agent dead?
	/// </summary>
	/// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
	public virtual bool IsDead
	{
		get { return false; }
		// The setter does nothing here; subclasses that track death override both accessors.
		set { }
	}

	/// <summary>
	/// The agent's current weapon
	/// </summary>
	/// <value>The current weapon in hand.</value>
	public virtual EntityAcquirableObject currentWeaponInHand 
	{
		get { return _currentWeaponInHand; }
		set { _currentWeaponInHand = value; }
	}

	/// <summary>
	/// Override and return true to get max sprint even when _canSprint = false (typically combat mode behavior)
	/// </summary>
	/// <value><c>true</c> if effects unlimited energy; otherwise, <c>false</c>.</value>
	protected bool effectsUnlimitedEnergy { get; set; }

	/// <summary>
	/// Whether this agent has been released from its spawner
	/// </summary>
	public bool wasReleasedFromSpawner;

	/// <summary>
	/// reference object for the camera used to determine if agent is visible
	/// </summary>
	public Camera viewFrustumCamera = null;
	
	/// <summary>
	/// public facing navigation agent so can be adjusted from other scripts
	/// </summary>
	public NavMeshAgent navAgent = null;
		
	/// <summary>
	/// Animation clips
	/// </summary>
	public AnimationClip talkingClip = null;
    public AnimationClip standingClip = null;
    public AnimationClip walkingClip = null;
	public AnimationClip runningClip = null;
	public AnimationClip standingWithWeaponClip = null;
	public AnimationClip walkingWithWeaponClip = null;
	public AnimationClip runningWithWeaponClip = null;
    		
	/// <summary>
	/// Footstep sounds
	/// </summary>
	public AudioClip footstepSoundL = null;
	public AudioClip footstepSoundR = null;
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Agent"/> was placed on nav mesh.
	/// </summary>
	/// <value><c>true</c> if was placed on nav mesh; otherwise, <c>false</c>.</value>
	public bool wasPlacedOnNavMesh
	{get{return navAgent.enabled && _wasPlacedOnNavMesh;}}

	/// <summary>
	/// Moves the agent to the nearest position on the nav mesh.
	/// </summary>
	/// <param name="allLayersAllowed">If set to <c>true</c>, any nav mesh layer may be used.</param>
	/// <param name="maxDist">Maximum search distance.</param>
	public void PlaceAgentOnNavMesh(bool allLayersAllowed = true, float maxDist = 50)
	{
		if (!navAgent.enabled)
			return;

		Vector3 position = transform.position;
		NavMeshHit hit;
		// An area mask of -1 sets every bit, so any nav mesh layer may be used.
		if (NavMesh.SamplePosition(position, out hit, maxDist, allLayersAllowed ? -1 : navAgent.walkableMask))
		{
			// Warp is used to move the agent, so the move does not follow a path.
			_wasPlacedOnNavMesh = true;
			navAgent.Warp(hit.position);
			navAgent.enabled = true;
		}
	}

	/// <summary>
	/// Can this agent visit the given graph point?
	/// </summary>
	/// <returns><c>true</c> if the point's layer is walkable for this agent; otherwise, <c>false</c>.</returns>
	/// <param name="graphPoint">The graph point.</param>
	public bool CanVisit(GraphPoint_InfluenceMap graphPoint)
	{
		// A layer of -1 marks a point that every agent may visit.
		if (graphPoint.layer == -1)
			return true;

		// Example: layer 3 gives bit 8, and the point is visitable only if the walkable mask has
		// bit 3 set.
		int layerBit = 1 << graphPoint.layer;
		return (layerBit & navAgent.walkableMask) == layerBit;
	}

	/// <summary>
	/// Can this agent traverse the given graph edge?
	/// </summary>
	/// <returns><c>true</c> if the edge's destination can be visited; otherwise, <c>false</c>.</returns>
	/// <param name="graphEdge">The graph edge.</param>
	public bool CanTraverse(GraphEdge_InfluenceMap graphEdge)
	{
		// If the destination is not a GraphPoint_InfluenceMap, the cast gives null and CanVisit
		// throws when it reads the layer.
		return CanVisit(graphEdge.destination as GraphPoint_InfluenceMap);
	}
	
	/// <summary>
	///Current hiding location for hiding            
	/// Marked Virtual so derived class can override
	/// </summary>
	protected EntityHidingPlace _hidingPlace = null;
	public virtual EntityHidingPlace hidingPlace
	{
		get { return _hidingPlace; }
		set { _hidingPlace = value; }
	}
	
	/// <summary>
	/// Current warp location we're at             
	/// Marked Virtual so derived class can override
	/// </summary>
	protected EntityWarpSpot _warpSpot = null;
	public virtual EntityWarpSpot warpSpot
	{
		get { return _warpSpot; }
		set { _warpSpot = value; }
	}

	/// <summary>
	/// The walking speed.
	/// </summary>
	/// <value>The walk speed.</value>
	protected virtual float walkSpeed
	{ get { return 1f; } }

	/// <summary>
	/// The running speed.
	/// </summary>
	/// <value>The run speed.</value>
	protected virtual float runSpeed
	{ get { return 3f; } }

	/// <summary>
	/// The sprinting speed.
	/// </summary>
	/// <value>The sprint speed.</value>
	protected virtual float sprintSpeed
	{ get { return 6f; } }

	/// <summary>
	/// Should an agent be allowed to sprint while using a navmesh 
	///   mid traversal link? If false, agent will revert to running
	///   while traversing a link
	/// </summary>
	/// <value><c>true</c> if allow mid bar sprint; otherwise, <c>false</c>.</value>
	protected virtual bool allowMidBarSprint
	{ get { return false; } }

	/// <summary>
	/// Gets a value indicating whether this instance is sprinting.
	/// </summary>
	/// <value><c>true</c> if this instance is sprinting; otherwise, <c>false</c>.</value>
	public bool isSprinting
	{ get { return _speedLvl == SpeedLevel.sprint; } }
	
	/// <summary>
	/// The rate at which sprint power is lost, per second
	/// </summary>
	/// <value>The drain rate.</value>
	protected virtual float staminaDrainRate
	{ get { return 0.15f; } }
	
	/// <summary>
	/// The rate at which sprint power refills, per second
	/// </summary>
	/// <value>The refill rate.</value>
	protected virtual float staminaRefillRate
	{ get { return 0.075f; } }

	/// <summary>
	/// Gets a value indicating whether this instance has unlimited energy drink effect.
	/// </summary>
	/// <value><c>true</c> if this instance has energy drink effect; otherwise, <c>false</c>.</value>
	public bool hasEnergyDrinkEffect
	{ get { return _staminaMaxTime > 0; } }

	/// <summary>
	/// Get the agent's current stamina, on 0f to 1f scale
	/// </summary>
	/// <value>The sprint power.</value>
	public float sprintPower
	{ get { return _sprintPower; } }
	
	/// <summary>
	/// Tell the agent to start sprinting. 
	/// </summary>
	void SprintStart()
	{
		// Entering sprint clears _canSprint. Later calls then skip both branches while already
		// sprinting, so the sprint keeps going until SprintUpdate drains the power.
		if (_canSprint || allowMidBarSprint)
		{
			if (_speedLvl != SpeedLevel.sprint)
			{
				// only change to the sprint animation if not running
				_speedLvl = SpeedLevel.sprint;
				_canSprint = false;
			}
			// Begin/continue sprinting
			if (navAgent.speed != sprintSpeed)
				navAgent.speed = sprintSpeed;
		}
		else if (!_canSprint && !this.isSprinting)
		{
			// if they used up their energy, set to the running animation
			// until energy is regenerated
			_speedLvl = SpeedLevel.run;
			// When stamina has not refilled, a sprint request gives a run at run speed.
			if (navAgent.speed != runSpeed)
				navAgent.speed = runSpeed;
		}
	}

	/// <summary>
	/// Start Running. 
	/// </summary>
	void RunStart()
	{
		// we are currently not sprinting
		if(_speedLvl != SpeedLevel.run)
		{
			// only change to the running animation if not sprinting
			_speedLvl = SpeedLevel.run;
			// Any change of level blocks sprinting until SprintUpdate sees full power again.
			_canSprint = false;
		}
		if(navAgent.speed != runSpeed)
			navAgent.speed = runSpeed;
	}
			
	/// <summary>
	/// Start Walking
	/// </summary>
	void WalkStart()
	{
		if(_speedLvl != SpeedLevel.walk)
		{
			// only change to the walking animation if not sprinting
			_speedLvl = SpeedLevel.walk;
			_canSprint = false;
		}

		if(navAgent.speed != walkSpeed)
			navAgent.speed = walkSpeed;
	}

	/// <summary>
	/// Energy drink effects override any requested speed until they expire.
	/// </summary>
	public virtual void SetSpeed(SpeedLevel newSpeed)
	{
		// if they have unlimited energy, we shouldn't change their speed
		if (hasEnergyDrinkEffect) return;

		if (newSpeed == SpeedLevel.sprint)
			SprintStart();
		else if (newSpeed == SpeedLevel.run)
			RunStart();
		else
			WalkStart();
	}
	
	// remaining time of unlimited stamina from an energy drink
	protected float _staminaMaxTime = 0f;
	public virtual void OnEnergyDrink(float newStaminaMaxTime)
	{
		// Stamina is refilled even when zero time is passed, and in that case no timed effect
		// starts.
		RefillStamina();
		
		// New time should always take effect, so longer time vials can overwrite shorter.
		// But, if they're currently running out of a longer vial, shorter vial shouldn't change that!
		// Special Note: If 0 was passed, we're still "refilling stamina" but no maxTimeLimit actually takes effect!
		_staminaMaxTime = Mathf.Max(newStaminaMaxTime, _staminaMaxTime);
	}
	
	// Refill stamina to full
	public void RefillStamina()
	{
		// set back to full
		_sprintPower = 1;
	}
	
	/// <summary>
	/// This is called once, on the frame the energy drink timer reaches zero or below.
	/// </summary>
	protected virtual void OnEnergyDrinkFinish()
	{}

	/// <summary>
	/// Updates the Sprint status. Should be handled on Update().
	/// </summary>
	public void SprintUpdate()
	{
		// Handle MaxSprint status like Energy Drinks, if they're in effect
		if(hasEnergyDrinkEffect)
		{
			// Decrement time if they have a Window, otherwise no limit
			if(!effectsUnlimitedEnergy)
				_staminaMaxTime -= Time.deltaTime;
				
			// While the effect lasts, speed is forced to sprint speed, but _speedLvl is not
			// changed.
			if (navAgent.speed != sprintSpeed)
				navAgent.speed = sprintSpeed;
			
			// The timer was just decremented, so this catches the frame on which it ran out.
			if (!hasEnergyDrinkEffect)
				OnEnergyDrinkFinish();
			return;
		}
		// if they're currently sprinting normal-speed, drain their power
		if (isSprinting)
		{
			// Drain is 0.15 per second by default, so a full bar lasts about 6.7 seconds of
			// sprinting.
			if (_sprintPower > 0)
				_sprintPower -= staminaDrainRate * Time.deltaTime;
			// if they can no longer sprint, revert to a run
			else
				SetSpeed(SpeedLevel.run);
		}
		// if they're not sprinting, recharge some energy
		else if (_sprintPower < 1)
			_sprintPower += staminaRefillRate * Time.deltaTime;
		
		// Sprinting is allowed again only at full power. At the default refill rate of 0.075 per
		// second, that takes about 13.3 seconds from empty.
		if (_sprintPower >= 1) _canSprint = true;
	}
	
	/// <summary>
	/// Gets the stealth.
	/// </summary>
	/// <returns>The stealth.</returns>
	public virtual float GetStealth()
	{
		// Only a smoothed value of exactly zero or below counts as still, such as right after the
		// NaN reset.
		if (_lastVelocitySqrMagnitude <= 0) {
			// not moving or very tiny velocity - very stealthy
			return 40f;
		}
		
		// walking or running around -- less stealthy
		return 20f;
	}
	 
	/// <summary>
	/// Hides the mesh. Can work partially by hiding children. Can be overridden by derived classes.
	/// </summary>
	/// <param name="val">If set to <c>true</c> val.</param>
	public virtual void HideMesh(bool val)
	{
		// hide all children of this object
		foreach (Transform child in transform)
			child.gameObject.SetActive(!val);
	}

	/// <summary>
	/// Call this when despawning an Agent. Derived classes may play well by De-spawning others,
	///	though calling base.Release() at the end for simplicity.
	/// </summary>
	public virtual void Release()
	{
		// nothing to do on self
	}

	/// <summary>
	/// Call this when destroying an Agent. Derived classes may play well by destroying others,
	///	though calling base.Catch() at the end for simplicity.
	/// </summary>
	public virtual void Catch()
	{
		// nothing to do on self
	}

	/// <summary>
	/// Call this when deactivating an Agent. Derived classes may play well by deactivating others,
	///	though calling base.Despawn() at the end for simplicity.
	/// </summary>
	/// <remarks>
	/// Multiple Agents may share a reference to the same child Entity. Each Agent should be able to "deactivate" its child
	///	Entities aggressively without looking at wider scope.
	/// </remarks>
	public virtual void Despawn()
	{
		// Despawn only deactivates the object. The agent stays in the static lists, and the lists
		// are emptied only by ResetAgentReferenceCache.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Begin a graph search episode, initializing arrays if necessary. Call before calling NewSearchLink() or 
	/// using the open and closed lists.
	/// </summary>
	protected void BeginGraphSearch()
	{
		// Buffers are created once per agent and reused; each holds one entry per graph point plus
		// one.
		if (searchLinks == null) 
			searchLinks = new ListReusabeObjects<SearchLink>(searchGraph.points.Length + 1, 
			                                                 delegate() {return new SearchLink();} );
		if (closed == null)
			closed = new ListNonGeneric(searchGraph.points.Length + 1);
		if (open == null)
			open = new ListNonGeneric(searchGraph.points.Length + 1);
		
		// Clearing on every begin means results from an earlier search never leak into a new one.
		closed.Clear();
		open.Clear();
		searchLinks.RetireAllObjects();
	}
	
	/// <summary>
	/// End a graph search episode, freeing resources if using garbage collection
	/// </summary>
	protected void FinishGraphSearch()
	{
		closed.Clear();
		open.Clear();
		searchLinks.RetireAllObjects();
	}
	   
	/// <summary>
	/// Centralize creation of SearchLinks so that it's easier to expand this tool
	/// The created search link is sued to test for possible movement points. If the test
	/// is successful, then MoveTo() is called with the destination point.
	/// </summary>
	/// <returns>The search link with default values.</returns>
	/// <param name="point">The graph point involved.</param>
	/// <param name="parent">The preceeding SearchLink, or null if it's the first in a path.</param>
	/// <param name="cost">The cost incurred moving to point.</param>
	protected SearchLink NewSearchLink(GraphPoint point, SearchLink parent, float cost)
	{
		// Links come from a reusable pool and are valid only until the next begin or finish
		// retires them.
		SearchLink link = searchLinks.NewReusableObject();
		link.data = point as GraphPoint_InfluenceMap;
		link.parent = parent;
		// Cost and safety add up along the parent chain. Example: a parent with cost 5 and safety
		// 2, plus step cost 3 and influence 1, gives cost 8, safety 3, and one more hop.
		link.linkLength = parent == null ? 0 : parent.linkLength + 1;
		link.dataIx = searchGraph.GetIxOfPoint(point);
		link.cost = parent == null ? cost : parent.cost + cost;
		// A point that is not a GraphPoint_InfluenceMap gives null here, and reading influence
		// then throws.
		link.safety = parent == null ? (point as GraphPoint_InfluenceMap).influence
			: (parent.safety + (point as GraphPoint_InfluenceMap).influence);
		return link;
	}
	
	/// <summary>
	/// Return true if the open list contains a point.
	/// </summary>
	/// <returns><c>true</c>, if open list contains a specified point, <c>false</c> otherwise.</returns>
	/// <param name="pt">The point of interest.</param>
	protected bool OpenContains(GraphPoint pt)
	{
		// This is a linear scan that compares by reference on the stored point.
		for (int ix = 0; ix < open.Count; ix++) {
			SearchLink link = (SearchLink)open[ix];
			if (link.data == pt)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Return true if the closed list contains the point.
	/// </summary>
	/// <returns><c>true</c>, if closed list contains a specified point, <c>false</c> otherwise.</returns>
	/// <param name="pt">The point of interest.</param>
	protected bool ClosedContains(GraphPoint pt)
	{
		for (int ix = 0; ix < closed.Count; ix++) {
			SearchLink link = (SearchLink)closed[ix];
			if (link.data == pt)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Plays the footstep sound in animation.
	/// </summary>
	public void PlayFootstepSoundMA()
	{
		PlayFootstepSound();
	}
	
	/// <summary>
	/// Plays the footstep sound. Alternates as agent walks around.
	/// </summary>
	bool playLeftFootstep = false;
	/// <summary>
	/// The flag flips before playing, so the first step uses the left clip.
	/// </summary>
	public void PlayFootstepSound()
	{
		// Add an audio component if necessary
		if (gameObject.audio == null)
			gameObject.AddComponent(typeof(AudioSource));
		
		// Don't play sound if audio is muted
		if (AudioManager.instance != null && AudioManager.instance.audio.mute) return;
		
		// switch which sound we play
		playLeftFootstep = !playLeftFootstep;
		// PlayOneShot lets overlapping steps finish instead of cutting each other off.
		gameObject.audio.PlayOneShot(playLeftFootstep ? footstepSoundL : footstepSoundR);
	}
	
	/// <summary>
	/// Action to take on entering a hiding place. Called from animation clip.
	/// </summary>
	public void PlayEnterHidingSound()
	{
		// With no hiding place set, no sound plays.
		if (hidingPlace != null)
			AudioManager.OneShot(hidingPlace.entrySoundName);
	}

	/// <summary>
	/// Action to take on exiting a hiding place. Called from animation clip.
	/// </summary>
	public void PlayExitHidingSound()
	{
		if (hidingPlace != null)
			AudioManager.OneShot(hidingPlace.exitSoundName);
	}
	
	/// <summary>
	/// Faces the position.
	/// </summary>
	/// <param name="position">Position.</param>
	public void FacePosition(Vector3 position)
	{
		// Nothing happens when the stage has no player camera group.
		if (Stage.instance.playerCameraGroup != null)
		{
			// Only yaw is replaced; the current pitch and roll are kept.
			Vector3 euler = transform.rotation.eulerAngles;
			euler.y = Quaternion.LookRotation(position - transform.position, Vector3.up).eulerAngles.y;
			transform.rotation = Quaternion.Euler(euler);
		}
	}
	
	/// <summary>
	/// Faces the player cameras.
	/// </summary>
	public void FacePlayerCameras()
	{
		if (Stage.instance.playerCameraGroup != null)
			FacePosition(Stage.instance.playerCameraGroup.transform.position);
	}
	 
	/// <summary>
	/// viewFrustumCamera must be assigned; the frustum is taken from it, not from the main camera.
	/// </summary>
	public bool IsAgentVisible(Agent otherAgent, bool testNavMesh = true)
    {
		// test whether or not other agent is within our view frustum
		Plane[] frustum = GeometryUtility.CalculateFrustumPlanes(viewFrustumCamera);
		// The target is tested as a box 0.5 wide, 1 tall and 0.5 deep, centred on its position.
		if (GeometryUtility.TestPlanesAABB(
				frustum, new Bounds(otherAgent.transform.position, new Vector3(.5f, 1f, .5f))))
		{
			if (testNavMesh)
			{ 
				// test whether or not path to them is obstructed
				NavMeshHit hitInfo;
				// A nav mesh raycast returns true when it hits an edge, so the view counts as
				// clear only when nothing is hit.
				if (!navAgent.Raycast(otherAgent.transform.position, out hitInfo))
					return true;
			}
			else 
			{	// don't test Nav Mesh, just test Physics. This only works for a straight 
				// line, so treat nearer walls as occluding!
				float toTargetDist = Vector3.Distance(viewFrustumCamera.transform.position, 
				                                      otherAgent.transform.position);
				Ray viewRay = new Ray(viewFrustumCamera.transform.position, 
				                      otherAgent.transform.position - viewFrustumCamera.transform.position);
				RaycastHit outHit;
				// Only colliders on the Default layer can block the view, up to the camera's far
				// clip distance.
				if (Physics.Raycast(viewRay, out outHit, viewFrustumCamera.farClipPlane, (1 << LayerMask.NameToLayer("Default"))))
				{	// hit something, check whether it is nearer than the target
					// A hit beyond the target's distance lies behind it, so the view is still
					// clear.
					if (outHit.distance > toTargetDist)	// nothing between us
						return true;
					else
						return false;		// something between us
				}
				else
					return true;			// did not hit anything at all, so obviously visibile
			}
		}
				
		// Targets outside the frustum are never visible, whatever is between.
		return false;
	}

	/// <summary>
	/// Late update. Records the smoothed velocity of participating agents.
	/// </summary>
    void LateUpdate()
    {
		// update recorded velocity if this is a participating agent
		if (IsParticipatingType() && !IsDead)
		{
			// exponentially smooth the velocity sqrmagnitude using lastVelocitySqrMagnitude data
			_lastVelocitySqrMagnitude = (_lastVelocitySqrMagnitude + 
				(Vector3.SqrMagnitude(transform.position - lastPos) / Time.deltaTime))/2;
			
			// special case: lastVelocity can be NaN if time has not passed
			//  return 0
			if(Single.IsNaN(_lastVelocitySqrMagnitude))
				_lastVelocitySqrMagnitude = 0.0f;
			
			// rotate referenced positions
			lastPos = transform.position;
		}
    }

	/// <summary>
	/// Awake this instance. Called by Unity in Awake() before Start()
	/// </summary>
	protected override void Awake()
	{
		// Base setup runs first; the GUID used by save keys and lookups is presumably set there.
		base.Awake();

		// save a reference to this object, for global iteration
		allAgents.Add(this);

		// save a reference in type-specific global iteration
		if (agentType == AgentType.Hunter)
			allHunters.Add(this);
		else if (agentType == AgentType.Runner)
			allRunners.Add(this);
			
		// no last position pusher!
		lastPos = transform.position;

		// A NavMeshAgent assigned in the inspector takes priority over the one found on the
		// object.
		if (navAgent == null)
			navAgent = gameObject.GetComponent<NavMeshAgent>();

		// force our layer to layer 9
		if (gameObject.layer != 9)
			gameObject.layer = 9;
		
	}

	/// <summary>
	/// Whether this character is male
	/// </summary>
	public bool isMale = false;
	
	/// <summary>
	/// The name of this character - class name should be defined by object in scene
	/// </summary>
	public string characterName = "Name Never Defined";

	/// <summary>
	/// Flag whether this character has been placed on the NavMesh
	/// </summary>
	protected bool _wasPlacedOnNavMesh = false;
	
	/// <summary>
	/// The current weapon the Agent has in his/her hand
	/// </summary>
	protected EntityAcquirableObject _currentWeaponInHand;
	
	/// <summary>
	/// Lasts the value of velocity
	/// </summary>
	protected float _lastVelocitySqrMagnitude = 0f;
	
	/// <summary>
	/// The agent's position on last update.
	/// </summary>
	Vector3 lastPos;

	/// <summary>
	/// Indicates the Speed an agent should be moving 
	/// </summary>
	protected SpeedLevel _speedLvl = SpeedLevel.walk;

	/// <summary>
	/// Flag whether this character is allowed to sprint
	/// </summary>
	protected bool _canSprint = true;
	
	/// <summary>
	/// Gets the sprint power.
	/// </summary>
	/// <value>The sprint power.</value>
	protected float _sprintPower = 1;
	
	/// <summary>
	/// Gets the velocity sqr magnitude.
	/// </summary>
	/// <returns>The velocity sqr magnitude.</returns>
	public float GetVelocitySqrMagnitude()
	{
		return _lastVelocitySqrMagnitude;
	}
	
	/// <summary>
	/// The graph search recorded information
	/// </summary>
	protected ListReusabeObjects<SearchLink> searchLinks = null;
	/// <summary>
	/// These hold SearchLink objects and are cast back on read.
	/// </summary>
	protected ListNonGeneric closed = null;
	protected ListNonGeneric open = null;

	/// <summary>
	/// Load Game Data From Persistent, Non-Unity, External Source
	/// </summary>
	/// <param name="es2reader">Stream to use for loading</param>
	protected override void LoadGameDataInternal(ES2Reader es2reader) 
	{
		// Every key is prefixed with this entity's GUID, so agents in the same file do not
		// collide.
		base.LoadGameDataInternal(es2reader);

		// Load our data
		isMale 						= es2reader.Read<bool>			(GUID + "IsMale");
		characterName 				= es2reader.Read<string>		(GUID + "CharacterName");
		string currWeaponGuid 		= es2reader.Read<string>		(GUID + "CurrentWeaponEntity");
		// An empty GUID leaves the current weapon reference unchanged; a GUID that is not an
		// acquirable object gives null.
		if(currWeaponGuid.Length > 0)
			_currentWeaponInHand 	= EntityWithGUID(currWeaponGuid) as EntityAcquirableObject;
		lastPos 					= es2reader.Read<Vector3>		(GUID + "lastPos");
		// Load data that may not exist in old save files
		if(es2reader.TagExists(GUID + "SprintPower"))
			_sprintPower 			= es2reader.Read<float>			(GUID + "SprintPower");
		// For each optional tag, a missing tag leaves the field at its current value.
		if(es2reader.TagExists(GUID + "CanSprint"))
			_canSprint 				= es2reader.Read<bool>			(GUID + "CanSprint");
		if(es2reader.TagExists(GUID + "StaminaMaxTime"))
			_staminaMaxTime 		= es2reader.Read<float>			(GUID + "StaminaMaxTime");
		// Only sprint or not-sprint is stored, so a saved walk loads as run.
		if(es2reader.TagExists(GUID + "Sprinting"))
			_speedLvl 				= es2reader.Read<bool>			(GUID + "Sprinting") ? SpeedLevel.sprint : SpeedLevel.run;

		// These are likely outdated now, but leaving thm in anyway
		_lastVelocitySqrMagnitude 	= es2reader.Read<float>			(GUID + "lastVelocitySqrMagnitude");
		// These two tags are read without a check, so a file without them fails to load here.
		wasReleasedFromSpawner      = es2reader.Read<bool>          (GUID + "releasedFromSpawner");
	
		// Some extra flag setting for the nav agent we need to do after loading
		if (navAgent != null) {
			// When navAgent is null these values are skipped, although save always writes them,
			// with zeros when navAgent is null.
			navAgent.walkableMask   = es2reader.Read<int>  			(GUID + "navAgentWalkableMask");
			navAgent.speed          = es2reader.Read<float> 		(GUID + "navAgentSpeed");
		}

	}

	/// <summary>
	/// Save Game Data To Persistent, Non-Unity, External Source
	/// </summary>
	/// <param name="es2writer">Stream to use for saving.</param>
	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);

		// Tag names must match those in LoadGameDataInternal exactly; write order does not matter
		// because reads look up by tag.
		es2writer.Write	<bool>			(isMale, 									GUID + "IsMale");
		es2writer.Write	<string>		(characterName, 							GUID + "CharacterName");
		// An empty string marks no weapon, matching the length check on load.
		es2writer.Write	<string>		((_currentWeaponInHand == null) ? string.Empty: 
											_currentWeaponInHand.GUID,              GUID + "CurrentWeaponEntity");
		es2writer.Write	<float>			(_lastVelocitySqrMagnitude, 				GUID + "lastVelocitySqrMagnitude");
		es2writer.Write	<Vector3>		(lastPos, 									GUID + "lastPos");
        es2writer.Write	<bool>			(wasReleasedFromSpawner, 					GUID + "releasedFromSpawner");

		es2writer.Write	<int>			(navAgent == null ? 0 : navAgent.walkableMask, 	GUID + "navAgentWalkableMask");
		es2writer.Write	<float>			(navAgent == null ? 0f : navAgent.speed, 	GUID + "navAgentSpeed");

		es2writer.Write <float> 		(_sprintPower, 								GUID + "SprintPower");
		es2writer.Write <bool> 			(_canSprint, 								GUID + "CanSprint");
		
		// The speed level is reduced to one flag; walk and run both save as false.
		es2writer.Write <bool>		 	(_speedLvl == SpeedLevel.sprint,    		GUID + "Sprinting");
		es2writer.Write <float>			(_staminaMaxTime, 							GUID + "StaminaMaxTime");
	}
}
