using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("RfM - Entities/EntityMission")]
public class EntityMission : Entity
{	
	public float secondsUntilStart;
	public float secondsDuration;
	
	public bool resetStartTimerWhenTurnedOn; // Inclusion of this is a bit of a hack to get the building in the Am Park
		//  to reset the start timer after the first block mission (Neutrailze) has finished
	
	public MissionTypes missionTitleType;
	
	[HideInInspector]
	public float currentMoneyAward = 0.0f;
	
	// Strings for localization purposes. These keys will be searched in \Assets\Resources\Text\MissionDetails.csv
	//  Therefore these strings must match the key in that file.
	public string missionNameKey;
	// Strings for localization purposes. These keys will be searched in \Assets\Resources\Text\MissionDetails.csv
	//  Therefore these strings must match the key in that file.
	public string missionDescriptionKey;
	
	private static readonly string[] missionTitle = new string[]
	{
		"generic",
		"missionTitle01",
		"missionTitle02",
		"missionTitle03",
		"missionTitle04",
		"missionTitle05",
		"missionTitle06",
		"missionTitle07",
		"missionTitle08",
		"missionTitle09",
		"missionTitle10",
		"missionTitle11",
		"missionTitle12",
		"missionTitle13",
		"missionTitle14"
	};
	public string GetMissionTitleResourceFilename()
	{
		string langStr = "en";
		if (Language.CurrentLanguage() == LanguageCode.JA) {
			langStr = "ja";
		}
		
		return "MissionInterstitials/" + missionTitle[(int)missionTitleType] + langStr;
	}

	public ActionCollection onMissionStart; // [OPTIONAL]
	public ActionCollection onMissionTimeout; // [OPTIONAL]
	
	public ActionCollection onMissionCompleteByNPC; // [OPTIONAL]
	public bool missionCompleteByNPC = false;
	public float missionCompleteByNPCChance = 0.1f;
	private bool willFinishEarly = false;
	
	private Timer timer;
	
	public float secondsElapsed { get { return timer.elapsedTime; } }
	public string timeRemainingStr { get { return timer.formattedTimeRemainingString; } }
	public string timeElapsedStr { get { return timer.formattedElapsedTimeString; } }
	public bool IsInMission()
	{
		return missionStarted && !missionEnded;
	}
	public bool IsMissionOver()	{ return missionEnded; }
	public bool IsMissionSuccess() { return missionWasSuccess; }
	
	protected bool missionStarted;
	// Not necessarily a success, but allows to advance through the game.
	protected bool missionEnded;
	protected bool missionWasSuccess;
	protected Agent completedByAgent;
	
	public StageResultLevel stageResultLevelForSuccess;
	public StageResultLevel stageResultLevelForFailure;
	
	public MissionStep[] missionSteps;
	public Entity[] missionEntities;
	
	private Dictionary<string, int> missionStepsDictionary;
	private string[] missionStepsCompleted;
	
	
	protected override void Awake ()
	{
		base.Awake ();
		
		RefreshMissionStepsDictionary();
	}
	
	private bool missionEntitiesHidden = true;
	/// <summary>
	/// -1 is the exact sentinel meaning no pending hide. Update compares against it with !=, so any
	/// other negative value would keep counting down.
	/// </summary>
	private float hideMissionEntitiesTmr = -1.0f; // Time is in seconds. If time is < 0, don't try to hide.
	
	private bool shown1MinRemaining = false;
	private bool shown30SecRemaining = false;
	/// <summary>
	/// This starts above any real remaining time, so the first frame always counts as a new whole
	/// second.
	/// </summary>
	private int lastSecondShown = 999999;
	
	protected override void AwakeWhileLoadingSavedFile()
	{
		// Otherwise we can't make sure that we get an entity onValueChanged for these entities later
		//  and thus get the respawning function triggered.
		if (missionEntitiesHidden)
		{
			// Hidden is pushed onto the entities so that a later change to visible raises their
			// value-changed handling.
			foreach (Entity mEntity in missionEntities)
			{
				if (mEntity != null)
					mEntity.hidden = missionEntitiesHidden;
			}
		}
	}
	
