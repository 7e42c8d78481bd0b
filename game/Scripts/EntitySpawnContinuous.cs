/*
 * Runs a repeating spawn countdown while the entity is on, handing each expiry to subclasses
 * through overridable hooks. When no countdown is running, Update starts one: the initial delay
 * the first time and the repeat delay after that. It calls OnTimerRestarted at that point and
 * OnTimerWholeDigit whenever the remaining whole seconds drop. On expiry it calls
 * OnSpawnTimerExpired and then treats the last entry of spawnedAgents as the released agent, so an
 * override must append to that list first. Reaching maxSpawnCount switches the spawner off and can
 * hide it. Save and load keep the timer progress, the flags and the GUIDs of spawned agents.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EntitySpawnContinuous (base)
/// </summary>
[AddComponentMenu("RfM - Entities/EntitySpawnContinuous (base class)")]
public class EntitySpawnContinuous : Entity
{
	// Public Fields:

	public string[] specificPrefabPaths;
    public SpriteText timerDisplay;
    public bool showTimerForInitialSpawn;
	/// <summary>
	/// A value of -1 means no limit. Any other value stops the spawner once spawnedAgents holds
	/// that many entries.
	/// </summary>
	public int maxSpawnCount = -1;
    public bool hideAfterMaxSpawnsReached = true;
	public float initialSecondsToSpawn;
	public float repeatSecondsToSpawn;

	private Timer timer;
	/// <summary>
	/// True while a countdown is running. Expiry clears it so that the next Update starts a new
	/// countdown and calls OnTimerRestarted again.
	/// </summary>
	private bool _timerStarted = false;
    /// <summary>
    /// Set at the first expiry. It switches the delay from initialSecondsToSpawn to
    /// repeatSecondsToSpawn, controls whether the timer text shows, and decides whether the agent
    /// GUID list is saved and loaded.
    /// </summary>
    private bool _initialSpawnEventTriggered = false;
	/// <summary>
	/// Kept in release order. The release code and the after-release triggers always read the last
	/// element.
	/// </summary>
	protected List<Agent> spawnedAgents;
    /// <summary>
    /// The last whole-second value passed to OnTimerWholeDigit.
    /// </summary>
    private int lastSecondShown;

    public Action[] triggerOnAgentReleased;
    public Action[] triggerAfterAgentReleased;


    public Agent[] GetSpawnedGameObjects()
    {
        return spawnedAgents.ToArray();
    }


	// Private Methods:
	
	protected override void Awake()
	{	
		// Both delays are raised to at least half a second. For example, 0 or 0.3 becomes 0.5.
		if(initialSecondsToSpawn <= 0.5f)
		{
			initialSecondsToSpawn= 0.5f;
		}

		if(repeatSecondsToSpawn <= 0.5f)
		{
			repeatSecondsToSpawn = 0.5f;
		}

		// The list is created only when absent, so a list that is already filled is kept.
		if(this.spawnedAgents == null)
		{
			this.spawnedAgents = new List<Agent>();
		}

		base.Awake();
	}

	protected virtual void OnTimerRestarted()
	{
	}

    protected virtual void OnTimerWholeDigit(int digit)
    {
     
    }
	
	private void Update()
	{
        if (!on)
            return;
		
		// Example: with maxSpawnCount 3, the third appended agent makes Count 3 >= 3 and the
		// spawner turns off. With -1, the second condition fails, so the spawner never stops here.
		if(this.spawnedAgents.Count >= this.maxSpawnCount && this.maxSpawnCount != -1)
		{
            on = false;

            // Hiding disables only the obstacle and the child mesh renderers. The game object
            // itself stays active.
            if (hideAfterMaxSpawnsReached)
            {
                if (GetComponent<UnityEngine.NavMeshObstacle>() != null)
                    GetComponent<UnityEngine.NavMeshObstacle>().enabled = false;

                foreach (MeshRenderer rend in this.gameObject.GetComponentsInChildren<MeshRenderer>())
                    rend.enabled = false;
            }

            return;
		}

		if(!_timerStarted)
		{
			if(timer == null)
			{
				timer = new Timer(true);
			}

            // A sentinel larger than any expected remaining time, so that the first frame of a new
            // countdown always reports a digit.
            lastSecondShown = 99999;
			this.OnTimerRestarted();
			_timerStarted = true;

            // Uses the initial delay before the first expiry and the repeat delay for every later
            // one.
            timer.Start(this._initialSpawnEventTriggered == true ? this.repeatSecondsToSpawn : this.initialSecondsToSpawn);
		}
		else
		{
            if (timerDisplay != null)
            {
                // Before the first spawn, the remaining time shows only if
                // showTimerForInitialSpawn is set. Otherwise the text is blanked.
                if (!this._initialSpawnEventTriggered)
                    timerDisplay.Text = showTimerForInitialSpawn == true ? timer.formattedTimeRemainingString : string.Empty;
                else
                    timerDisplay.Text = timer.formattedTimeRemainingString;
            }
	
            // Reports each whole second once as it falls. Example: duration 5 and elapsed 0.2 give
            // floor(4.8) = 4, which is reported. Elapsed 1.1 gives floor(3.9) = 3, which is
            // reported next.
            if (Mathf.FloorToInt(timer.duration - timer.elapsedTime) < lastSecondShown)
            {
                lastSecondShown = Mathf.FloorToInt(timer.duration - timer.elapsedTime);
                OnTimerWholeDigit(lastSecondShown);
            }

			// An elapsed timer is held back until the stage start time has passed, so the spawn
			// cannot fire before the stage starts.
			if(timer.elapsedTime >= timer.duration && Time.time >= Stage.instance.stageStartTime)
			{
                if (!this._initialSpawnEventTriggered)
                    _initialSpawnEventTriggered = true;

				// Cleared before the hook runs, so the next frame starts a fresh countdown.
				_timerStarted = false;
                this.OnSpawnTimerExpired();

                // Depends on OnSpawnTimerExpired having appended the released agent to the list.
                this.spawnedAgents[this.spawnedAgents.Count - 1].wasReleasedFromSpawner = true;

                for (int i = 0; i < triggerOnAgentReleased.Length; i++)
                    triggerOnAgentReleased[i].Act(this.spawnedAgents[this.spawnedAgents.Count - 1]);

                // Invoke looks the method up by name, so renaming DoAfterAgentReleaseTriggers
                // silently stops these triggers.
                Invoke("DoAfterAgentReleaseTriggers", 1.2f); // Waiting in case spawned agent needs to finish initialization.
			}
		}
	}

    /// <summary>
    /// Runs 1.2 seconds after release. It passes whichever agent is last in spawnedAgents at that
    /// moment.
    /// </summary>
    void DoAfterAgentReleaseTriggers()
    {
        for (int i = 0; i < triggerAfterAgentReleased.Length; i++)
            triggerAfterAgentReleased[i].Act(this.spawnedAgents[this.spawnedAgents.Count - 1]);
    }

	/// <summary>
	/// Subclasses do the actual spawning here and add the result to spawnedAgents.
	/// </summary>
	protected virtual void OnSpawnTimerExpired()
	{
		// Needs to be overridden in subclass.
	}



	
	// Save / Load Logic:
	
	protected override void LoadGameDataInternal(ES2Reader es2reader)
	{
        // Keys are prefixed with this entity's GUID and must match the keys written in
        // SaveGameDataInternal.
        _initialSpawnEventTriggered = es2reader.Read<bool>(GUID + "InitialSpawnEventTriggered");
       
		_timerStarted = es2reader.Read <bool> (GUID + "TimerStarted");
	
		// initialSecondsToSpawn is not restored. A countdown in progress is rebuilt from the saved
		// duration instead.
		repeatSecondsToSpawn = es2reader.Read <float> (GUID + "repeatSecondsToSpawn");
		maxSpawnCount = es2reader.Read <int> (GUID + "maxSpawnCount");
        lastSecondShown = es2reader.Read<int>(GUID + "lastSecondShown");

        // Restores a countdown in progress by starting it with the saved duration and advancing it
        // by the saved elapsed time. Example: duration 10 and elapsed 4 leave 6 seconds.
        if (_timerStarted)
        {
            timer = new Timer(false);
            timer.Start(es2reader.Read<float>(GUID + "TimerDuration"));
            timer.AdvanceSeconds(es2reader.Read<float>(GUID + "TimerElapsedSeconds"));
        }

        // The GUID list is written only when this flag is set, so it is read only then. Each GUID
        // is resolved through Agent.AgentWithGUID.
        if (_initialSpawnEventTriggered)
        {
            if (this.spawnedAgents == null)
                this.spawnedAgents = new List<Agent>();

            string[] guids = es2reader.ReadArray<string>(GUID + "SpawnedAgentsGUID");

            foreach (var curguid in guids)
                spawnedAgents.Add(Agent.AgentWithGUID(curguid));
        }
	}
	
	protected override void SaveGameDataInternal(ES2Writer es2writer)
	{
        es2writer.Write<bool>(_initialSpawnEventTriggered, GUID + "InitialSpawnEventTriggered");

		es2writer.Write<bool> (_timerStarted, GUID + "TimerStarted");

        // Without a timer, it stores the initial delay and zero elapsed time. These are read back
        // only when TimerStarted is true.
        es2writer.Write<float>(timer == null ? initialSecondsToSpawn : timer.duration, GUID + "TimerDuration");
        es2writer.Write<float>(timer == null ? 0f : timer.elapsedTime, GUID + "TimerElapsedSeconds");
        
		es2writer.Write<float> (repeatSecondsToSpawn, GUID + "repeatSecondsToSpawn");
		es2writer.Write <int> (maxSpawnCount, GUID + "maxSpawnCount");
        es2writer.Write<int>(lastSecondShown, GUID + "lastSecondShown");

        // Mirrors the condition in LoadGameDataInternal so that the GUID key exists exactly when
        // the loader expects it.
        if (_initialSpawnEventTriggered)
        {
            string[] guids = new string[spawnedAgents.Count];

            for (int i = 0; i < spawnedAgents.Count; ++i)
                guids[i] = spawnedAgents[i].GUID;

            es2writer.Write<string>(guids, GUID + "SpawnedAgentsGUID");
        }
	}
}
