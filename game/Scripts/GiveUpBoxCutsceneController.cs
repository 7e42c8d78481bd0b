/*
 * Runs the sequence when the player gives up at a phone booth. With time paused and input blocked,
 * the camera and agent glide to the booth's entry transforms and the agent plays the booth's
 * animation. A dialog then asks No or Yes: Yes hands over to the stage's give-up handling, and No
 * ends the cutscene through Finish.
 */
using System;
using UnityEngine;
using System.Collections;

public class GiveUpBoxCutsceneController : CutsceneController {
	private Agent _agent;
	private EntityPhoneOutBooth _box;
	private float _camToEntryTime;

	public void Do (Agent agent, EntityPhoneOutBooth box, float camToEntryTime)
	{
		_agent = agent;
		_box = box;
		_camToEntryTime = camToEntryTime;
		StartCoroutine("CutsceneCoroutine");
	}
	
	protected IEnumerator CutsceneCoroutine ()
	{
		// Input is blocked and time paused, but the camera pose is not saved, so Finish leaves the
		// camera where the glide left it.
		Begin (true, false, true);
		
		// If the agent or box is missing, the glide and animation are skipped and the dialog
		// appears at once.
		if (_agent != null && _box != null) {
			Transform camTransform = Stage.instance.playerCameraGroup.transform;
			Transform agentTransform = _agent.transform;
			SetupFollowTransformPathLinear(camTransform, _box.entryAnimCameraTransform, camTransform, _camToEntryTime);
			StartCoroutine("FollowTransformPathLinear");
			
			// Reusing the shared setup fields is fine because the first coroutine already copied
			// them when it started.
			SetupFollowTransformPathLinear(agentTransform, _box.entryTransform, agentTransform, _camToEntryTime);
			StartCoroutine("FollowTransformPathLinear");
			
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime / 2f));
			
			if (_agent.animation[_box.agentAnimName] != null) {
				_agent.animation[_box.agentAnimName].speed = _box.agentAnimSpeed;
				// A negative speed plays the clip backwards, so it starts from its last frame.
				if (_box.agentAnimSpeed < 0) {
					_agent.animation[_box.agentAnimName].time = _agent.animation[_box.agentAnimName].length;
				}
				yield return StartCoroutine(_agent.animation.PlayRT(_box.agentAnimName, false, null));
			} else {
				yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime / 2f));
			}
			
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));
		}
		
		yield return StartCoroutine(GameUI.instance.rfmDialogBox.DoDialog(0f, Language.Get ("GiveUpBoxDlgTitle", "InGameGUI"), Language.Get ("GiveUpBoxDlgMsg", "InGameGUI"), new string[]{Language.Get ("No", "CommonStrings"), Language.Get ("Yes", "CommonStrings")}, new Action<int>(delegate(int j) {
			// Index 1 is the second button, Yes. Finish is not called on this path, so time scale
			// and input stay as the cutscene left them and the cutscene object remains.
			if (j == 1) {
				AudioManager.OneShot("GUIButtonPress");
				UIManager.instance.blockInput = false;
				Stage.instance.playerCameraGroup.cameraController = null;
				Stage.instance.playerAgent.controller1stPerson.controlEnabled = false;
				Stage.instance.playerAgent.controller3rdPerson.controlEnabled = false;
				Stage.instance.playerAgent.navAgent.enabled = false;
				Stage.instance.OnStageSuccessGiveUpBox(true);
			} else {
				AudioManager.OneShot("GUICancel");
				Finish();
			}
		}), SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
	}
}
