/*
 * Specialises the continuous spawner for hunters by building the next hunter in advance and
 * releasing it when the countdown ends. Each restarted countdown instantiates a hunter prefab,
 * either chosen at random from specificPrefabPaths or a generic one, and holds it switched off in
 * nextAgentToRelease. While waiting, its visibility follows the spawner's on state. On expiry it
 * posts a ticker message, plays an effect, appends the hunter to spawnedAgents for the base class,
 * notifies the Stage and starts DoRunOut to walk it out. The GUID of the waiting hunter is saved
 * alongside the base state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// EntitySpawnContinuousHunter.cs
/// Specialization of EntitySpawnContinuous for spawning the hunters
/// </summary>
[AddComponentMenu("RfM - Entities/EntitySpawnContinuousHunter")]
public class EntitySpawnContinuousHunter : EntitySpawnContinuous
{
	/// <summary>
	/// The hunter built but not yet released. It is null after a release until the next restart,
	/// and also when the hunter cap blocked creation.
	/// </summary>
	private Agent nextAgentToRelease;

    protected override void LoadGameDataInternal(ES2Reader es2reader)
    {
        base.LoadGameDataInternal(es2reader);

        string nextGuid = es2reader.Read<string>(GUID + "nextAgentToRelease");

        if (!string.IsNullOrEmpty(nextGuid))
            nextAgentToRelease = Agent.AgentWithGUID(nextGuid);

        // After loading, a hunter still waiting is shown or hidden to match the spawner's on
        // state.
        if (nextAgentToRelease != null && !nextAgentToRelease.wasReleasedFromSpawner)
            nextAgentToRelease.gameObject.SetActive(on);
    }

    protected override void SaveGameDataInternal(ES2Writer es2writer)
    {
        base.SaveGameDataInternal(es2writer);

        // An empty string marks that no hunter is waiting, which the loader detects with
        // IsNullOrEmpty.
        es2writer.Write<string>(nextAgentToRelease == null ? string.Empty : nextAgentToRelease.GUID, GUID + "nextAgentToRelease");
    }

    protected override void OnValueChanged(bool newValue)
    {
        if (_perminentlyDisabled)
            return;

        // Only a hunter that has not yet been released follows the spawner's on or off switch.
        if (nextAgentToRelease != null && !nextAgentToRelease.wasReleasedFromSpawner)
            nextAgentToRelease.gameObject.SetActive(newValue);
    }

    protected override void OnTimerRestarted()
	{
        // Once 50 hunters of any origin exist, nothing is built and nextAgentToRelease stays null.
        if (Agent.GetAllAgents(Agent.AgentType.Hunter).Count >= 50)
        {
            return; // Hunter limit!!
        }

        // An empty path array uses the generic prefab. Otherwise Random.Range with int bounds
        // picks an index from 0 to Length - 1.
        Entity spawnedEntity = Entity.Instantiate(specificPrefabPaths.Length <= 0 ? "Hunter/GenericHunterAgentTopDown_Mecanim" : "Hunter/" + specificPrefabPaths[Random.Range(0, specificPrefabPaths.Length)]);
        spawnedEntity.transform.position = this.transform.position;
        spawnedEntity.transform.rotation = this.transform.rotation;

        nextAgentToRelease = spawnedEntity.GetComponent<Agent>();
        // Both flags are off so the hunter stays idle at the spawner until DoRunOut switches it
        // on.
        nextAgentToRelease.on = false; nextAgentToRelease.initiallyOn = false;

        // Make the system entity hunter's navmesh compatible with the current stage. 
        nextAgentToRelease.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;  
	}
	
	protected override void OnSpawnTimerExpired()
	{
        GameUI.instance.hudTicker.AddString(Language.Get("Ticker_HunterReleased", "InGameGUI"),"[#ffffff]");

        // If no hunter is waiting, for example because the cap blocked the restart, it tries to
        // build one now. The hunter can still be null if the cap is still reached.
        if (nextAgentToRelease == null)
            OnTimerRestarted();
        
        if (nextAgentToRelease != null)
        {
            GameObject fxDisturb = GameObject.Instantiate(Resources.Load("SpecialFX/HunterReleasedEffect", typeof(GameObject))) as GameObject;
            fxDisturb.transform.parent = this.transform;
            fxDisturb.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
            fxDisturb.transform.localPosition = Vector3.zero;
            fxDisturb.transform.localScale = Vector3.one;

            StartCoroutine(DoRunOut(this.nextAgentToRelease.gameObject));

            // Appended here because the base Update reads the last element right after this hook
            // returns.
            spawnedAgents.Add(this.nextAgentToRelease);

            Stage.instance.OnHunterAgentReleased(this.nextAgentToRelease);

            // Cleared so the next restart builds a fresh hunter.
            nextAgentToRelease = null;
        }
	}
	
	private IEnumerator DoRunOut(GameObject spawnedAgent)
	{
		// The spawner's obstacle is disabled so the hunter can path out of it. It is re-enabled
		// after the half-second wait.
		this.GetComponent<UnityEngine.NavMeshObstacle>().enabled = false;

		AgentHunter hunter = spawnedAgent.GetComponent<AgentHunter>();
        hunter.initiallyOn = true; hunter.on = true;
	
        hunter.PlaceAgentOnNavMesh(true, 50f);
        // The first move goes to a point 2 units in front of the spawner.
        hunter.CallToPosition(this.transform.position + this.transform.forward * 2f, -1f, true);
		
		yield return new WaitForSeconds(0.5f);

        // After the wait, the hunter is sent toward a random runner. If no runners exist, it keeps
        // its first destination.
        IList<Agent> targets = Agent.GetAllAgents(Agent.AgentType.Runner);
		if(targets.Count > 0)
		{
            hunter.CallToPosition(targets[Random.Range(0, targets.Count)].transform.position, 2f, true);
		}
		
		this.GetComponent<UnityEngine.NavMeshObstacle>().enabled = true;

		// A hunter built during the wait is set back to the spawner's position and rotation.
		if (this.nextAgentToRelease != null)
		{
			this.nextAgentToRelease.transform.position = this.transform.position;
			this.nextAgentToRelease.transform.rotation = this.transform.rotation;
		}
	}
}
