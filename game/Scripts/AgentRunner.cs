/*
 * Steers a runner that flees hunters across an influence-map search graph under a Behave behaviour
 * tree, whose leaves are the Tick…Action and Tick…Decorator methods. Start snaps the agent onto
 * the nav mesh, registers it as an influence propagator and builds the tree. CalculateNewPlan
 * searches outward from the runner's graph point, weighting edges by danger, and stores up to 15
 * waypoints in currentPath. TickContinueEscapePlanAction walks those waypoints and pushes each
 * reached one into searchPointHistory, which later searches penalize. Update ticks the tree and
 * matches animation speed to nav velocity, and the save methods persist the caught state, search
 * index, history and runner data ID.
 */
using UnityEngine;
using Behave.Runtime;

public class AgentRunner : Agent, IAgent, IInfluenceMapPropagator {
	private const int maxSearchPointHistory = 10;
	private const float walkAnimationRatio = 1.7f;
	private const float runAnimationRatio = 0.6f;
	private const float sprintAnimationRatio = 0.4f;
	private bool haveBeenCaught;
	protected Tree tree;
	/// <summary>
	/// Recently reached points, oldest at index 0 and newest in the last slot; CalculateNewPlan
	/// penalizes nodes by their slot index, so newer entries cost more.
	/// </summary>
	private GraphPoint_InfluenceMap[] searchPointHistory = new GraphPoint_InfluenceMap[maxSearchPointHistory];
	private int activeSearchPtIx;
	private Animation _animation;
	private string runnerDataID;
	private RunnerData runnerData;
	private float lastWeaponSpawnTime = -999f;
	/// <summary>
	/// Holds an item only during the spawn-and-equip step of TickTryUseItemAction, which is the one
	/// window in which TryAcquireItem accepts anything.
	/// </summary>
	private EntityAcquirableObject newlySpawnedItem;
	/// <summary>
	/// Set by TickAmNotLockedOnDecorator; while it is true, both plan actions try to throw a smoke
	/// bomb or oil can.
	/// </summary>
	private bool amLockedOn;


	public GameObject groupWeaponsPrefab;

	private GameObject instantiatedSkinnedMesh;

	public GameObject indicatorObject;

	private float lastTreeTick;

	public AgentRunner() : base() {
	}

	public override AgentType agentType {
		get { return AgentType.Runner; }
	}

	private GraphPoint_InfluenceMap activeSearchPoint {
		get { return (GraphPoint_InfluenceMap)searchGraph.points[activeSearchPtIx]; }
	}

	/// <summary>
	/// Without runner data the speeds fall back to 1, and the stamina rates fall back to the base
	/// Agent values.
	/// </summary>
	protected override float walkSpeed {
		get { return runnerData == null ? 1f : runnerData.walkSpeed; }
	}
	
	protected override float runSpeed {
		get { return runnerData == null ? 1f : runnerData.runSpeed; }
	}
	
	protected override float sprintSpeed {
		get { return runnerData == null ? 1f : runnerData.sprintSpeed; }
	}
	
	protected override float staminaDrainRate {
		get { return runnerData == null ? base.staminaDrainRate : runnerData.staminaDrainRate; }
	}
	
	protected override float staminaRefillRate {
		get { return runnerData == null ? base.staminaRefillRate : runnerData.staminaRefillRate; }
	}

	public void ResetBehavior() {
		on = false;

		try {
			navAgent.Stop();
		} catch {}
		tree.Reset();
		_animation.Play(standingClip.name);
	}

	public string GetLocalizedCapturedString() {
		if (runnerData != null) {
			return runnerData.GetRandomLocalizedCapturedPhrase(characterName);
		}
		return null;
	}

	public void SetRunnerData(string runnerID) {
		RunnerData runnerData = RunnerDatabase.Instance.GetEntity(runnerID);
		SetRunnerData(runnerData);
	}

