/*
 * Runs a keypad interaction. A player in range gets the EnterKeypadCode context button. Tapping it
 * detaches the camera controller, pauses the game with timeScale 0 and opens GameUI's code entry
 * pointed at this object. GameUI reports back through OnCodeEntered or OnCodeEntryCanceled. Both
 * restore timeScale to 1 before any other check, so the game resumes even when the entity is off
 * or the sender is null. An exact string match selects the correct or incorrect action list, each
 * with its own sound.
 */
using UnityEngine;

/// <summary>
/// EntityTriggerKeypadInterface.cs
/// A interactable object (called on 'Use') that brings up a keypad-like code entry UI.
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerKeypadInterface")]
public class EntityTriggerKeypadInterface : EntityTrigger, IAgentKeyCodeEntryTarget, IAgentInteractTarget
{	
	/// <summary>
	/// The expected code, which Start requires to be non-empty.
	/// </summary>
	public string code;
	public Action[] triggerOnCodeCorrect;
	public Action[] triggerOnCodeIncorrect;
	public Action[] triggerOnCancel;

    void Start()
    {
        if (this.code == null || this.code.Length <= 0)
            Debug.LogError("Error: 'code' property on EntityTriggerKeypadInterface script is missing");

        if (this.collider == null || !this.collider.isTrigger)
            Debug.LogError("Error: Objects with the script 'EntityTriggerKeypadInterface' require a trigger collider to be attached.");
    }

	#region IAgentKeyCodeEntryTarget implementation
	public void OnCodeEntered(Agent sender, string enteredCode)
	{
        // Unpausing comes first so that every early return below still leaves the game running.
        Time.timeScale = 1f;

        if (!on)
            return;

        if (sender == null)
			return;

		// String equality is exact and ordinal. For example, "123" does not match "1234".
		if(enteredCode == code)
		{
            AudioManager.OneShot("GUIPay");

			foreach(Action action in triggerOnCodeCorrect)
			{
				action.Act(sender);
			}
		}
		else
		{
            AudioManager.OneShot("GUIWarning");

            foreach (Action action in triggerOnCodeIncorrect)
			{
				action.Act(sender);
			}
		}
	}
	
	/// <summary>
	/// Returns the length of the expected code to callers through the interface.
	/// </summary>
	public int GetCodeLength()
	{
		return code.Length;
	}
	
	public void OnCodeEntryCanceled(Agent sender)
	{
        Time.timeScale = 1f;

        if (!on)
            return;

        if (sender == null)
			return;

		foreach(Action action in triggerOnCancel)
		{
			action.Act(sender);
		}
	}
	#endregion
	#region IAgentInteractTarget
	/// <summary>
	/// There is no on check here. Any player tap pauses the game and opens the entry UI.
	/// </summary>
	public void OnUIButtonTap(Agent sender)
	{
		if(sender.agentType == Agent.AgentType.Player)
		{
			Stage.instance.playerCameraGroup.cameraController = null;
            Time.timeScale = 0f;
			GameUI.instance.ConfigureKeyCodeEntryInterface(this);
		}
	}
	
	/// <summary>
	/// Holding the button has no effect on a keypad.
	/// </summary>
	public void OnUIButtonHolding(Agent sender)
	{
	}
	#endregion

    /// <summary>
    /// Switching off while the button points here resets it to the default.
    /// </summary>
    protected override void OnValueChanged(bool newValue)
    {
        if (newValue == false && GameUI.instance.IsContextTarget(this))
            GameUI.instance.ConfigureDefaultContextButton();
    }

    bool AgentCanTrigger(Agent a)
    {
        if (a == null)
        {
            return false;
        }

        if (a.agentType != Agent.AgentType.Player)
        {
            return false;
        }
        return true;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!on)
            return;

        Agent agent = other.GetComponent<Agent>();

        if (!AgentCanTrigger(agent))
        {
            return;
        }

        if (agent.agentType == Agent.AgentType.Player)
            GameUI.instance.ConfigureContextButton(ContextButtonIcon.EnterKeypadCode, this);
    }

    public void OnTriggerExit(Collider other)
    {
        if (!on)
            return;

        Agent agent = other.GetComponent<Agent>();

        if (!AgentCanTrigger(agent))
        {
            return;
        }

        // Resets only while this object is still the target, so it does not overwrite another
        // trigger's button.
        if (agent.agentType == Agent.AgentType.Player && GameUI.instance.IsContextTarget(this))
            GameUI.instance.ConfigureDefaultContextButton();
            
    }
}
