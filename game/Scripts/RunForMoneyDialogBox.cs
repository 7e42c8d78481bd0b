using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// Modal dialog with a title, a message and one button per label. DoDialog runs as a coroutine:
/// it shows the dialog, waits for a tap (or the timeout), hides it and calls back with the index
/// of the tapped button (0 = first label, e.g. Cancel/No; 1 = second, e.g. Ok/Yes), or -1 on
/// timeout. Buttons the scene did not wire are made on this object as UIButtons named
/// "DialogButton0", "DialogButton1", ...; only the buttons of an open dialog are active.
/// </summary>
public class RunForMoneyDialogBox : MonoBehaviour
{
	/// <summary>
	/// The scene's general-purpose dialog box. A plain RunForMoneyDialogBox takes precedence over
	/// subclasses (keypad, prize popups), so general messages never land in a special dialog.
	/// </summary>
	public static RunForMoneyDialogBox instance;

	public SpriteText 		title;
	public SpriteText 		message;
	public BTButton[] 		buttons;
	public UIPanel 			dialogPanel;
	/// <summary>
	/// Backing sprite sized to the requested width and height, when set.
	/// </summary>
	public SpriteRoot 		background;

	/// <summary>
	/// Index of the tapped button, or -1 while no answer has been given; DoDialog polls it.
	/// </summary>
	private int result = -1;
	private bool doingDialog;

	protected virtual void Awake()
	{
		if (instance == null || (instance.GetType() != typeof(RunForMoneyDialogBox) && GetType() == typeof(RunForMoneyDialogBox)))
		{
			instance = this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// True from the start of a DoDialog until its callback has run.
	/// </summary>
	public bool IsDoingDialog()
	{
		return doingDialog;
	}

	/// <summary>
	/// Called each time the dialog has been brought in, before waiting for a tap.
	/// </summary>
	protected virtual void OnBeganDialog()
	{
	}

	/// <summary>
	/// Maps the sender to its position in buttons; an unknown sender is logged and leaves result
	/// unchanged.
	/// </summary>
	public void OnButtonTap(object sender)
	{
		int index = 0;
		bool err = true;

		if (buttons == null)
		{
			return;
		}
		foreach (BTButton iButton in buttons)
		{
			if ((object)iButton == sender)
			{
				err = false;
				break;
			}
			++index;
		}
		if (err)
		{
			Debug.LogError("RunForMoneyDialogBox button not setup properly. Check Buttons array.");
			return;
		}

		result = index;
	}

	/// <summary>
	/// Shows the dialog and waits for a button. A timeout of zero or less waits until a button is
	/// tapped. A dialog asked for while this box is still showing another waits its turn.
	/// anchor and alignment lay out the message text; width and height size the background.
	/// </summary>
	public IEnumerator DoDialog(float timeout, string titleText, string messageText, string[] buttonsText,
		System.Action<int> f = null,
		SpriteText.Anchor_Pos anchor = SpriteText.Anchor_Pos.Middle_Center,
		SpriteText.Alignment_Type alignment = SpriteText.Alignment_Type.Center,
		float width = 350f, float height = 525f)
	{
		while (doingDialog)
		{
			yield return null;
		}
		doingDialog = true;
		// Reset first so an answer from an earlier run of the dialog cannot end this one at once.
		result = -1;

		if (buttonsText == null)
		{
			buttonsText = new string[0];
		}
		EnsureButtons(buttonsText.Length);

		if (title != null)
		{
			title.Text = titleText;
		}
		if (message != null)
		{
			message.SetAnchor(anchor);
			message.alignment = alignment;
			message.Text = messageText;
		}
		if (background != null)
		{
			background.SetSize(width, height);
		}

		for (int i = 0; i < buttons.Length; ++i)
		{
			bool used = i < buttonsText.Length;
			if (used)
			{
				buttons[i].Text = buttonsText[i];
				buttons[i].scriptWithMethodToInvoke = this;
				buttons[i].methodToInvoke = "OnButtonTap";
			}
			buttons[i].gameObject.SetActive(used);
		}

		if (dialogPanel != null)
		{
			dialogPanel.BringIn();
		}
		LogDialog(titleText, messageText, buttonsText);

		OnBeganDialog();

		float startTime = Time.realtimeSinceStartup;
		// Real time, so the dialog also works while the game is paused (timeScale 0).
		while (result == -1 && (timeout <= 0.0f || Time.realtimeSinceStartup - startTime < timeout))
		{
			yield return new WaitForEndOfFrame();
		}

		if (dialogPanel != null)
		{
			dialogPanel.Dismiss();
		}
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].gameObject.SetActive(false);
		}
		Debug.Log("Dialog \"" + titleText + "\" answered: " + result);

		int answer = result;
		doingDialog = false;
		if (f != null)
		{
			f(answer);
		}
	}

	/// <summary>
	/// Makes sure there is a button for each label, adding UIButton objects named "DialogButton"
	/// + index under this object for those the scene did not wire.
	/// </summary>
	private void EnsureButtons(int count)
	{
		if (buttons == null)
		{
			buttons = new BTButton[0];
		}
		if (buttons.Length >= count)
		{
			return;
		}

		BTButton[] grown = new BTButton[count];
		for (int i = 0; i < count; ++i)
		{
			if (i < buttons.Length && buttons[i] != null)
			{
				grown[i] = buttons[i];
				continue;
			}
			GameObject go = new GameObject("DialogButton" + i);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			grown[i] = go.AddComponent<BTButton>();
		}
		buttons = grown;
	}

	private void LogDialog(string titleText, string messageText, string[] buttonsText)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Dialog \"").Append(titleText).Append("\": ").Append(messageText);
		for (int i = 0; i < buttonsText.Length; ++i)
		{
			sb.Append(" [").Append(buttons[i].gameObject.name).Append(" = ").Append(buttonsText[i]).Append("]");
		}
		Debug.Log(sb.ToString());
	}
}