	/// <summary>
	/// Null is ignored. Otherwise any previous mesh is destroyed and a new copy of the runner's
	/// mesh is parented at zero offset. A copy of groupWeaponsPrefab goes under that mesh with the
	/// prefab's own local transform, and _animation is re-bound to the new mesh.
	/// </summary>
	public void SetRunnerData(RunnerData runnerdata) {
		if (runnerdata == null) {
			return;
		}
		this.runnerData = runnerdata;
		this.runnerDataID = runnerdata.id;
		isMale = runnerData.isMale;

		if (instantiatedSkinnedMesh != null) {
			Destroy(instantiatedSkinnedMesh);
		}
		instantiatedSkinnedMesh = Instantiate(runnerData.skinnedMeshGO) as GameObject;
		instantiatedSkinnedMesh.transform.parent = this.transform;
		instantiatedSkinnedMesh.transform.localPosition = Vector3.zero;
		instantiatedSkinnedMesh.transform.localRotation = Quaternion.identity;
		instantiatedSkinnedMesh.transform.localScale = Vector3.one;

		GameObject instantiatedWeapons = Instantiate(groupWeaponsPrefab) as GameObject;
		instantiatedWeapons.name = groupWeaponsPrefab.name;
		instantiatedWeapons.transform.parent = instantiatedSkinnedMesh.transform;
		instantiatedWeapons.transform.localPosition = groupWeaponsPrefab.transform.localPosition;
		instantiatedWeapons.transform.localRotation = groupWeaponsPrefab.transform.localRotation;
		instantiatedWeapons.transform.localScale = groupWeaponsPrefab.transform.localScale;

		_animation = instantiatedSkinnedMesh.GetComponentInChildren<Animation>();
	}

	public override bool TryAcquireItem(EntityAcquirableObject item) {
		if (item == newlySpawnedItem) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Registration and tree creation happen on every start, but the history, name and start index
	/// are set only for a fresh level; when loading a save, LoadGameDataInternal supplies the
	/// history and index.
	/// </summary>
	private void Start() {
		_animation = gameObject.GetComponent<Animation>();
		if (_animation == null) {
			_animation = gameObject.GetComponentInChildren<Animation>();
		}

		if (indicatorObject != null) {
			indicatorObject.transform.localPosition = new Vector3(0, 2, 0);
		}

		Vector3 pos = transform.position;
		NavMeshHit hit;
		if (NavMesh.SamplePosition(pos, out hit, 50, -1)) {
			navAgent.Warp(hit.position);
			navAgent.enabled = true;
		}

		if (!Stage.instance.isLoadingFromSave) {
			for (int i = 0; i < maxSearchPointHistory; i++) {
				searchPointHistory[i] = null;
			}

			string characterName = string.Empty;
			if (runnerData == null) {
				characterName ="Runner";
			}
			else {
				characterName = Language.Get("RunnerName_" + runnerData.id, "InGameGUI");
			}
			this.characterName = characterName;

			activeSearchPtIx = searchGraph.PointLookupIx(searchGraph.GetPosition(transform.position).GUID);
		}
		Stage.instance.influenceMap.RegisterPropagator(this);
		tree = BLRunner.InstantiateTree(BLRunner.TreeType.RunningSet_RunFromHunter, this);
	}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		base.LoadGameDataInternal(es2reader);

		haveBeenCaught = es2reader.Read<bool>(GUID + "IsDead");
		activeSearchPtIx = es2reader.Read<int>(GUID + "ActiveSearchPt");
		
		searchPointHistory = new GraphPoint_InfluenceMap[maxSearchPointHistory];
		
		int iSearchPointHistory = 0;
		// Entries were written compacted, so they fill the front slots in saved order and any
		// beyond maxSearchPointHistory are dropped. Because penalties follow slot index, a partly
		// filled history moves to lower indices after a load.
		string[] arraySearchHistory = es2reader.ReadArray<string>(GUID + "SearchPtHistory");
		foreach (string pointHistoryGStr in arraySearchHistory) {
			if (iSearchPointHistory >= maxSearchPointHistory) {
				break;
			}
			searchPointHistory[iSearchPointHistory] = Stage.instance.influenceMap.PointLookup(pointHistoryGStr) as GraphPoint_InfluenceMap;
			iSearchPointHistory++;
		}
		if (es2reader.TagExists(GUID + "RunnerDataID") == true) {
			SetRunnerData(es2reader.Read<string>(GUID + "RunnerDataID"));
		}
	}

