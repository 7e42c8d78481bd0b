/*
 * Switches the level between authored map states. Applying a new index sets ambient light and fog,
 * toggles the listed GameObjects and runs the state's action collections. The index is written to
 * and read back from the entity's save data. MissionStep is a serializable step record that can
 * copy itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityMapStatus : Entity
{
    public int CurrentStateIndex;
    public MapState[] StateList;

    public void SetMapStateIndex(int stateIndex)
    {
        UpdateMapStateIndex(stateIndex);
    }

    private void UpdateMapStateIndex(int stateIndex)
    {
        // Re-applying the current index does nothing, and that includes a load whose saved index
        // already matches the field.
        if (CurrentStateIndex != stateIndex)
        {
            CurrentStateIndex = stateIndex;

            RenderSettings.ambientLight = StateList[stateIndex].AmbientColor;

            // Enables run before disables, so an object listed in both ends up inactive.
            foreach (var go in StateList[stateIndex].EnableGameObjects)
                go.SetActive(true);

            foreach (var go in StateList[stateIndex].DisableGameObjects)
                go.SetActive(false);

            RenderSettings.fog = StateList[stateIndex].FogEnable;

            ExecOnChangedActionCollections(stateIndex);
        }
    }

 
    public void ExecOnChangedActionCollections(int stateIndex)
    {
        foreach(var actionObject in StateList[stateIndex].OnChangedActionCollections)
        {
            // Collections on inactive objects are skipped. Because the disables above run first, a
            // collection on an object this state turns off does not run.
            if(!actionObject.gameObject.GetActive())
                continue;
            
            actionObject.Act();
        }
    }

	override protected void LoadGameDataInternal(ES2Reader es2reader)
	{
        base.LoadGameDataInternal(es2reader);
		int currentStateIndex = es2reader.Read<int>(this.GUID + "CurrentStateIndex");
        UpdateMapStateIndex(currentStateIndex);
	}
	override protected void SaveGameDataInternal(ES2Writer es2writer)
	{
        base.SaveGameDataInternal(es2writer);
        es2writer.Write(CurrentStateIndex, this.GUID + "CurrentStateIndex");
	}
}
[System.Serializable]
public class MissionStep {
	public string[] prerequisiteStepIDs;
	public string stepID;
	[HideInInspector]
	public bool onStepCompleteDone;
	[HideInInspector]
	public bool onStepEnabledDone;
	[HideInInspector]
	public bool onStepUnableToCompleteDone;
	public GameObject arrowDestination;
	public ActionCollection onStepComplete;
	public MissionStep Copy () {
		MissionStep s = new MissionStep();
		// The prerequisite list gets its own array, while the other fields are assigned directly.
		s.prerequisiteStepIDs = new string[prerequisiteStepIDs.Length];
		prerequisiteStepIDs.CopyTo(s.prerequisiteStepIDs, 0);
		s.stepID = stepID;
		s.onStepCompleteDone = onStepCompleteDone;
		s.onStepEnabledDone = onStepEnabledDone;
		s.onStepUnableToCompleteDone = onStepUnableToCompleteDone;
		s.arrowDestination = arrowDestination;
		s.onStepComplete = onStepComplete;
		return s;
	}
}
