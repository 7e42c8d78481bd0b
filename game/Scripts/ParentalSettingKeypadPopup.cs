/*
 * Collects up to eight digits typed on an on-screen keypad. Each digit handler appends to a
 * private buffer, backspace removes the last digit, and the label mirrors the buffer after every
 * change. The buffer is reset when a dialog begins, and callers read it through GetInput.
 */
using UnityEngine;

public class ParentalSettingKeypadPopup : RunForMoneyDialogBox
{
	private const int maxLength = 8;
	public SpriteText outputLabel;
	
	/// <summary>
	/// Starts unset, so OnBeganDialog must run before any keypad input.
	/// </summary>
	string keyCodeBuilderString;
	
	public string GetInput()
	{
		return keyCodeBuilderString;
	}
	
	protected override void OnBeganDialog()
	{
		keyCodeBuilderString = string.Empty;
		
		outputLabel.Text = string.Empty;
	}
	
	void KeypadAppend(string character)
	{
		// At eight digits, further taps only play a warning; a ninth digit leaves "12345678"
		// unchanged.
		if (keyCodeBuilderString.Length >= maxLength)
		{
			AudioManager.OneShot("GUIWarning");
			return;
		}
		else
		{
			keyCodeBuilderString = keyCodeBuilderString + character;
			outputLabel.Text = keyCodeBuilderString;
			AudioManager.OneShot("GUIListSelect");
		}
	}
	
	void KeypadBackspace()
	{
		// Backspace on an empty buffer does nothing and plays no sound.
		if (keyCodeBuilderString.Length > 0)
		{
			keyCodeBuilderString = keyCodeBuilderString.Substring(0, keyCodeBuilderString.Length - 1);
			outputLabel.Text = keyCodeBuilderString;
			AudioManager.OneShot("GUIListSelect");
		}
	}
	
	public void KeypadPROBackspaceTapped(object sender)
	{ KeypadBackspace(); }
	
	public void KeypadPRO0Tapped(object sender)
	{ KeypadAppend("0"); }
	
	public void KeypadPRO1Tapped(object sender)
	{ KeypadAppend("1"); }
	
	public void KeypadPRO2Tapped(object sender)
	{ KeypadAppend("2"); }
	
	public void KeypadPRO3Tapped(object sender)
	{ KeypadAppend("3"); }
	
	public void KeypadPRO4Tapped(object sender)
	{ KeypadAppend("4"); }
	
	public void KeypadPRO5Tapped(object sender)
	{ KeypadAppend("5"); }
	
	public void KeypadPRO6Tapped(object sender)
	{ KeypadAppend("6"); }
	
	public void KeypadPRO7Tapped(object sender)
	{ KeypadAppend("7"); }
	
	public void KeypadPRO8Tapped(object sender)
	{ KeypadAppend("8"); }
	
	public void KeypadPRO9Tapped(object sender)
	{ KeypadAppend("9"); }
}