	protected override void SaveGameDataInternal(ES2Writer es2writer) {
		base.SaveGameDataInternal(es2writer);

		es2writer.Write(haveBeenCaught, GUID + "IsDead");
		es2writer.Write(activeSearchPtIx, GUID + "ActiveSearchPt");
		
		// Counts the non-null slots, then copies their GUIDs in order, so empty slots are never
		// written.
		int lengthSearchHistory = 0;
		foreach (GraphPoint_InfluenceMap point in searchPointHistory) {
			if (point != null) {
				lengthSearchHistory++;
			}
		}
		string[] searchPointHitoryStrArr = new string[lengthSearchHistory];
		lengthSearchHistory = 0;
		foreach (GraphPoint_InfluenceMap point in searchPointHistory) {
			if (point != null) {
				searchPointHitoryStrArr[lengthSearchHistory] = point.GUID;
				lengthSearchHistory++;
			}
		}
		
		es2writer.Write(searchPointHitoryStrArr, GUID + "SearchPtHistory");
		if (!string.IsNullOrEmpty(runnerDataID) == true) {
			es2writer.Write(runnerDataID, GUID + "RunnerDataID");
		}
	}

	public override bool IsDead {
		get { return haveBeenCaught; }
		set { /*implicit release*/ }
	}
	
	public override void Release() {
		haveBeenCaught = false;
	}

	public override void Catch() {
		haveBeenCaught = true;
		Stage.instance.OnRunnerCaptured(this);
		on = false;
	}

	void Update() {
		if (Time.timeScale < 0.1f) {
			return;
		}

		if (on) {
			if (wasPlacedOnNavMesh == false) {
				PlaceAgentOnNavMesh(true, 50);
			}
			if (wasPlacedOnNavMesh == true) {
				SprintUpdate();
				if (Time.time - lastTreeTick > 0.2f) {
					tree.Tick();
				}
				// Clip speed follows nav velocity: running at 5 units/s plays at 0.6*5 = 3.0,
				// sprinting at 8 units/s plays at 0.4*8 = 3.2, and walking at 1.5 units/s plays at
				// 1.7*1.5 = 2.55. Below 0.01 the standing clip plays at half speed.
				float velocity = this.navAgent.velocity.magnitude;
				if (velocity <= 0.01f) {
					_animation[standingClip.name].speed = 0.5f;
					_animation.CrossFade(standingClip.name);
				}
				else if (_speedLvl == SpeedLevel.sprint) {
					_animation[runningClip.name].speed = sprintAnimationRatio * velocity;
					_animation.CrossFade(runningClip.name);
				}
				else if (_speedLvl == SpeedLevel.run) {
					_animation[runningClip.name].speed = runAnimationRatio * velocity;
					_animation.CrossFade(runningClip.name);
				}
				else if (_speedLvl == SpeedLevel.walk) {
					_animation[walkingClip.name].speed = walkAnimationRatio * velocity;
					_animation.CrossFade(walkingClip.name);
				}
			}
		}
	}
	
	public int SelectTopPriority(Tree sender, params int[] i) {
		return 0;
	}
	
	public BehaveResult Tick(Tree sender) {
		return BehaveResult.Success;
	}
	
	public void Reset(Tree sender) {
	}
	
	public GraphPoint_InfluenceMap currentDestination {
		get {
			return activeSearchPoint;
		}
	}
	
	[System.NonSerialized]
	private GraphPoint_InfluenceMap lastInfluenceMapPos;
	public GraphPoint_InfluenceMap lastInfluenceMapPosition {
		get {
			return lastInfluenceMapPos;
		}
	}
	
	[System.NonSerialized]
	private GraphPoint_InfluenceMap influenceMapPos;
	/// <summary>
	/// Reading this recomputes the closest graph point and, when that point has changed, moves the
	/// previous one into lastInfluenceMapPosition.
	/// </summary>
	public GraphPoint_InfluenceMap influenceMapPosition {
		get {
			GraphPoint_InfluenceMap lastPos = influenceMapPos;
			influenceMapPos = searchGraph.points[searchGraph.GetClosestPointTo(transform.position)] as GraphPoint_InfluenceMap;
			if (lastPos != influenceMapPos) {
				lastInfluenceMapPos = lastPos;
			}
			return influenceMapPos;
		}
	}

	public float influenceMapValue { get { return -0.1f; } }

