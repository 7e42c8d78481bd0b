using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("RfM - Entities/EntityMissionFindHunters")]
public class EntityMissionFindHunters : EntityMission, IAgentInteractTarget
{
	public MissionStep genericFoundHunterStep;
	
	/// <summary>
	/// Any value other than -1 ends the search after that many hunters are found, and the rest are
	/// completed automatically.
	/// </summary>
	public int huntersToFind = -1; // -1 if there is a set number of hunters to find (defined in missionSteps)
	public float distanceRequired = 15.0f;
	
	private AgentHunter[] hunterListToFind;
	private int huntersFound;
	
	private string[] loadingFromSaveGUIDData;
	
	public void OnUIButtonTap(Agent sender) {
		bool tookPhotoOfHunter = false;
		
		for (int ix = 0; ix < hunterListToFind.Length; ix++)
		{
			AgentHunter aHunter = hunterListToFind[ix];
			if (aHunter == null)
				continue;
			
			if (Vector3.Distance(Stage.instance.playerAgent.transform.position ,aHunter.transform.position ) <= distanceRequired
				&& Stage.instance.playerAgent.IsAgentVisible(aHunter) )
			{
				bool didCompleteStep = false;
				
				// Each hunter's step ID is its GUID, created in
				// GenerateAdditionalMissionStepsFromHunterList.
				foreach (MissionStep mStep in missionSteps)
				{
					if (mStep.stepID == aHunter.GUID)
					{
						if (TryCompleteStep(aHunter.GUID))
							didCompleteStep = true;
						break;
					}
				}
				if (didCompleteStep)
				{
					tookPhotoOfHunter = true;
					huntersFound += 1;
					aHunter.HideMissionFindHuntersArrow();
					hunterListToFind[ix] = null;
					
					// Once the target count is reached, the remaining hunters have their steps
					// completed and are cleared, so no further photos count.
					if (huntersFound >= huntersToFind && huntersToFind != -1){
						for (int ix2 = 0; ix2 < hunterListToFind.Length; ix2++)
						{
							if (hunterListToFind[ix2] != null) {
								hunterListToFind[ix2].HideMissionFindHuntersArrow();
								TryCompleteStep(hunterListToFind[ix2].GUID);
								hunterListToFind[ix2] = null;
							}
						}
						break;
					}
				}
			}
		}
		
		if (tookPhotoOfHunter) { AudioManager.OneShot("CameraShutter"); }
		
		GameUI.instance.ConfigureDefaultContextButton();
	}
	
	protected override void OnMissionEndSuccess(Agent byAgent)
	{
		IList<Agent> agentList = Agent.GetAllAgents(Agent.AgentType.Hunter);
		foreach (Agent ag in agentList)
		{
			((AgentHunter)ag).HideMissionFindHuntersArrow();
		}
		
		base.OnMissionEndSuccess(byAgent);
	}
	
	protected override void OnMissionEndFailure(Agent byAgent, bool hideEntitiesImmediate = false)
	{
		IList<Agent> agentList = Agent.GetAllAgents(Agent.AgentType.Hunter);
		foreach (Agent ag in agentList)
		{
			((AgentHunter)ag).HideMissionFindHuntersArrow();
		}
		
		base.OnMissionEndFailure(byAgent, hideEntitiesImmediate);
	}
	
	public void OnUIButtonHolding(Agent sender) {}
	
	private void ReplaceGenericStepIDWithAllNewIDs(MissionStep step, int reqIx, List<MissionStep> newSteps)
	{
		string[] oldReqs = step.prerequisiteStepIDs;
		// The generic prerequisite is replaced by one prerequisite per hunter. With 3 old
		// prerequisites and 4 hunters, the new array has 2 + 4 = 6 entries.
		step.prerequisiteStepIDs = new string[ oldReqs.Length-1 + newSteps.Count];
		int newPosition = 0;
		
		// Copy over all of the prereqs except for the generic one at [reqIx]
		for (int ir = 0; ir < oldReqs.Length; ir++)
		{
			if (ir == reqIx)
				continue;
			step.prerequisiteStepIDs[newPosition] = oldReqs[ir];
			newPosition++;
		}
		// Copy over all of the prereqs from the new step list
		for (int ir = 0; ir < newSteps.Count; ir++)
		{
			step.prerequisiteStepIDs[newPosition] = newSteps[ir].stepID;
			newPosition++;
		}
	}
	
	public override MissionStep[] GetAllMissionSteps()
	{
		MissionStep[] tmpSteps = new MissionStep[missionSteps.Length + 1];
		missionSteps.CopyTo(tmpSteps, 0);
		tmpSteps[tmpSteps.Length-1] = genericFoundHunterStep;
		
		return tmpSteps;
	}
	
