/*
 * Attaches a dialog trigger to an agent and runs a multi-part NPC conversation when the player
 * taps the context button or a tutorial starts it. The agent is either given directly or is the
 * one a spawner produces, which is polled for. Entering the trigger offers the Interact button.
 * Starting fires the start actions, gives parts without their own camera angle the shared angle,
 * and passes this object to GameUI and a dialog cutscene. The dialog methods read and advance a
 * part index that is -1 while no dialog runs. The close hooks restore the player and camera, then
 * fire the end actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityTriggerNPCDialogInterface")]
public class EntityTriggerNPCDialogInterface : Entity, IAgentNPCDialogResultTarget, IAgentInteractTarget
{
	public EntitySpawn attachToSpawner;
	public Agent attachToAgent;
	public DialogManager.DialogPart[] dialogParts;
	public Transform cameraViewAngle;
	public bool deactivateOtherWindows = true;
	public TutorialEntityDialogPos position = TutorialEntityDialogPos.Bottom;

	public Action[] triggerOnDialogEnd;
	public Action[] triggerOnDialogStart;

	#region Private Vars

	/// <summary>
	/// -1 marks no open dialog, and IsDialogActive and GetCurrentCameraAngle treat any index
	/// outside the parts array as inactive.
	/// </summary>
	private int currentDialogIx = -1;

	private Agent attachedAgent;
	private Agent initiatingAgent;

	#endregion

	#region NPCDialog

	public DialogManager.DialogPart[] getDialogParts()
	{
		return dialogParts;
	}

	public string GetPortraitResourceLocation()
	{
		// Precondition: a dialog is running, so the index is 0 or more.
		return dialogParts[currentDialogIx].portraitResourceName;
	}

	public string GetDialogString()
	{
		return Language.Get(dialogParts[currentDialogIx].dialogLocalizationKey, "NPCDialogs");
	}

	public string GetPortraitName()
	{
		return Language.Get(dialogParts[currentDialogIx].portraitNameLocalizationKey, "NPCDialogs");
	}

	public Transform GetCurrentCameraAngle()
	{
		if (currentDialogIx >= dialogParts.Length || currentDialogIx < 0)
		{
			return null;
		}
		return dialogParts[currentDialogIx].cameraAngle;
	}

	public bool IsDialogActive()
	{
		if (currentDialogIx >= dialogParts.Length || currentDialogIx < 0)
		{
			return false;
		}
		return true;
	}

	public void ActivateDialogForTutorialOperator()
	{
		if (!on)
			return;
		
		// The tutorial path always credits the stage's player agent, and unlike a tap it does not
		// hide that agent.
		initiatingAgent = Stage.instance.playerAgent;

		foreach (Action action in triggerOnDialogStart)
		{
			if (action != null)
			{
				action.Act(initiatingAgent);
			}
		}

    // Parts without their own angle inherit cameraViewAngle, as on a tap.
    for (int i = 0; i < dialogParts.Length; i++)
      if (dialogParts[i].cameraAngle == null)
        dialogParts[i].cameraAngle = cameraViewAngle;

		currentDialogIx = 0;

		// Because the loop above copied the shared angle into empty parts, this branch is reached
		// only when both are null, and then the camera just zooms instead of running a cutscene.
		if (dialogParts[0].cameraAngle == null && cameraViewAngle == null)
		{
			Stage.instance.playerCameraGroup.ZoomTo(0, .33f, new Vector3(0, .5f, 0), 2, 2);
		}
		else
		{
			CutsceneController.NewCustscene<NPCDialogCutsceneController>().Do(this);
		}

		GameUI.instance.ConfigureNPCDialogInterface(this, position, deactivateOtherWindows);
	}

	#endregion

	#region NPCDialogInterface

	public void OnUIButtonTap(Agent sender)
	{
		if (!on)
			return;
		
		if (sender == null)
			return;

		initiatingAgent = sender;

		foreach (Action action in triggerOnDialogStart)
		{
			if (action != null)
			{
				action.Act(sender);
			}
		}

		// Non-player senders still fire the start actions, but no dialog opens for them.
		if (initiatingAgent.agentType == Agent.AgentType.Player)
		{
      for (int i = 0; i < dialogParts.Length; i++)
        if (dialogParts[i].cameraAngle == null)
          dialogParts[i].cameraAngle = cameraViewAngle;

			initiatingAgent.hidden = true;
			currentDialogIx = 0;

			if (dialogParts[0].cameraAngle == null && cameraViewAngle == null)
			{
				Stage.instance.playerCameraGroup.ZoomTo(0, .33f, new Vector3(0, .5f, 0), 2, 2);
			}
			else
			{
				CutsceneController.NewCustscene<NPCDialogCutsceneController>().Do(this);
			}

			GameUI.instance.ConfigureNPCDialogInterface(this, position, deactivateOtherWindows);
		}
	}

	public void OnUIButtonHolding(Agent sender) { }

	#endregion

	#region IAgentNPCDialogReceiver

	public bool WillConversationContinue()
	{
		// For example, with 3 parts, index 1 continues because 2 < 3, but index 2 does not.
		if (currentDialogIx + 1 >= dialogParts.Length)
			return false;
		return true;
	}

	public void ContinueToNextConversationPart()
	{
		currentDialogIx++;
		// Clamps at the last part so the getters never index past the array.
		if (currentDialogIx >= dialogParts.Length)
			currentDialogIx = dialogParts.Length - 1;
	}

	public void OnDialogInterfaceWillClose()
	{
		// An agent still in a hiding place stays hidden after the dialog.
		if (initiatingAgent.hidingPlace == null)
		{
			initiatingAgent.hidden = false;
		}

		Stage.instance.playerCameraGroup.ZoomDefault(0, .33f, false);

		// Returning to -1 makes IsDialogActive report false.
		currentDialogIx = -1;
	}

	public void OnDialogInterfaceClosed()
	{
		foreach (Action action in triggerOnDialogEnd)
		{
			if (action != null)
			{
				action.Act(initiatingAgent);
			}
		}

		// The initiator is cleared only after the end actions, so they still receive the agent.
		initiatingAgent = null;
	}
	
	#endregion

	protected override void OnValueChanged(bool newValue)
	{
		// Switching off while this is the context target resets the button, so the Interact button
		// no longer points here.
		if (!newValue && GameUI.instance.IsContextTarget(this))
		{
			GameUI.instance.ConfigureDefaultContextButton();
		}
	}

	#region Setup

	void Start()
	{
		// Missing setup is only logged, and Start carries on.
		if (dialogParts == null || dialogParts.Length <= 0)
		{
			Debug.LogError("Error: 'dialogParts' property on EntityTriggerNPCDialogInterface script is missing");
		}
		else
		{
			foreach (DialogManager.DialogPart part in dialogParts)
			{
				if (part.dialogLocalizationKey == null || part.dialogLocalizationKey.Length <= 0)
				{
					Debug.LogError("Error: 'part.dialogLocalizationKey' property on EntityTriggerNPCDialogInterface script is missing");
				}
			}
		}
		if (collider == null || !collider.isTrigger)
		{
			Debug.LogError("Error: Objects with the script 'EntityTriggerNPCDialogInterface' require a trigger collider to be attached.");
		}

		if (attachToAgent != null)
		{
			AttachToAgent(attachToAgent);
		}
		else if (attachToSpawner != null)
		{
			StartCoroutine(DoWatchAttachedSpawner());
		}
		else
		{
			// With neither an agent nor a spawner, the trigger is switched off, and every entry
			// point checks this.
			Debug.LogError("Error: EntityTriggerNPCDialogInterface must have a reference to a pre-existing agent or an agent spawner.");
			on = false;
		}
	}

	private void AttachToAgent(Agent a)
	{
		// Parenting with an identity local transform makes the trigger collider follow the agent.
		gameObject.transform.parent = a.gameObject.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localRotation = Quaternion.identity;
		attachedAgent = a;
	}

	IEnumerator DoWatchAttachedSpawner()
	{
		// Held off while waiting; restored to its previous state once attached.
		bool wasOn = on;
		on = false;

		while (attachedAgent == null)
		{
			// Polls every half second until the spawner reports an object, then attaches once and
			// stops.
			if (attachToSpawner.GetSpawnedGameObject() != null)
			{
				AttachToAgent(attachToSpawner.GetSpawnedGameObject().GetComponent<Agent>());
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}

		on = wasOn;
	}

	#endregion

	#region Trigger

	public void OnTriggerEnter(Collider other)
	{
		if (!on)
			return;

		// Until attachment completes, the trigger offers no button.
		if (attachedAgent == null)
			return;

		Agent a = other.GetComponent<Agent>();

		if (a != null && a.agentType == Agent.AgentType.Player)
		{
			if (a.agentType == Agent.AgentType.Player)
			{
				GameUI.instance.ConfigureContextButton(ContextButtonIcon.Interact, this);
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (!on)
			return;

		if (attachedAgent == null)
			return;

		Agent a = other.GetComponent<Agent>();

		if (a != null && a.agentType == Agent.AgentType.Player)
		{
			GameUI.instance.ConfigureDefaultContextButton();
		}
	}

	#endregion

}