	private float lastPlanCalculateTime;
	private float currentPathDangerThreshold;
	private ListNonGeneric currentPath = new ListNonGeneric(15);
	private ListNonGeneric potentialPaths;
	float lastUnsafeTime;
	/// <summary>
	/// Runs a best-first search from the runner's graph point, capped at 66 ms of real time; each
	/// expanded node that adds no new neighbour ends a candidate path. Returns false only when no
	/// candidate was found. Otherwise it either keeps currentPath or rebuilds it, and resets
	/// currentPathDangerThreshold.
	/// </summary>
	private bool CalculateNewPlan(bool allowSubOptimalPath = true) {
		BeginGraphSearch();
		lastPlanCalculateTime = Time.time;
		if (potentialPaths == null) {
			potentialPaths = new ListNonGeneric(searchGraph.points.Length);
		}
		potentialPaths.Clear();
		float avgPathLength = 0f;
		float worstSafety = float.MaxValue;
		float bestSafety = float.MinValue;
		open.Add(NewSearchLink(influenceMapPosition, null, 0));
		float initializationTime = Time.realtimeSinceStartup;
		while (open.Count > 0 && Time.realtimeSinceStartup - initializationTime < 0.066f) {
			SearchLink active = open[0] as SearchLink;
			open.RemoveAt(0);
			if (closed.Add(active) == -1) {
				break;
			}
			bool terminalNode = true;
			for (int i = 0; i < active.data.edges.Length; i++) {
				GraphPoint_InfluenceMap edgeDestination = active.data.edges[i].destination as GraphPoint_InfluenceMap;
				if (CanVisit(edgeDestination) == true && edgeDestination.runnersCanMoveHere == true) {
					float independentInfluence = edgeDestination.influence;
					// If the node being expanded sits at history slot k, k/100 is taken off the
					// neighbour's influence: slot 9 subtracts 0.09 and slot 0 subtracts nothing.
					for (int iHistory = 0; iHistory < maxSearchPointHistory; iHistory++) {
						if (searchPointHistory[iHistory] == active.data) {
							independentInfluence -= iHistory / 10f * 0.1f;
							break;
						}
					}
					if (OpenContains(edgeDestination) || ClosedContains(edgeDestination)) {
						continue;
					}
					// Influence is clamped to [-1, 0] and mapped to 1 + 2*|influence|, so 0 gives
					// 1 and -1 gives 3; the factor is then tripled within the first three links.
					// Link cost is that factor times edge length, so -0.5 on a 4-unit edge near
					// the start gives 2*3*4 = 24.
					if (independentInfluence < -1) {
						independentInfluence = -1;
					}
					else if (independentInfluence > 0) {
						independentInfluence = 0;
					}
					independentInfluence *= -2f;
					independentInfluence += 1f;
					terminalNode = false;
					if (active.linkLength <= 3) {
						independentInfluence *= 3f;
					}
					SearchLink potential = NewSearchLink(edgeDestination, active, independentInfluence * active.data.edges[i].EdgeLength());
					open.Add(potential);
					open.Sort(false);
				}
			}

			// Terminal links feed the average path length and the best/worst safety range from
			// which minSafety is remapped.
			if (terminalNode == true) {
				potentialPaths.Add(active);
				avgPathLength += active.linkLength;
				if (active.safety < worstSafety) {
					worstSafety = active.safety;
				}
				if (active.safety > bestSafety) {
					bestSafety = active.safety;
				}
			}
		}
		if (potentialPaths.Count <= 0) {
			return false;
		}
		else {
			avgPathLength = avgPathLength / potentialPaths.Count;
			float minSafety = ExtensionMethods.Remap(0.6f, 1, 0, bestSafety, worstSafety);
			if (allowSubOptimalPath == true && currentPath.Count > 0) {
				// is current path long enough?
				// is current path still safe enough?
				float pathDangerLevel = GetCurrentPathDangerLevel();
				// Keeps the current path when it is at least average length and its summed
				// influence d is above minSafety. The new threshold min(d*1.25, d-0.85) always
				// lies at least 0.85 below d; for example, d = -2 gives -2.85.
				if (currentPath.Count >= avgPathLength && pathDangerLevel > minSafety) {
					currentPathDangerThreshold = Mathf.Min(pathDangerLevel * 1.25f, pathDangerLevel - 0.85f);
					return true;
				}
			}

			SearchLink chosen = null;
			// Candidates shorter than average are dropped, and so are too-unsafe ones, though the
			// safest of those is kept as a fallback. The longest candidate is never below the
			// average, so a survivor or the fallback exists and chosen is not null, both here and
			// in the safest-path branch below.
			if (allowSubOptimalPath == true) {
				SearchLink fallback = null;
				for (int iPotentialPath = potentialPaths.Count-1; iPotentialPath >= 0; iPotentialPath--) {
					SearchLink s = potentialPaths[iPotentialPath] as SearchLink;
					if (s.linkLength < avgPathLength) {
						potentialPaths.RemoveAt(iPotentialPath);
					}
					else if (s.safety < minSafety && potentialPaths.Count > 0) {
						if (fallback == null || s.safety > fallback.safety) {
							fallback = s;
						}
						potentialPaths.RemoveAt(iPotentialPath);
					}
				}
				chosen = potentialPaths.Count > 0 ? potentialPaths[UnityEngine.Random.Range(0, potentialPaths.Count)] as SearchLink : fallback;
			}
			else {
				SearchLink best = null;
				for (int iPotentialPath = potentialPaths.Count-1; iPotentialPath >= 0; iPotentialPath--) {
					SearchLink s = potentialPaths[iPotentialPath] as SearchLink;
					if (s.linkLength < avgPathLength) {
						continue;
					}
					if (best == null || s.safety > best.safety) {
						best = s;
					}
				}
				chosen = best;
			}

			// Follows parent links back to the start, keeping only nodes 1 to 15 links out, so the
			// start node is skipped and long paths are cut to 15 steps. The loop leaves chosen at
			// the root, whose safety sets the new threshold at least 0.75 below it.
			currentPath.Clear();
			while (chosen.parent != null) {
				if (chosen.linkLength <= 15 && chosen.linkLength > 0) {
					currentPath.Add(chosen.data);
				}
				chosen = chosen.parent;
			}
			currentPathDangerThreshold = Mathf.Min(chosen.safety * 1.15f, chosen.safety - 0.75f);

			// we collected nodes to the front, we want node at the end of the path to the front
			currentPath.Reverse();

			return true;
		}
	}