	protected override void AwakeNotLoadingSavedFile()
	{
		missionStarted = false;
		missionEnded = false;
		
		timer = new Timer(true);
		
		missionEntitiesHidden = true;
		foreach (Entity mEntity in missionEntities)
		{
			if (mEntity == null)
			{
				Debug.LogError("null reference in missionEntities list for mission object: " + gameObject.name);
				continue;
			}
			
			// If we don't set this, we can't make sure that we get an entity onValueChanged
			//  for these entities later and thus get the respawning function triggered.
			mEntity.hidden = true;
		}
	}

	protected virtual void Start()
	{
		if (!Stage.instance.isLoadingFromSave)
			timer.Start(secondsUntilStart);
	}
	
	public virtual MissionStep[] GetAllMissionSteps() { return missionSteps; }
	
	protected virtual void RefreshMissionStepsDictionary()
	{
		missionStepsDictionary = new Dictionary<string, int>();
		// Step IDs must be unique, because Dictionary.Add throws on a duplicate key. Every step's
		// done flags are cleared each time the dictionary is rebuilt.
		for (int mix = 0; mix < missionSteps.Length; mix++)
		{
			missionSteps[mix].onStepCompleteDone = false;
			missionSteps[mix].onStepEnabledDone = false;
			missionSteps[mix].onStepUnableToCompleteDone = false;
			missionStepsDictionary.Add(missionSteps[mix].stepID, mix);
		}
		// Completed IDs are kept when the step count is unchanged, and the array is reallocated
		// empty when steps were added.
		if (missionStepsCompleted == null || missionStepsCompleted.Length != missionSteps.Length)
			missionStepsCompleted = new string[missionSteps == null ? 0 : missionSteps.Length];
	}
	
	private void OnMissionStepEnabled(MissionStep step)
	{
		if (step.onStepEnabledDone)
			return;
		
		if (step.arrowDestination != null)
			ActionHUDTargetArrow.ActStandalone(step.arrowDestination.gameObject, true);
		
		step.onStepEnabledDone = true;
	}
	
