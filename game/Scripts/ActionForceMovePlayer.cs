/*
 * Hands a scripted move to the player's third-person controller. It finds the object tagged Player
 * and writes the turn-around flag, start time, duration and target position into the controller.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionForceMovePlayer")]
public class ActionForceMovePlayer : Action {

		public float ForceMoveDuration;
		public bool ForceMoveTurnAroundToLast;
		public GameObject ForceMovePosEnd;
	
    public override void Act (Agent subject)
    {
      GameObject objPlayer = GameObject.FindGameObjectWithTag("Player");
      // If the player or its controller is missing, a message is logged and the controller is left
      // unchanged.
      if (objPlayer == null) {
         Debug.Log("### not found player");
         return;
      }

      PlayerController3rdPerson playerCtrl = objPlayer.GetComponent<PlayerController3rdPerson>();
      if (playerCtrl == null) {
         Debug.Log("### not found playerCtrl");
         return;
      }
	
      //Inits
      playerCtrl.ForceMoveInited = false;
      playerCtrl.ForceMoveTurnAroundToLast = this.ForceMoveTurnAroundToLast;
      playerCtrl.ForceMoveTimeStart = Time.time;
      playerCtrl.ForceMoveDuration = this.ForceMoveDuration;
      // The end position is copied now, so moving ForceMovePosEnd afterwards does not change this
      // move.
      playerCtrl.ForceMovePosEnd = this.ForceMovePosEnd.transform.position;
    }
}