	/// <summary>
	/// Sums the influence of the remaining waypoints and skips nulls; an empty path gives 0.
	/// </summary>
	float GetCurrentPathDangerLevel() {

		float pathDangerLevel = 0f;
		for (int i = 0; i < currentPath.Count; i++) {
			if (currentPath[i] == null) {
				continue;
			}
			GraphPoint_InfluenceMap cPoint = (GraphPoint_InfluenceMap)currentPath[i];
			pathDangerLevel += cPoint.influence;
		}
		return pathDangerLevel;
	}

	/// <summary>
	/// Fires a held smoke bomb or oil can only when the nearest hunter locked onto this runner is
	/// at a squared distance under 50, which is about 7.07 units.
	/// </summary>
	void TryToUseSmokeBombOrOilCan() {
		if (_currentWeaponInHand != null) {
			if (_currentWeaponInHand.GetType() == typeof(EntityAOSmokeBomb) || _currentWeaponInHand.GetType() == typeof(EntityAOOilCan)) {
				float hunterDistSqr = 0f;
				AgentHunter closest = GetClosestHunter(-1, out hunterDistSqr);
				if (closest != null && hunterDistSqr < 50f) {
					_currentWeaponInHand.OnUIButtonTap(this);
				}
			}
		}
	}

	public BehaveResult TickCalculateNewPlanAction(Tree sender) {
		if (searchGraph.points == null || searchGraph.points.Length <= 0) {
			return BehaveResult.Failure;
		}
		if (amLockedOn == true) {
			TryToUseSmokeBombOrOilCan();
		}
		// A tree float parameter of 0 selects the random mode that may keep the current path; any
		// other value picks the safest path.
		if (CalculateNewPlan(sender.ActiveFloatParameter == 0) == false) {
			return BehaveResult.Failure;
		}
		else {
			GraphPoint_InfluenceMap nextStep = currentPath[0] as GraphPoint_InfluenceMap;
			if (nextStep != null) {
				Vector3 pos = nextStep.transformedPosition;
				navAgent.SetDestination(pos);
				return BehaveResult.Success;
			}
		}
		return BehaveResult.Failure;
	}

