/*
 * Hunter spawner. When its countdown starts, it creates an inactive hunter from a resource path
 * and keeps it pinned to the spawner. When the countdown ends, it posts a ticker message, plays an
 * effect, notifies the stage, and starts a coroutine that sends the hunter toward a target and
 * then hides the spawner's meshes. Until release, the hunter's active state follows this spawner's
 * on value.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntitySpawnHunter")]
public class EntitySpawnHunter : EntitySpawn
{
    override protected void OnValueChanged(bool newValue)
    {
        // A permanently disabled spawner leaves the hunter as it is, and a released hunter is no
        // longer tied to this spawner.
        if (this._perminentlyDisabled) return;

        if (this.spawnedAgent != null && !this.spawnedAgent.wasReleasedFromSpawner && !this._spawnEventTriggered)
            this.spawnedAgent.gameObject.SetActive(newValue);
    }
    
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		base.LoadGameDataInternal (es2reader);
		
		// Reapplies the loaded on state to a hunter that is still waiting inside.
		if (spawnedAgent != null && !spawnedAgent.wasReleasedFromSpawner && !_spawnEventTriggered)
            this.spawnedAgent.gameObject.SetActive(on);
	}
	
	override protected void Update() {
		
		base.Update();
		
		// While the held hunter is off, it is snapped to the spawner every frame.
		if (this.on && !this._spawnEventTriggered && this.spawnedAgent != null && !this.spawnedAgent.on) {
			
			this.spawnedAgent.transform.position = this.transform.position;
			this.spawnedAgent.transform.rotation = this.transform.rotation;
			
		}
		
	}
	
	override protected void OnTimerStarted() {
		
        // An empty specificPrefabPath falls back to the generic hunter in the Hunter folder.
        Entity e = Entity.Instantiate((specificPrefabPath.Length > 0 ? ("Hunter/" + specificPrefabPath) : "Hunter/GenericHunterAgentTopDown_Mecanim"));
		e.transform.position = this.transform.position;
		e.transform.rotation = this.transform.rotation;
		
		this.spawnedAgent = e.GetComponent<Agent>();
		
		this.spawnedAgent.on = false;
		this.spawnedAgent.initiallyOn = false;
		this.spawnedAgent.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;
		
	}
	
	override protected void OnSpawnTimerExpired() {
		
		GameUI.instance.hudTicker.AddString (Language.Get ("Ticker_HunterReleased", "InGameGUI"), "[#ffffff]");
		
		// Creates the hunter now if none exists yet.
		if (this.spawnedAgent == null)
			this.OnTimerStarted ();
		
		base.StartCoroutine (DoRunOut ());
		
		GameObject fx = (GameObject)Instantiate (Resources.Load ("SpecialFX/HunterReleasedEffect", typeof(GameObject)));
		fx.transform.parent = this.transform;
		fx.transform.localRotation = Quaternion.Euler (new Vector3(-90f, 0f, 0f));
		fx.transform.localPosition = Vector3.zero;
		fx.transform.localScale = Vector3.one;
		
		Stage.instance.OnHunterAgentReleased (spawnedAgent);
		
	}
	
	void OnEnable() {
		
		// Once spawned, re-enabling hides the obstacle and meshes again, matching the state
		// DoRunOut leaves behind.
		if (this._spawnEventTriggered) {
			
			base.GetComponent<NavMeshObstacle>().enabled = false;
			foreach (MeshRenderer r in this.gameObject.GetComponentsInChildren<MeshRenderer>()) {
				r.enabled = false;
			}
			
		}
		
	}
	
	System.Collections.IEnumerator DoRunOut() {
		
		base.GetComponent<NavMeshObstacle>().enabled = false;
		
		AgentHunter hunter = this.spawnedAgent.GetComponent<AgentHunter>();
		
		hunter.PlaceAgentOnNavMesh (true, 50f);
		
		var targets = Agent.GetAllAgents(Agent.AgentType.Runner);
		
		// In the tutorial the target is a point 3 units ahead of the spawner; otherwise it is a
		// random runner, or the player if there are no runners.
		if (Stage.instance.isTutorial) {
			hunter.CallToPosition(this.transform.position + this.transform.forward * 3f, -1f, true);
		} else if (targets == null || targets.Count <= 0) {
			hunter.CallToPosition(Stage.instance.playerAgent.transform.position, 3f, true);
		} else {
			hunter.CallToPosition(targets[UnityEngine.Random.Range(0, targets.Count)].transform.position, 3f, true);
		}
		
		hunter.initiallyOn = true;
		hunter.on = true;
		
		// The meshes stay visible for 2.5 seconds before being hidden.
		yield return new WaitForSeconds (2.5f);
		
		foreach (MeshRenderer mr in this.gameObject.GetComponentsInChildren<MeshRenderer>()) {
			mr.enabled = false;
		}
		
	}
	
}
