/*
 * Base spawner that counts down secondsUntilSpawn once switched on, then releases its agent.
 * Subclasses create the agent in OnTimerStarted, get a callback for each new whole second
 * remaining, and prepare the agent in OnSpawnTimerExpired. After that the base marks the agent as
 * released and runs each triggerOnAgentReleased action on it. The done flag, timer state and
 * spawned agent's GUID are saved, so a loaded spawner resumes mid-countdown.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntitySpawn (base class)")]
public class EntitySpawn : Entity {
	
	private Timer timer;
	private bool _timerStarted;
	protected bool _spawnEventTriggered;
	
	protected Agent spawnedAgent;
	
	public SpriteText timerDisplay;
	public float secondsUntilSpawn;
	
	public string specificPrefabPath = string.Empty;
	
	private int lastSecondShown;
	
	public Action[] triggerOnAgentReleased;
	
	public GameObject GetSpawnedGameObject() {
		
		return spawnedAgent == null ? null : spawnedAgent.gameObject;
		
	}
	
	virtual protected void OnTimerStarted() {}

	virtual protected void OnTimerWholeDigit (int digit) {}

	public bool IsDone() {
		
		if (this._spawnEventTriggered) return true;

		return false;
	}
	
	public void SetNewTimerDuration (float newduration) {
		
		if (this._spawnEventTriggered)
			return;
		
		// Before the countdown starts only the stored duration changes; once it is running, the
		// timer restarts from the new duration.
		if (!this._timerStarted) {
			
			this.secondsUntilSpawn = newduration;
			
		} else {
			
			// Setting this high makes the next Update report the new timer's current whole second.
			this.lastSecondShown = 9999;
			
			this.secondsUntilSpawn = newduration;
			this.timer = new Timer(true);
			
			this.timer.Start (newduration);
		}
		
	}
	
	public float GetTimeToSpawn() {
		
		// -1 means there is no active countdown: the spawner is off, has already spawned, or has
		// not started.
		if (!this.on || this._spawnEventTriggered || !this._timerStarted)
			return -1f;
		
		return this.timer.duration - this.timer.elapsedTime;
	}
	
	virtual protected void Update () {
		
		if (!this.on) return;
		
		if (this._spawnEventTriggered)
			return;

		if (!this._timerStarted) {
			
			// Start the timer
			if (this.timer == null)
				this.timer = new Timer(true);
			
			// Any remaining time is below this value, so the next Update fires OnTimerWholeDigit.
			lastSecondShown = 99999;
			
			// Runs before the countdown begins, which is when subclasses create the agent.
			this.OnTimerStarted ();
			
			this._timerStarted = true;
			
			this.timer.Start (this.secondsUntilSpawn);
			
		} else if (this._timerStarted) {
			
			if (this.timerDisplay != null)
				this.timerDisplay.Text = this.timer.formattedTimeRemainingString;
			
			// Fires once each time the floored remaining time drops; for example, 10.0 s left
			// reports 10, then 9 once the time goes under 10.
			if (Mathf.FloorToInt (this.timer.duration - this.timer.elapsedTime) < lastSecondShown) {
				lastSecondShown = Mathf.FloorToInt (this.timer.duration - this.timer.elapsedTime);
				this.OnTimerWholeDigit (lastSecondShown);
			}

            // Release also waits until Time.time reaches the stage start time.
            if (!this._spawnEventTriggered && this.timer.elapsedTime >= this.timer.duration && Time.time >= Stage.instance.stageStartTime) {
				
				this._spawnEventTriggered = true;
				
				this.OnSpawnTimerExpired ();
				
				// spawnedAgent must be set by now, normally by the subclass's OnTimerStarted.
				spawnedAgent.wasReleasedFromSpawner = true;
				
				foreach (Action a in triggerOnAgentReleased) {
					a.Act (spawnedAgent);
				}
				
			}
			
		}
		
	}
	
	virtual protected void OnSpawnTimerExpired () {}

	protected override void LoadGameDataInternal(ES2Reader es2reader) {
		
		this._spawnEventTriggered = es2reader.Read<bool> (GUID + "SpawnEventTriggered");
		this._timerStarted = es2reader.Read<bool> (GUID + "TimerStarted");
		
		if (this._timerStarted) {
			
			// Rebuilds the countdown from the saved duration and advances it by the saved elapsed
			// seconds.
			this.timer = new Timer(false);
			this.timer.Start (es2reader.Read<float> (GUID + "TimerDuration"));
			this.timer.AdvanceSeconds (es2reader.Read<float> (GUID + "TimerElapsedSeconds"));
			
		}
		
		// A loaded player agent is announced to the stage again.
		if (es2reader.TagExists (GUID + "SpawnedAgentGUID")) {
			this.spawnedAgent = Agent.AgentWithGUID (es2reader.Read<string> (GUID + "SpawnedAgentGUID"));
			if (spawnedAgent.agentType == Agent.AgentType.Player)
				Stage.instance.OnPlayerEntitySpawned(spawnedAgent as AgentPlayer);
		}
		
	}
	
	override protected void SaveGameDataInternal (ES2Writer es2writer)
	{
		es2writer.Write (this._spawnEventTriggered, GUID + "SpawnEventTriggered");
		es2writer.Write (this._timerStarted, GUID + "TimerStarted");
		
		// If no timer exists yet, the configured duration and zero elapsed time are written.
		es2writer.Write (this.timer == null ? this.secondsUntilSpawn : this.timer.duration, GUID + "TimerDuration");
		es2writer.Write (this.timer == null ? 0f : this.timer.elapsedTime, GUID + "TimerElapsedSeconds");
		
		if (spawnedAgent != null)
			es2writer.Write (spawnedAgent.GUID, GUID + "SpawnedAgentGUID");
		
	}
}