	protected override void LoadGameDataInternal (ES2Reader es2reader)
	{
		base.LoadGameDataInternal(es2reader);
		
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "HuntersFound"))
			huntersFound = es2reader.Read<int>(GUID + "HuntersFound");
		if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "HuntersToFindList"))
		{
			string[] hunterGUIDList = es2reader.ReadArray<string>(GUID + "HuntersToFindList");
			// This is a hack to try to make sure that this continues on a previously loaded game,
			//  despite being a dynamically loaded list... Note, we skip doing it if the mission is done, because
			//  the steps callback methods are not splsit into Awake stuffs.
			if (missionStarted && !missionEnded)
			{
				GenerateAdditionalMissionStepsFromHunterList(hunterGUIDList);
				loadingFromSaveGUIDData = hunterGUIDList;
			}
		}
		else
			hunterListToFind = new AgentHunter[0];
	}
	
	protected override void Start()
	{
		// This must run before base.Start. On load the monitor restarts using the saved GUIDs.
		if (Stage.instance.isLoadingFromSave && missionStarted)
			StartCoroutine( DoMonitorPlayerLineOfSight(loadingFromSaveGUIDData) );
		
		base.Start();
	}
	
	protected override void SaveGameDataInternal (ES2Writer es2writer)
	{
		base.SaveGameDataInternal(es2writer);
		
		es2writer.Write<int>(huntersFound, GUID + "HuntersFound");
		
		if (hunterListToFind != null && hunterListToFind.Length > 0)
		{
			string[] toWrite = new string[hunterListToFind.Length];
			int hix = 0;
			foreach (AgentHunter ah in hunterListToFind)
			{
				toWrite[hix] = ah != null ? ah.GUID : string.Empty;
				++hix;
			}
			
			es2writer.Write<string>(toWrite, GUID + "HuntersToFindList");
		}
	}
	
	private IEnumerator DoMonitorPlayerLineOfSight(string[] hunterListToFindGUIDs = null)
	{
		// We delay 100ms to make sure that the editor has time in slower mobile devices to run the Start coroutine
		// nicely.
		yield return new WaitForSeconds(0.1f);
		
		// Empty GUIDs become null slots, which count as already found.
		if (hunterListToFindGUIDs != null)
		{
			hunterListToFind = new AgentHunter[hunterListToFindGUIDs.Length];
			int hix = 0;
			foreach (string hunterGUID in hunterListToFindGUIDs)
			{
				hunterListToFind[hix] = string.IsNullOrEmpty(hunterGUID) ? null : Agent.AgentWithGUID(hunterGUID) as AgentHunter;
				++hix;
			}
		}
		
		while (!missionEnded)
		{
			bool alldone = true;
			bool canInteract = false;
			
			for (int ix = 0; ix < hunterListToFind.Length; ix++)
			{
				if (hunterListToFind[ix] != null)
				{
					hunterListToFind[ix].ShowMissionFindHuntersArrow();
					alldone = false;
				}
					
				// If we already found an interactable agent up here, don't continue checking.
				if (!canInteract)
				{
					AgentHunter hunter = hunterListToFind[ix];
					if (hunter == null)
						continue;
				
					if (Vector3.Distance(Stage.instance.playerAgent.transform.position ,hunter.transform.position ) <= distanceRequired
						&& Stage.instance.playerAgent.IsAgentVisible(hunter) )
					{
						GameUI.instance.ConfigureContextButton(ContextButtonIcon.Camera, this);
						canInteract = true;
					}
				}
			}
			
			if (alldone)
				break;
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void GenerateAdditionalMissionStepsFromHunterList(Agent[] hunters)
	{
		string[] huntersGUID = new string[hunters.Length];
		for (int ix = 0; ix < hunters.Length; ix++)
			huntersGUID[ix] = hunters[ix].GUID;
		
		GenerateAdditionalMissionStepsFromHunterList(huntersGUID);
	}
	
	private void GenerateAdditionalMissionStepsFromHunterList(string[] guids)
	{
		List<MissionStep> newSteps = new List<MissionStep>();
		
		int providedHunterCount = 0;
		// Make a copy of the generic step for each hunter
		foreach (string huntGUID in guids)
		{
			// Empty GUIDs from saves get no step.
			if (string.IsNullOrEmpty(huntGUID))
				continue;
			MissionStep tempStepForGenericHunter = (MissionStep)genericFoundHunterStep.Copy();
			tempStepForGenericHunter.stepID = huntGUID;
			newSteps.Add(tempStepForGenericHunter);
			providedHunterCount++;
		}
		
		// Replace existing requirements on the generic step ID with steps from the new added steps list.
		foreach (MissionStep ms in missionSteps)
		{
			int ix = 0;
			foreach (string reqStr in ms.prerequisiteStepIDs)
			{
				if (reqStr == genericFoundHunterStep.stepID)
				{
					ReplaceGenericStepIDWithAllNewIDs(ms, ix, newSteps);
					break;
				}
				ix++;
			}
		}
		// Copy all over
		MissionStep[] oldMissionSteps = missionSteps;
		// The per-hunter steps are appended after the authored steps, so the dictionary must be
		// rebuilt.
		missionSteps = new MissionStep[oldMissionSteps.Length + newSteps.Count];
		oldMissionSteps.CopyTo(missionSteps, 0);
		newSteps.CopyTo(missionSteps, oldMissionSteps.Length);
			
		// Reset the lookup dictionary
		RefreshMissionStepsDictionary();
	}
	
	protected override void MissionStart()
	{
		// A second call while the mission is running would duplicate the per-hunter steps.
		if (missionStarted)
			return;
		
		// Load the list of hunters which are alive into the new array
		IList<Agent> hunters = Agent.GetAllAgents(Agent.AgentType.Hunter);
		int huntersAlive = 0;
		foreach (Agent ag in hunters)
		{
			// Keep in mind that after runners have shot them, this becomes inactive. Rather than a culled state. I guess hunters use a culled state.
			if (ag.gameObject.activeSelf && ag.wasReleasedFromSpawner)
				huntersAlive++;
		}
		hunterListToFind = new AgentHunter[huntersAlive];
		int ax = 0;
		foreach (Agent ag in hunters)
		{
			// Keep in mind that after runners have shot them, this becomes inactive. Rather than a culled state. I guess hunters use a culled state.
			if (ag.gameObject.activeSelf && ag.wasReleasedFromSpawner)
			{
				hunterListToFind[ax] = ag as AgentHunter;
				ax++;
			}
		}
		
		GenerateAdditionalMissionStepsFromHunterList(hunterListToFind);
		
		base.MissionStart();
		
		StartCoroutine( DoMonitorPlayerLineOfSight() );
	}
}
