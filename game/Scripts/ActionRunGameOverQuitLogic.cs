/*
 * Finds the game over window in the scene and calls its quit handler. If there is no such window,
 * nothing happens.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionRunGameOverQuitLogic")]
public class ActionRunGameOverQuitLogic : Action {

    public override void Act (Agent subject)
    {
    	GameUIWindow_GameOver gameOverWin = GameObject.FindObjectOfType<GameUIWindow_GameOver>();
    	if (gameOverWin != null)
    		gameOverWin.GameOver_Quit(null);
    }
}
