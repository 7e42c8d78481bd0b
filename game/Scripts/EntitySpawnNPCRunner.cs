/*
 * NPC runner spawner. When its countdown starts, it creates an inactive runner and gives it random
 * runner data, preferring entries not used in the last second of real time. When the countdown
 * ends, it switches the runner on only if a player agent exists.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntitySpawnNPCRunner")]
public class EntitySpawnNPCRunner : EntitySpawn
{
	
	override protected void OnTimerStarted () {
		
		Entity e = Entity.Instantiate("NPCRunner/RunnerBase");
		e.transform.position = this.transform.position;
		e.transform.rotation = this.transform.rotation;
		
		this.spawnedAgent = e.GetComponent<Agent>();
		
		AgentRunner spawnedAgentRunner = e.gameObject.GetComponent<AgentRunner>();
		
		// Get random RunnerData, and make sure we have a decent cooldown time.
		RunnerData [] cooledOffData = new RunnerData[RunnerDatabase.Instance.Items.Length];
		int numAvailable = 0;
		
		foreach (RunnerData data in RunnerDatabase.Instance.Items) {
			// An entry counts as cooled off one second of real time after its last spawn; for
			// example, one spawned at 10.2 s is skipped until 11.2 s.
			if (Time.realtimeSinceStartup - data.lastSpawnTime < 1f) continue;
			cooledOffData[numAvailable] = data;
			numAvailable++;
		}
		
		RunnerData rData = null;
		
		if (numAvailable <= 0) {
			// If none has cooled off, take any data.
			rData = RunnerDatabase.Instance.Items[UnityEngine.Random.Range(0, RunnerDatabase.Instance.Items.Length)];
		} else {
			// Get a random one that HAS finished cooling off.
			rData = cooledOffData[UnityEngine.Random.Range(0, numAvailable)];
		}
		
		// Stamping the time on the shared data entry makes later picks skip it for the next
		// second.
		rData.lastSpawnTime = Time.realtimeSinceStartup;
		
		spawnedAgentRunner.SetRunnerData(rData);
		
		this.spawnedAgent.on = false;
		this.spawnedAgent.initiallyOn = false;
		
	}
	
	override protected void OnSpawnTimerExpired () {
		
		if (Stage.instance.playerAgent == null) {
			
			this.spawnedAgent.on = false;
			this.spawnedAgent.initiallyOn = false;
			
		} else {
			
			this.spawnedAgent.on = true;
			this.spawnedAgent.initiallyOn = true;
			
		}
		
		// The stage walkable mask is applied whether or not the runner was switched on.
		this.spawnedAgent.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;
		
	}
	
}
