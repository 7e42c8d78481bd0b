/*
 * Collects a fixed-length digit code for an IAgentKeyCodeEntryTarget.
 * ConfigureKeyCodeEntryInterface sets the target and clears the input. Digit buttons append
 * through KeypadAppend up to the target's GetCodeLength, and backspace removes the last digit.
 * Closing delivers the code only when it is full length; otherwise Finish reports a cancellation.
 * Every input handler does nothing while the panel is transitioning.
 */
using UnityEngine;
using System.Collections;

public class GameUIWindow_KeypadPROManager : GameUIWindow 
{
	public UIPanel EZGUIPanel;
	public SpriteText outputLabel;
	
	/// <summary>
	/// Set only when a complete code is delivered, and reset on each opening. Finish reads it to
	/// decide whether to report a cancellation.
	/// </summary>
	bool codeSentToTarget = false;
	
	protected override IEnumerator Do()
	{
		Begin();
			
		EZGUIPanel.BringIn();
		
		// No code was entered yet
		codeSentToTarget = false;
			
		// Distribute that we opened
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIShown, HUDElements.KeypadWindow.ToString());
		
		yield break;
	}
	
	// Tell the target cancelled
	public override void Finish() 
	{
		if(EZGUIPanel.gameObject.activeSelf) {
			EZGUIPanel.Dismiss();
		}
		
		if(!codeSentToTarget)
		{
			keyCodeEntryTarget.OnCodeEntryCanceled(Stage.instance.playerAgent);
		}
		
		keyCodeEntryTarget = null;
		keyCodeBuilderString = string.Empty;
		outputLabel.Text = string.Empty;

		base.Finish();
		
		//Distribute that we closed
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIClosed, HUDElements.KeypadWindow.ToString());
	}
	

	// Target interface
	IAgentKeyCodeEntryTarget keyCodeEntryTarget = null;
	/// <summary>
	/// Stays null until ConfigureKeyCodeEntryInterface or Finish assigns it, so the keypad handlers
	/// need a configure call first.
	/// </summary>
	string keyCodeBuilderString;
	
	public void ConfigureKeyCodeEntryInterface(IAgentKeyCodeEntryTarget newCodeEntryTarget)
	{
		keyCodeEntryTarget = newCodeEntryTarget;
		keyCodeBuilderString = string.Empty;
		outputLabel.Text = string.Empty;
	}
	
	public void KeypadPROCloseTapped(object sender)
	{
		if(EZGUIPanel.IsTransitioning)
			return;
		
		AudioManager.OneShot("GUIListSelect");
		
		
		// With a code length of 4, "123" goes to Finish as a cancellation, and "1234" is passed to
		// OnCodeEntered.
		if(keyCodeBuilderString.Length == keyCodeEntryTarget.GetCodeLength())
		{
			// Code entered
			codeSentToTarget = true;
			
			keyCodeEntryTarget.OnCodeEntered(Stage.instance.playerAgent, keyCodeBuilderString);
			// The target is cleared before Finish runs. Since codeSentToTarget is already true,
			// Finish does not call the cancel method on it.
			keyCodeEntryTarget = null;
			keyCodeBuilderString = string.Empty;
			outputLabel.Text = string.Empty;
			Finish();
		}
		else
		{
			// Code not entered
			Finish ();
		}
	}
	
	void KeypadAppend(string character)
	{
		if(EZGUIPanel.IsTransitioning)
			return;
		
		// When the code is already full, the digit is dropped and a warning sound plays.
		if(keyCodeBuilderString.Length >= keyCodeEntryTarget.GetCodeLength())
		{
			AudioManager.OneShot("GUIWarning");
			return;
		}
		
		keyCodeBuilderString += character;
		outputLabel.Text = keyCodeBuilderString;
		AudioManager.OneShot("GUIListSelect");
	}
	
	void KeypadBackspace()
	{
		if(EZGUIPanel.IsTransitioning)
			return;
		
		if(keyCodeBuilderString.Length <= 0)
			return;
		
		keyCodeBuilderString = keyCodeBuilderString.Substring(0, keyCodeBuilderString.Length - 1);
		outputLabel.Text = keyCodeBuilderString;
		
		AudioManager.OneShot("GUIListSelect");
	}
	
	public void KeypadPROBackspaceTapped(object sender)
	{
		KeypadBackspace();
	}
	
	public void KeypadPRO0Tapped(object sender)
	{
		KeypadAppend("0");
	}
	
	public void KeypadPRO1Tapped(object sender)
	{
		KeypadAppend("1");
	}
	
	public void KeypadPRO2Tapped(object sender)
	{
		KeypadAppend("2");
	}
	
	public void KeypadPRO3Tapped(object sender)
	{
		KeypadAppend("3");
	}
	
	public void KeypadPRO4Tapped(object sender)
	{
		KeypadAppend("4");
	}
	
	public void KeypadPRO5Tapped(object sender)
	{
		KeypadAppend("5");
	}
	
	public void KeypadPRO6Tapped(object sender)
	{
		KeypadAppend("6");
	}
	
	public void KeypadPRO7Tapped(object sender)
	{
		KeypadAppend("7");
	}
	
	public void KeypadPRO8Tapped(object sender)
	{
		KeypadAppend("8");
	}
	
	public void KeypadPRO9Tapped(object sender)
	{
		KeypadAppend("9");
	}
	
}