	public BehaveResult TickContinueEscapePlanAction(Tree sender) {
		if (amLockedOn == true) {
			TryToUseSmokeBombOrOilCan();
		}
		if (navAgent.pathPending) {
			// A pending path that is stale and invalid, with zero desired velocity, is treated as
			// stuck: the agent is re-placed on the nav mesh and the action fails.
			if (navAgent.isPathStale == true && navAgent.pathStatus == NavMeshPathStatus.PathInvalid && navAgent.desiredVelocity == Vector3.zero) {
    			PlaceAgentOnNavMesh(false, 50);//detect = false here since we don't always have agro atm
    			return BehaveResult.Failure;
			}
			else {
				return BehaveResult.Running;
			}
		}
		else {
			GraphPoint_InfluenceMap nextStep = currentPath[0] as GraphPoint_InfluenceMap;
			Vector3 pos = nextStep.transformedPosition;
			Vector2 step2d = new Vector2(pos.x, pos.z);
			Vector2 pos2d = new Vector2(transform.position.x, transform.position.z);

			// A waypoint counts as reached within 4 units horizontally, ignoring height, or when
			// the nav path is incomplete or missing. The reached point is pushed into the newest
			// history slot, dropping the oldest, and the action succeeds once the last waypoint is
			// consumed.
			if(Vector2.Distance(step2d, pos2d) < 4  || navAgent.pathStatus != NavMeshPathStatus.PathComplete || !navAgent.hasPath) {
				for (int i = 0; i < maxSearchPointHistory-1; i++) {
					searchPointHistory[i] = searchPointHistory[i+1];
				}
				searchPointHistory[maxSearchPointHistory-1] = nextStep;

				if (currentPath.Count > 1) {
					currentPath.RemoveAt(0);
					return BehaveResult.Running;
				}
				else {
					return BehaveResult.Success;
				}
			}
			else {
				if (navAgent.destination != pos) {
					navAgent.SetDestination(pos);
				}
				return BehaveResult.Running;
			}
		}
	}

	/// <summary>
	/// Always succeeds. With an empty hand and the cooldown over, it spawns and equips a random
	/// item from the runner data. Smoke bombs and oil cans are kept for TryToUseSmokeBombOrOilCan,
	/// while any other item is used at once.
	/// </summary>
	public BehaveResult TickTryUseItemAction(Tree sender) {
		if (runnerData == null || runnerData.itemsToInstantiateAndUse.Length <= 0) {
			return BehaveResult.Success;
		}
		if (Stage.instance.notBringItem) {
			return BehaveResult.Success;
		}
		if (_currentWeaponInHand == null) {
			if (Time.time - lastWeaponSpawnTime > runnerData.itemCooldown) {
				lastWeaponSpawnTime = Time.time;
				GameObject itemInstance = Instantiate(runnerData.itemsToInstantiateAndUse[UnityEngine.Random.Range(0, runnerData.itemsToInstantiateAndUse.Length)]) as GameObject;
				newlySpawnedItem = itemInstance.GetComponent<EntityAcquirableObject>();
				newlySpawnedItem.AgentWillAcquire(this, true);//This calls TryAcquireItem(item), which will allow the item to be acquired only if it is newlySpawnedItem
				newlySpawnedItem.EquipOnAgent(this);
				newlySpawnedItem = null;
			}
			if (_currentWeaponInHand == null) {
				return BehaveResult.Success;
			}
		}
		if (_currentWeaponInHand.GetType() == typeof(EntityAOSmokeBomb)) {
		}
		else if (_currentWeaponInHand.GetType() == typeof(EntityAOOilCan)) {
		}
		else  {
			_currentWeaponInHand.OnUIButtonTap(this);
		}
		return BehaveResult.Success;
	}

	public BehaveResult TickTryDashAction(Tree sender) {
		SetSpeed(SpeedLevel.sprint);
		return BehaveResult.Success;
	}
	
