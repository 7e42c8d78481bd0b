/*
 * Waits out a start countdown, then marks itself started, tells the Stage and runs its start
 * actions once. The timer is built fresh in AwakeNotLoadingSavedFile or rebuilt from the saved
 * duration and elapsed time in LoadGameDataInternal, so Start launches the countdown only for a
 * new game.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityNonMission")]
public class EntityNonMission : Entity
{	
	public float secondsUntilStart;
	
	public NonMissionTypes missionTitle;
	/// <summary>
	/// Indexed by (int)missionTitle, so its order must match NonMissionTypes; a value of 3 or more
	/// is out of range.
	/// </summary>
	private static readonly string[] nonMissionTitle = new string[]
	{
		"missionAmParkStage2_",
		"missionAmParkStage3_",
		"missionShibuyaStage3_"
	};
	public string GetMissionTitleResourceFilename()
	{
		string langStr = "en";
		if (Language.CurrentLanguage() == LanguageCode.JA) {
			langStr = "ja";
		}
		
		// For index 1 in Japanese this gives "MissionInterstitials/missionAmParkStage3_ja".
		return "MissionInterstitials/" + nonMissionTitle[(int)missionTitle] + langStr;
	}
	
	public ActionCollection onMissionStart;
	
	private Timer timer;
	
	protected bool missionStarted;
	
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void AwakeNotLoadingSavedFile()
	{
		missionStarted = false;
		timer = new Timer(true);
	}
	
	private void Start()
	{
		if (!Stage.instance.isLoadingFromSave)
			timer.Start(secondsUntilStart);
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		missionStarted = es2reader.Read<bool>(GUID + "MissionStarted");
		timer = new Timer(false);
		// Starting with the saved duration and then advancing by the saved elapsed seconds resumes
		// the countdown where it stopped.
		timer.Start(es2reader.Read<float>(GUID + "TimerDuration"));
		timer.AdvanceSeconds(es2reader.Read<float>(GUID + "TimerElapsedSeconds"));
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		es2writer.Write<bool>(missionStarted, GUID + "MissionStarted");
		es2writer.Write<float>(timer.duration, GUID + "TimerDuration");
		es2writer.Write<float>(timer.elapsedTime, GUID + "TimerElapsedSeconds");
	}

	
	protected virtual void MissionStart()
	{
		missionStarted = true;
		Stage.instance.OnNonMissionStarted(this);
		DoActions(onMissionStart);
	}
	
	protected virtual void Update()
	{
		if (!on)
			return;
	
		// The missionStarted check keeps this from firing again on later frames.
		if (!missionStarted && timer.percentTimeElapsed >= 1.0f
			&& Time.time >= Stage.instance.stageStartTime) {
			// Called is actively waiting until the mission starts.
			MissionStart();
		}
	}
	
	protected override void OnValueChanged(bool newValue) {}
	
	private void DoActions(ActionCollection actionsCollection)
	{
		if (actionsCollection == null)
			return;
		
		actionsCollection.Act(null);
	}
}
