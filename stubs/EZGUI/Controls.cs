// Stand-in for EZ GUI's controls and input records (global namespace), written for this project: POINTER_INFO,
// the input delegates, IUIObject / IUIListObject, ControlBase, AutoSpriteControlBase, UIButton, UIRadioBtn,
// UIStateToggleBtn, UIProgressBar, UITextField, UISlider and UIListItemContainer. Controls hold their text, data,
// state and value; a tap (SimulateTap, or EZGUIInput.Press) does what a touch does: the input delegates get
// PRESS then TAP, and on TAP methodToInvoke is sent by message (SendMessage with the control,
// DontRequireReceiver). Disabled, hidden or inactive controls and controls while
// UIManager.blockInput is set ignore taps. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public int id;
	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public Vector3 devicePos;
	public Vector3 inputDelta;
	public Ray ray;
	public Ray prevRay;
	public bool active;
	public bool isTap;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);


public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}

// An item of a UIScrollList: its edges in its own local space and its place in the list.
public interface IUIListObject : IUIObject
{
	Vector2 TopLeftEdge { get; }
	Vector2 BottomRightEdge { get; }
	int Index { get; set; }
	void FindOuterEdges();
	void UpdateCollider();
}

static class ControlText
{
	// The label a control shows its text with, made as a child object when the control has none.
	internal static SpriteText Make(Component owner)
	{
		GameObject go = new GameObject("control_text", typeof(SpriteText));
		go.layer = owner.gameObject.layer;
		go.transform.SetParent(owner.transform, false);
		return go.GetComponent<SpriteText>();
	}

	// Sets a control's text and shows it on its label, making the label once there is text to show.
	internal static string Show(Component owner, ref SpriteText spriteText, string text)
	{
		text = text ?? "";
		if (spriteText == null && text.Length > 0)
			spriteText = Make(owner);
		if (spriteText != null)
			spriteText.Text = text;
		return text;
	}
}

// A control that is not a sprite itself (list item containers).
public abstract class ControlBase : MonoBehaviour, IUIObject
{
	public SpriteText spriteText;

	[SerializeField]
	protected string text = "";

	public virtual string Text
	{
		get { return text; }
		set { text = ControlText.Show(this, ref spriteText, value); }
	}
}

// A control drawn as a sprite with states (buttons, radio buttons, toggles, text fields, progress bars).
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;

	[SerializeField]
	protected string text = "";

	// Any object the game hangs on the control (not copied by Instantiate).
	[HideInInspector]
	[NonSerialized]
	public object data;

	[SerializeField]
	protected bool m_controlIsEnabled = true;

	protected EZInputDelegate inputDelegate;
	protected bool deleted;

	[SerializeField]
	EZTransitionList[] transitionLists = new EZTransitionList[0];

	public virtual string Text
	{
		get { return text; }
		set { text = ControlText.Show(this, ref spriteText, value); }
	}

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	// The transitions of each control state.
	public virtual EZTransitionList[] Transitions
	{
		get { return transitionLists; }
		set { transitionLists = value ?? new EZTransitionList[0]; }
	}

	// A hidden control hides its label too.
	public override void Hide(bool val)
	{
		base.Hide(val);
		if (spriteText != null)
		{
			Renderer r = spriteText.GetComponent<Renderer>();
			if (r != null)
				r.enabled = !val;
		}
	}

	public virtual EZTransitionList GetTransitions(int index)
	{
		EZTransitionList[] lists = Transitions;
		if (lists == null || index < 0 || index >= lists.Length)
			return null;
		return lists[index];
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	// Each control handles its pointer events in its override (input delegates first); the base has no
	// container to pass them on to.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
	}

	// A touch on the control: PRESS, then TAP on release.
	public virtual void SimulateTap()
	{
		if (!TakesInput())
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = this;
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		ptr.active = true;
		OnInput(ref ptr);
		if (deleted || this == null)
			return;
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.active = false;
		ptr.isTap = true;
		OnInput(ref ptr);
	}

	protected virtual void OnDestroy()
	{
		deleted = true;
	}

	internal bool TakesInput()
	{
		if (deleted || this == null || !controlIsEnabled || IsHidden())
			return false;
		if (!gameObject.activeInHierarchy)
			return false;
		return !UIManager.InputBlocked;
	}

	// Delegates first; false when the control is (or the delegates made it) disabled or hidden.
	internal bool PassToDelegates(ref POINTER_INFO ptr)
	{
		if (deleted || !m_controlIsEnabled || IsHidden())
			return false;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		return !deleted && m_controlIsEnabled && !IsHidden();
	}

	// What a control does when its value is taken: methodToInvoke is sent by message.
	internal void RunInvocation(MonoBehaviour script, string method)
	{
		if (script != null && !string.IsNullOrEmpty(method))
			script.SendMessage(method, this, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	[SerializeField]
	CONTROL_STATE m_ctrlState;

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	// DISABLED and controlIsEnabled go together.
	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	public virtual void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (PassToDelegates(ref ptr))
		{
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.PRESS:
				case POINTER_INFO.INPUT_EVENT.DRAG:
					SetControlState(CONTROL_STATE.ACTIVE);
					break;
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
					SetControlState(CONTROL_STATE.NORMAL);
					break;
			}
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
				RunInvocation(scriptWithMethodToInvoke, methodToInvoke);
		}
		base.OnInput(ref ptr);
	}
}

