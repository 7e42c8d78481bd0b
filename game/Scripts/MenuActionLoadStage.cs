/*
 * Stores the level and stage to play on Game.instance, marks them as started from the menu, and
 * loads that Unity level.
 */
using UnityEngine;

public class MenuActionLoadStage : MenuAction
{
	public string unityLevelName;
	public string stageName;
	
	public override void Act()
	{
	    Game.instance.activeUnityLevelName = this.unityLevelName;
	    Game.instance.activeStageName = this.stageName;
	    // StageManager reads this flag after a save is restored to decide whether to delete that
	    // save.
	    Game.instance.activeUnityLevelLoadedFromMenu = true;
	    LevelLoader.LoadLevel(this.unityLevelName, true);
	}
}
