/*
 * Saves the game through the stage whenever it is acted, whatever agent triggered it.
 */
using UnityEngine;


public class ActionAutoSave : Action {

    public override void Act(Agent subject)
    {
			Stage.instance.SaveGame();
    }
}