// One of a group of buttons of which one is on. The group is the buttons with the same parent object, or,
// with useParentForGrouping off, the buttons with the same radioGroup number.
public class UIRadioBtn : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public int radioGroup;
	public bool useParentForGrouping = true;

	[SerializeField]
	bool m_value;

	public bool Value
	{
		get { return m_value; }
		set
		{
			m_value = value;
			if (value)
			{
				foreach (UIRadioBtn other in GroupMates())
					other.m_value = false;
			}
		}
	}

	List<UIRadioBtn> GroupMates()
	{
		List<UIRadioBtn> mates = new List<UIRadioBtn>();
		Transform parent = transform.parent;
		bool byParent = useParentForGrouping && parent != null;
		UIRadioBtn[] candidates = byParent ? parent.GetComponentsInChildren<UIRadioBtn>(true) : FindObjectsOfType<UIRadioBtn>();
		foreach (UIRadioBtn c in candidates)
		{
			if (c == this || c == null)
				continue;
			bool cByParent = c.useParentForGrouping && c.transform.parent != null;
			if (byParent ? (cByParent && c.transform.parent == parent) : (!cByParent && c.radioGroup == radioGroup))
				mates.Add(c);
		}
		return mates;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (PassToDelegates(ref ptr) && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Value = true;
			RunInvocation(scriptWithMethodToInvoke, methodToInvoke);
		}
		base.OnInput(ref ptr);
	}
}

// A button that steps through its states on each tap (two states unless States lists more).
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	[SerializeField]
	int m_stateNum;

	public int StateNum
	{
		get { return m_stateNum; }
	}

	int StateCount
	{
		get
		{
			TextureAnim[] s = States;
			return (s != null && s.Length > 2) ? s.Length : 2;
		}
	}

	public void SetToggleState(int s)
	{
		SetToggleState(s, false);
	}

	// Transitions end at once here, so suppressTransition changes nothing.
	public void SetToggleState(int s, bool suppressTransition)
	{
		int count = StateCount;
		m_stateNum = ((s % count) + count) % count;
		curAnimIndex = m_stateNum;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (PassToDelegates(ref ptr) && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SetToggleState(m_stateNum + 1, false);
			RunInvocation(scriptWithMethodToInvoke, methodToInvoke);
		}
		base.OnInput(ref ptr);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField]
	float m_value;

	// Filled part, 0..1.
	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		PassToDelegates(ref ptr);
		base.OnInput(ref ptr);
	}
}

// A text entry field; its label shows what was typed. Typing (EZGUIInput.Type) sends methodToInvoke, as
// committing the entry does.
public class UITextField : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	// Most characters kept; 0 = no limit.
	public int maxLength;

	protected override void Awake()
	{
		base.Awake();
		if (spriteText == null)
			spriteText = ControlText.Make(this);
	}

	public override string Text
	{
		get { return base.Text; }
		set
		{
			string s = value ?? "";
			if (maxLength > 0 && s.Length > maxLength)
				s = s.Substring(0, maxLength);
			base.Text = s;
			if (spriteText == null)
				spriteText = ControlText.Make(this);
		}
	}

	internal void TypeText(string s)
	{
		Text = s;
		RunInvocation(scriptWithMethodToInvoke, methodToInvoke);
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		PassToDelegates(ref ptr);
		base.OnInput(ref ptr);
	}
}

