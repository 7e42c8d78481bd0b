/*
 * Spawns the player when the spawn timer starts and hands it over to the stage when the timer
 * expires. OnTimerStarted picks the player prefab from the UseAnnexedGameUI preference, places it
 * at the spawner and disables its controls. OnSpawnTimerExpired registers the player with the
 * Stage and, depending on two flags, starts the run timer and the hunter countdown.
 */
using UnityEngine;

/// <summary>
/// EntitySpawnPlayer
/// </summary>
[AddComponentMenu("RfM - Entities/EntitySpawnPlayer")]
public class EntitySpawnPlayer : EntitySpawn
{
	// Public Properties:

	public bool startStageTimerOnSpawn = true;
	public bool doCountdownAfterSpawn = true;

	public float secondsCountdownAfterSpawn
    {
        get { return Stage.instance.secondsCountdownAfterPlayerSpawn; }
    }


	// Private Methods:
	
	protected override void OnTimerStarted()
	{
        // The preference value 0 selects Player/Player and the value 1 selects
        // Player/PlayerUiAnnexed.
        int uiStyle = PlayerPrefs.GetInt("UseAnnexedGameUI", 0);

        Entity spawnedEntity = null;

        if (uiStyle == 0)
            spawnedEntity = Entity.Instantiate("Player/Player");
        else if (uiStyle == 1)
            spawnedEntity = Entity.Instantiate("Player/PlayerUiAnnexed");

		AgentPlayer spawnedAgentPlayer= spawnedEntity.gameObject.GetComponent<AgentPlayer>();
		spawnedEntity.transform.position = this.transform.position;
		spawnedEntity.transform.rotation = this.transform.rotation;
		
		this.spawnedAgent = spawnedAgentPlayer;

        spawnedAgent.navAgent.walkableMask = Stage.instance.navMeshWalkableMask;
		// Control starts disabled and is not re-enabled in this class.
		spawnedAgent.GetComponent<PlayerController3rdPerson>().controlEnabled = false;
	}
	
	protected override void OnSpawnTimerExpired()
	{
		AgentPlayer player = (AgentPlayer)spawnedAgent;
		Stage.instance.OnPlayerEntitySpawned(player);

		if(startStageTimerOnSpawn)
		{
            GameUI.instance.PopinGameStarted();

            Stage.instance.StartRunForMoneyMainTimer();
		}

		// The countdown length comes from the Stage through secondsCountdownAfterSpawn.
		if(doCountdownAfterSpawn)
			Stage.instance.StartHunterCountdownAndCutscene(secondsCountdownAfterSpawn, true, null);
    }
}