	/// <summary>
	/// Stops, faces the nearest hunter locked onto this runner and fires a held freeze gun or net
	/// gun when that hunter is under 5 units away (squared distance 25). Returns Running while such
	/// a hunter exists.
	/// </summary>
	public BehaveResult TickAttackHunterAction(Tree sender) {
		navAgent.ResetPath();

		float hunterDistSqr = 0f;
		AgentHunter closest = GetClosestHunter(-1, out hunterDistSqr);
		if (closest != null) {
			FacePosition(closest.transform.position);
			if (hunterDistSqr < 25f) {
				if(_currentWeaponInHand.GetType() == typeof(EntityAOFreezeGun)) {
					EntityAOFreezeGun gun = (EntityAOFreezeGun) _currentWeaponInHand;
					gun.OnUIButtonTap(this);
				}
				else if(_currentWeaponInHand.GetType() == typeof(EntityAONetGun)) {
					EntityAONetGun net = (EntityAONetGun) _currentWeaponInHand;
					net.OnUIButtonTap(this);
				}
			}
			return BehaveResult.Running;
		}
		else {
			return BehaveResult.Failure;
		}
	}

	/// <summary>
	/// Only live hunters locked onto this runner count. A maxRange of 0 or less means no limit;
	/// otherwise, for example, maxRange 10 accepts squared distances under 100. The squared
	/// distance comes back in hunterRangeSqr, which is 0 when null is returned.
	/// </summary>
	public AgentHunter GetClosestHunter(float maxRange, out float hunterRangeSqr) {
		AgentHunter closest = null;
		float closestDist = 0;
		foreach (AgentHunter hunter in Agent.GetAllAgents(AgentType.Hunter)) {
			if (hunter.GetLockedOnTarget() == this && !hunter.IsDead) {
				float hunterDistSqr = Vector3.SqrMagnitude(this.transform.position - hunter.transform.position);
				if (closest == null || hunterDistSqr < closestDist) {
					closest = hunter;
					closestDist = hunterDistSqr;
				}
			}
		}
		if (closest == null) {
			hunterRangeSqr = 0;
			return null;
		}
		else if (maxRange <= 0f || closestDist < maxRange*maxRange) {
			hunterRangeSqr = closestDist;
			return closest;
		}
		else {
			hunterRangeSqr = 0;
			return null;
		}
	}

    public BehaveResult TickUsingGunDecorator(Tree sender) {
		if (_currentWeaponInHand != null) {
			if (_currentWeaponInHand.GetType() == typeof(EntityAOFreezeGun) || _currentWeaponInHand.GetType() == typeof(EntityAONetGun)) {
				return BehaveResult.Success;
			}
		}
		return BehaveResult.Failure;
	}
	
	/// <summary>
	/// When not sprinting, the runner runs for 6 seconds after its point last had influence below
	/// -0.1 and walks otherwise. The check fails once more than a second has passed since planning
	/// and the waypoints' summed influence is below currentPathDangerThreshold.
	/// </summary>
	public BehaveResult TickIsCurrentPlanSafeDecorator(Tree sender) {
		//is our current plan safe enough, or for some reason are we telling our agent to stand still
		float pathDangerLevel = GetCurrentPathDangerLevel();
		if (isSprinting == false) {
			if (Time.time - lastUnsafeTime < 6.0f) {
				SetSpeed(SpeedLevel.run);
			}
			else if (influenceMapPosition.influence < -0.1f) {
				lastUnsafeTime = Time.time;
				SetSpeed(SpeedLevel.run);
			}
			else {
				SetSpeed(SpeedLevel.walk);
			}
		}
		if (Time.time - lastPlanCalculateTime > 1 && pathDangerLevel < currentPathDangerThreshold) {
			return BehaveResult.Failure;
		}
		return BehaveResult.Success;
	}

	/// <summary>
	/// Skips inactive, dead and unreleased hunters. If any remaining hunter targets this runner, it
	/// sets amLockedOn and fails; otherwise it clears the flag and returns Running.
	/// </summary>
	public BehaveResult TickAmNotLockedOnDecorator(Tree sender) {
		foreach (AgentHunter hunter in Agent.GetAllAgents(AgentType.Hunter)) {
			if (!hunter.gameObject.activeInHierarchy || hunter.IsDead || !hunter.wasReleasedFromSpawner) {
				continue;
			}
			if (hunter.GetLockedOnTarget() == this) {
				amLockedOn = true;
				return BehaveResult.Failure;
			}
		}
		amLockedOn = false;
		return BehaveResult.Running;
	}
}