	private void OnMissionStepUnableToComplete(MissionStep step)
	{
		if (step.onStepUnableToCompleteDone)
			return;
		
		step.onStepUnableToCompleteDone = true;
	}
	private void OnMissionStepCompleted(MissionStep step)
	{
		if (step.onStepCompleteDone)
			return;
		
		DoActions(step.onStepComplete);
		
		step.onStepCompleteDone = true;
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		missionStarted = es2reader.Read<bool>(GUID + "MissionStarted");
		missionEnded = es2reader.Read<bool>(GUID + "MissionEnded");
		missionWasSuccess = es2reader.Read<bool>(GUID + "MissionWasSuccess");
		missionEntitiesHidden = es2reader.Read<bool>(GUID + "MissionEntitiesHidden");
		
		timer = new Timer(false);
		// The timer is rebuilt from the saved duration, then fast-forwarded by the saved elapsed
		// time, so a restored countdown resumes where it stopped.
		timer.Start(es2reader.Read<float>(GUID + "TimerDuration"));
		timer.AdvanceSeconds(es2reader.Read<float>(GUID + "TimerElapsedSeconds"));
		
		currentMoneyAward = es2reader.Read<float>(GUID + "CurrentMoneyAward");
		string completedByAgentGUID = es2reader.Read<string>(GUID + "CompletedByAgent");
		if (!string.IsNullOrEmpty(completedByAgentGUID))
			completedByAgent = Agent.AgentWithGUID(completedByAgentGUID);
		stageResultLevelForSuccess = (StageResultLevel)es2reader.Read<int>(GUID + "StageResultLevelForSuccess");
		stageResultLevelForFailure = (StageResultLevel)es2reader.Read<int>(GUID + "StageResultLevelForFailure");
		// Extra saved entries beyond the current step count are ignored. Empty strings go back to
		// null, because null marks a free slot.
		if (es2reader.TagExists(GUID + "MissionStepsCompleted"))
		{
			string[] loadedMSC = es2reader.ReadArray<string>(GUID + "MissionStepsCompleted");
			missionStepsCompleted = new string[missionSteps == null ? 0 : missionSteps.Length];
			for (int iMSC = 0; iMSC < missionStepsCompleted.Length; iMSC++)
			{
				if (iMSC >= loadedMSC.Length)
					break;
				missionStepsCompleted[iMSC] = string.IsNullOrEmpty(loadedMSC[iMSC]) ? null : loadedMSC[iMSC];
			}
		}
		willFinishEarly = es2reader.Read<bool>(GUID + "WillFinishEarly");
		shown1MinRemaining = es2reader.Read<bool>(GUID + "Shown1MinRemaining");
		shown30SecRemaining = es2reader.Read<bool>(GUID + "Shown30SecRemaining");
		lastSecondShown = es2reader.Read<int>(GUID + "LastSecondShown");
		
		foreach (MissionStep mStep in missionSteps)
		{
			if (mStep == null || string.IsNullOrEmpty(mStep.stepID))
				continue;
			
			// Per-step flags are keyed by step ID. A save that lacks them keeps the values reset
			// in Awake.
			if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "stepOCD" + mStep.stepID))
			{
				mStep.onStepCompleteDone = es2reader.Read<bool>(GUID + "stepOCD" + mStep.stepID);
				mStep.onStepEnabledDone = es2reader.Read<bool>(GUID + "stepOED" + mStep.stepID);
				mStep.onStepUnableToCompleteDone = es2reader.Read<bool>(GUID + "stepOUTCD" + mStep.stepID);
			}
		}
		
		// The timing settings are read only if present, so older saves keep the Inspector values.
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "secondsUntilStart"))
			secondsUntilStart = es2reader.Read<float>(GUID + "secondsUntilStart");
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "secondsDuration"))
			secondsDuration = es2reader.Read<float>(GUID + "secondsDuration");
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "resetStartTimerWhenTurnedOn"))
			resetStartTimerWhenTurnedOn = es2reader.Read<bool>(GUID + "resetStartTimerWhenTurnedOn");
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "hideMissionEntitiesTmr"))
			hideMissionEntitiesTmr = es2reader.Read<float>(GUID + "hideMissionEntitiesTmr");
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		es2writer.Write<bool>(missionStarted, GUID + "MissionStarted");
		es2writer.Write<bool>(missionEnded, GUID + "MissionEnded");
		es2writer.Write<bool>(missionWasSuccess, GUID + "MissionWasSuccess");
		es2writer.Write<bool>(missionEntitiesHidden, GUID + "MissionEntitiesHidden");
		
		es2writer.Write<float>(timer.duration, GUID + "TimerDuration");
		es2writer.Write<float>(timer.elapsedTime, GUID + "TimerElapsedSeconds");
		
		es2writer.Write<float>(currentMoneyAward, GUID + "CurrentMoneyAward");
		es2writer.Write<string>(completedByAgent != null ? completedByAgent.GUID : string.Empty, GUID + "CompletedByAgent");
		es2writer.Write<int>((int)stageResultLevelForSuccess, GUID + "StageResultLevelForSuccess");
		es2writer.Write<int>((int)stageResultLevelForFailure, GUID + "StageResultLevelForFailure");
		if (missionStepsCompleted != null && missionStepsCompleted.Length > 0)
		{
			string[] toWrite = new string[missionStepsCompleted.Length];
			for (int iMSC = 0; iMSC < toWrite.Length; iMSC++)
			{
				// Null slots are written as empty strings, and loading turns them back into null.
				if (missionStepsCompleted[iMSC] == null)
					toWrite[iMSC] = string.Empty;
				else
					toWrite[iMSC] = missionStepsCompleted[iMSC];
			}
			es2writer.Write<string>(toWrite, GUID + "MissionStepsCompleted");
		}
		es2writer.Write<bool>(willFinishEarly, GUID + "WillFinishEarly");
		es2writer.Write<bool>(shown1MinRemaining, GUID + "Shown1MinRemaining");
		es2writer.Write<bool>(shown30SecRemaining, GUID + "Shown30SecRemaining");
		es2writer.Write<int>(lastSecondShown, GUID + "LastSecondShown");
		
		foreach (MissionStep mStep in missionSteps)
		{
			if (mStep == null || string.IsNullOrEmpty(mStep.stepID))
				continue;
			es2writer.Write<bool>(mStep.onStepCompleteDone, GUID + "stepOCD" + mStep.stepID);
			es2writer.Write<bool>(mStep.onStepEnabledDone, GUID + "stepOED" + mStep.stepID);
			es2writer.Write<bool>(mStep.onStepUnableToCompleteDone, GUID + "stepOUTCD" + mStep.stepID);
		}
		
		es2writer.Write<float>(secondsUntilStart, GUID + "secondsUntilStart");
		es2writer.Write<float>(secondsDuration, GUID + "secondsDuration");
		es2writer.Write<bool>(resetStartTimerWhenTurnedOn, GUID + "resetStartTimerWhenTurnedOn");
		es2writer.Write<float>(hideMissionEntitiesTmr, GUID + "hideMissionEntitiesTmr");
	}

	protected virtual void MissionStart()
	{
		Debug.Log(gameObject.name + " MissionStart");
		missionStarted = true;
		
		if (missionCompleteByNPC)
			willFinishEarly = Random.value < missionCompleteByNPCChance;
		else
			willFinishEarly = false;
		
		currentMoneyAward = 0.0f;
	
		Stage.instance.OnMissionStarted(this);
		
		timer.Start(secondsDuration);
		DoActions(onMissionStart);
		
		// Steps without prerequisites are enabled at start, and the others are enabled in
		// TryCompleteStep.
		foreach (MissionStep ms in missionSteps)
		{
			if (ms.prerequisiteStepIDs == null || ms.prerequisiteStepIDs.Length <= 0)
				OnMissionStepEnabled(ms);
		}
		
		missionEntitiesHidden = false;
		foreach(Entity mEntity in missionEntities)
		{
			if (mEntity != null)
				mEntity.hidden = false;
		}
	}
	
	/**
	 * For Advanced Editors
	 * byAgent should be a runner. If no agent is passed in, it is assumed that it was the player.
	 */
	public void Fail(Agent byAgent)
	{
		if (byAgent == null)
			byAgent = Stage.instance.playerAgent; // Just in case.
		OnMissionEndFailure(byAgent);
	}
	
	/**
	 * For Advanced Editors
	 * byAgent should be a runner. If no agent is passed in, it is assumed that it was the player.
	 */
	public void Succeed(Agent byAgent)
	{
		if (byAgent == null)
			byAgent = Stage.instance.playerAgent; // Just in case.
		OnMissionEndSuccess(byAgent);
	}
	
	private void MissionEnd_HideEntities()
	{
		hideMissionEntitiesTmr = -1.0f;
		missionEntitiesHidden = true;
		foreach (Entity mEntity in missionEntities)
		{
			if (mEntity != null)
				mEntity.hidden = true;
		}
	}
	
	/**
	 * For Advanced Editors
	 * Returns the Agent which completed the mission
	 * If NULL is returned, then the mission either timed out or is still
	 * incomplete entirely, so there is no such agent that completed it.
	 */
	public Agent GetCompletingAgent()
	{
		return completedByAgent;
	}
	
	protected virtual void OnMissionEndSuccess(Agent byAgent)
	{
		missionEnded = true;
		missionStarted = false;
		missionWasSuccess = true;
		
		ActionHUDTargetArrow.ActStandalone(null, true);
		
		// The stage result level only ever rises. Success raises it to this mission's level unless
		// it is already higher.
		Stage.instance.stageResultLevel = (int)stageResultLevelForSuccess< (int)Stage.instance.stageResultLevel
			? Stage.instance.stageResultLevel : stageResultLevelForSuccess;
		
		timer.enabled = false;
		missionEntitiesHidden = true;
		hideMissionEntitiesTmr = 10.0f;
		completedByAgent = byAgent;
		
		Stage.instance.OnMissionCleared(this, byAgent);
	}
	
	protected virtual void OnMissionEndFailure(Agent byAgent, bool hideEntitiesImmediate = false)
	{
		missionEnded = true;
		missionStarted = false;
		missionWasSuccess = false;
		
		ActionHUDTargetArrow.ActStandalone(null, true);
		
		// This uses the same rule as success: never lower the stage result.
		Stage.instance.stageResultLevel = (int)stageResultLevelForFailure < (int)Stage.instance.stageResultLevel
			? Stage.instance.stageResultLevel : stageResultLevelForFailure;
		
		timer.enabled = false;
		missionEntitiesHidden = true;
		if (hideEntitiesImmediate)
			MissionEnd_HideEntities();
		else
			hideMissionEntitiesTmr = 10.0f;
		completedByAgent = null;
		
		Stage.instance.OnMissionFailed(this, byAgent);
	}
	
	private void MissionEndTimeout()
	{
		missionEnded = true;
		missionStarted = false;
		missionWasSuccess = false;
		
		ActionHUDTargetArrow.ActStandalone(null, true);
		
		DoActions(onMissionTimeout);
		// Try running the normal failing method by default, just to make sure it gets called.
		// Only call it if the called methods did not already include failure or success, and only run the timeout actions.
		if (onMissionTimeout == null
			|| (
				!onMissionTimeout.Contains(typeof(ActionMissionFailure))
				&& !onMissionTimeout.Contains(typeof(ActionMissionSuccess))
			)
		)
		{	Fail(null);	}
	}
	
	protected virtual void Update()
	{
		// Entities are hidden 10 seconds after the mission ends. This runs before the on and ended
		// checks so it still fires once the mission is over.
		if (hideMissionEntitiesTmr != -1.0f)
		{
			hideMissionEntitiesTmr -= Time.deltaTime;
			if (hideMissionEntitiesTmr <= 0.0f)
			{
				MissionEnd_HideEntities();
			}
		}
		
		// If we are disabled, do not count down the mission.
		if (!on || missionEnded)
			return;
		
		if (missionStarted)
		{	
			// The NPC finish is held back until 80% of the duration has passed. With 300 seconds
			// it can fire from 240 seconds onward.
			if (willFinishEarly && timer.percentTimeElapsed >= 0.8f)
			{	// This helps prevent it from finishing too early
				
				List<Agent> runnerList = new List<Agent>();
				IList<Agent> tempRunnerList = Agent.GetAllAgents(Agent.AgentType.Runner);
				foreach (Agent aRunner in tempRunnerList)
				{
					if (!aRunner.IsDead)
						runnerList.Add(aRunner);
				}
				if (runnerList != null && runnerList.Count > 0)
				{
					int randomRunnerIX = Random.Range(0, runnerList.Count);
					
					// The result level is captured before Succeed, which raises it to the success
					// level; it is restored afterwards so an NPC finish never improves the stage
					// result beyond what failure would give.
					StageResultLevel prevStageResultLevel = (int)stageResultLevelForFailure < (int)Stage.instance.stageResultLevel
						? Stage.instance.stageResultLevel : stageResultLevelForFailure;
					
					DoActions(onMissionCompleteByNPC);
					Succeed(runnerList[randomRunnerIX]);
					
					Stage.instance.stageResultLevel = prevStageResultLevel;
					return;
				}
				else
				{
					// If no runners are alive to 'finish', then just continue on with the mission.
					// Ultimately, it should line up so that the magician has to do the task on his own anyway.
					willFinishEarly = false;
				}
			}
			
			if (timer.percentTimeElapsed >= 1.0f) {
				// Called reached the timeout! Time's up!
				MissionEndTimeout();
			}
			else {
				// The remaining whole seconds only ever decrease, so each value reaches
				// OnTimerRemainingWholeDigit once. With 300 seconds and 10.4 elapsed, the floor is
				// 289.
				if (Mathf.FloorToInt(timer.duration - timer.elapsedTime) < lastSecondShown)
				{
					lastSecondShown = Mathf.FloorToInt(timer.duration - timer.elapsedTime);
					OnTimerRemainingWholeDigit(lastSecondShown);
				}
				
				GameObject closestToTargetArrow = null;
				float closestMissionStepDistance = 9999999.0f;
				
				foreach (MissionStep mStep in missionSteps)
				{
					if (mStep.arrowDestination == null)
						continue;
					if (mStep.onStepCompleteDone)
						continue;
					// If the step was not enabled, do not consider it.
					if (!mStep.onStepEnabledDone)
						continue;
					float stepDistance = Vector3.Distance(Stage.instance.playerAgent.transform.position, mStep.arrowDestination.transform.position);
					if (stepDistance < closestMissionStepDistance)
					{
						closestMissionStepDistance = stepDistance;
						closestToTargetArrow = mStep.arrowDestination;
					}
				}
				
				ActionHUDTargetArrow.ActStandalone(closestToTargetArrow, true);
			}
		}
		else
		{
			// The start is also held until the stage start time, so a zero-second wait still
			// cannot start the mission before the stage begins.
			if (!missionStarted && timer.percentTimeElapsed >= 1.0f
				&& Time.time >= Stage.instance.stageStartTime) {
				// Called is actively waiting until the mission starts.
				MissionStart();
			}
		}
	}
	
	protected override void OnValueChanged(bool newValue)
	{
		if (resetStartTimerWhenTurnedOn && newValue && timer != null)
		{
			// Inclusion of this is a bit of a hack to get the building in the Am Park
			//  to reset the start timer after the first block mission (Neutrailze) has finished
			timer.Start(secondsUntilStart);
		}
	}
		
	public void RestartStartTimer()
	{
		if (timer != null)
			timer.Start(secondsUntilStart);
	}
	
	public MissionStep MissionStepByID(string stepID)
	{
		if (!missionStepsDictionary.ContainsKey(stepID))
			return null;
		
		int missionStepIndex = missionStepsDictionary[stepID];
		
		return missionSteps[missionStepIndex];
	}
	
	public bool HaveStepPrereqsBeenCompleted(string[] stepPrereqs)
	{
		if (stepPrereqs == null || stepPrereqs.Length <= 0)
			return true;
		
		foreach (string aPrereqStepID in stepPrereqs)
		{
			bool isPrereqComplete = false;
			foreach (string aCompletedStepID in missionStepsCompleted)
			{
				if (aPrereqStepID == aCompletedStepID)
				{
					isPrereqComplete = true;
					break;
				}
			}
			if (!isPrereqComplete)
				return false;
		}
		
		return true;
	}
	
	public bool CanCompleteAction(string stepID)
	{
		if (IsMissionOver())
			return false;
		
		MissionStep missionStep = MissionStepByID(stepID);
		if (missionStep != null && HaveStepPrereqsBeenCompleted(missionStep.prerequisiteStepIDs))
			return true;
		
		return false;
	}
	
	private void OnTimerRemainingWholeDigit (int digit)
	{
		// The 30-second check comes first and also marks the 1-minute popup as shown. If time
		// jumps straight under 30, only one popup appears.
		if (!shown30SecRemaining && digit <= 30)
		{
			shown1MinRemaining = true;
			shown30SecRemaining = true;	
			GameUI.instance.PopinMission30SecLeft();
		}
		else if (!shown1MinRemaining && digit <= 60)
		{
			shown1MinRemaining = true;
			GameUI.instance.PopinMission1MinLeft();
		}
	}
	
	// Returns 0 if the step was already completed.
	// Returns 1 if the step beloings, and has been marked completed
	// Returns 2 on error, e.g. there was no place to fit the step
	private int TryCompleteStep_SetArrayStrings(string stepID)
	{
		for (int ix = 0; ix < missionStepsCompleted.Length; ix++)
		{
			// If it's already added, do not attempt to add it more than once.
			if (missionStepsCompleted[ix] == stepID)
				return 0;
		}
		for (int ix = 0; ix < missionStepsCompleted.Length; ix++)
		{
			if (missionStepsCompleted[ix] == null)
			{
				missionStepsCompleted[ix] = stepID;
				return 1;
			}
		}
		
		return 2;
	}
	public bool TryCompleteStep(string stepID)
	{
		if (IsMissionOver())
			return false;
		
		MissionStep mStep = MissionStepByID(stepID);
		if (mStep != null)
		{
			if (CanCompleteAction(stepID))
			{
				int setStringsResult = TryCompleteStep_SetArrayStrings(stepID);
				
				// A repeat completion still reports true, but the step actions do not fire again.
				if (setStringsResult == 0)
					return true; // If it is already completed, it's not really completed this time, but it's completed.
				
				if (setStringsResult == 1)
				{
					// Completing a step can satisfy prerequisites of other steps, so every step is
					// rechecked. The enable handler does nothing for steps already enabled.
					foreach (MissionStep ms in missionSteps)
					{
						if (HaveStepPrereqsBeenCompleted(ms.prerequisiteStepIDs))
							OnMissionStepEnabled(ms);
					}
					OnMissionStepCompleted(mStep);
					return true;
				}
				if (setStringsResult == 2)
					Debug.Log("Something went wrong in EntityMission.cs TryCompleteAction(string stepID) function");
			}
			
			// This runs for a known step whose prerequisites are unmet, or when no free slot is
			// left.
			OnMissionStepUnableToComplete(mStep);
		}
		
		return false;
	}
	
	private void DoActions(ActionCollection actionsCollection)
	{
		if (actionsCollection == null)
			return;
		
		actionsCollection.Act(null);
	}
}