// The scroll bar of a UIScrollList.
public class UISlider : AutoSpriteControlBase
{
	public override void OnInput(ref POINTER_INFO ptr)
	{
		PassToDelegates(ref ptr);
		base.OnInput(ref ptr);
	}
}

// A list item made of child sprites, labels and controls; its edges are found from those children.
public class UIListItemContainer : ControlBase, IUIListObject
{
	[SerializeField]
	Vector2 topLeftEdge;

	[SerializeField]
	Vector2 bottomRightEdge;

	[SerializeField]
	int index;

	[SerializeField]
	bool clipped = true;

	[SerializeField]
	bool hidden;

	readonly List<Component> childParts = new List<Component>();

	public Vector2 TopLeftEdge
	{
		get { return topLeftEdge; }
	}

	public Vector2 BottomRightEdge
	{
		get { return bottomRightEdge; }
	}

	public int Index
	{
		get { return index; }
		set { index = value; }
	}

	// Whether the item is clipped to its list's viewable area (nothing is drawn, so only held).
	public bool Clipped
	{
		get { return clipped; }
		set { clipped = value; }
	}

	// Collects the sprites and labels below the item.
	public void ScanChildren()
	{
		childParts.Clear();
		foreach (SpriteRoot s in GetComponentsInChildren<SpriteRoot>(true))
			childParts.Add(s);
		foreach (SpriteText t in GetComponentsInChildren<SpriteText>(true))
			childParts.Add(t);
	}

	public void Hide(bool tf)
	{
		hidden = tf;
		if (childParts.Count == 0)
			ScanChildren();
		foreach (Component c in childParts)
		{
			if (c == null)
				continue;
			SpriteRoot s = c as SpriteRoot;
			if (s != null)
			{
				s.Hide(tf);
				continue;
			}
			Renderer r = c.GetComponent<Renderer>();
			if (r != null)
				r.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// The box around the item's active, shown sprites (centred on their objects, width x height) and its labels
	// that have text, in the item's local space.
	public void FindOuterEdges()
	{
		bool any = false;
		Vector2 tl = Vector2.zero;
		Vector2 br = Vector2.zero;
		foreach (SpriteRoot s in GetComponentsInChildren<SpriteRoot>())
		{
			if (s.IsHidden() || (s.width == 0f && s.height == 0f))
				continue;
			Take(s.transform, new Vector3(-s.width * 0.5f, s.height * 0.5f, 0f), ref any, ref tl, ref br);
			Take(s.transform, new Vector3(s.width * 0.5f, -s.height * 0.5f, 0f), ref any, ref tl, ref br);
		}
		foreach (SpriteText t in GetComponentsInChildren<SpriteText>())
		{
			if (t.Text.Length == 0)
				continue;
			Take(t.transform, t.TopLeft, ref any, ref tl, ref br);
			Take(t.transform, t.BottomRight, ref any, ref tl, ref br);
		}
		topLeftEdge = tl;
		bottomRightEdge = br;
	}

	void Take(Transform part, Vector3 localCorner, ref bool any, ref Vector2 tl, ref Vector2 br)
	{
		Vector3 p = transform.InverseTransformPoint(part.TransformPoint(localCorner));
		if (!any)
		{
			tl = new Vector2(p.x, p.y);
			br = tl;
			any = true;
			return;
		}
		tl.x = Mathf.Min(tl.x, p.x);
		tl.y = Mathf.Max(tl.y, p.y);
		br.x = Mathf.Max(br.x, p.x);
		br.y = Mathf.Min(br.y, p.y);
	}

	// Fits the item's box collider, when it has one, to its edges.
	public void UpdateCollider()
	{
		BoxCollider bc = GetComponent<BoxCollider>();
		if (bc == null)
			return;
		bc.center = new Vector3((topLeftEdge.x + bottomRightEdge.x) * 0.5f, (topLeftEdge.y + bottomRightEdge.y) * 0.5f, 0f);
		bc.size = new Vector3(bottomRightEdge.x - topLeftEdge.x, topLeftEdge.y - bottomRightEdge.y, 0.001f);
	}
}
