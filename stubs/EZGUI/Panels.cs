// Stand-in for EZ GUI's panels, transitions and UIManager (global namespace), written for this project:
// UIPanelBase / UIPanel / UIBistateInteractivePanel (BringIn shows the panel's object, Dismiss hides it; the
// transition ends at once, so IsTransitioning is false afterwards, and the delegates waiting for its end run),
// EZTransition / EZTransitionList / AnimParams (the transition records a panel or control carries),
// UIPanelManager (brings in one panel, dismissing the current one, and goes back through the panels shown) and
// UIManager (one per scene, made on first use: blockInput and the camera UI rays come from).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimParams
{
	public float delay;
	public float duration;
}

[Serializable]
public class EZTransition
{
	public string name;
	public AnimParams[] animParams = new AnimParams[0];

	public EZTransition()
	{
		name = "";
	}

	public EZTransition(string n)
	{
		name = n;
	}
}

[Serializable]
public class EZTransitionList
{
	public EZTransition[] list;

	public EZTransitionList()
	{
		list = new EZTransition[0];
	}

	public EZTransitionList(EZTransition[] l)
	{
		list = l ?? new EZTransition[0];
	}
}

public abstract class UIPanelBase : MonoBehaviour, IUIObject
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	// Place of the panel for UIPanelManager.BringIn(int).
	public int index;

	// One transition per UIPanelManager.SHOW_MODE, in that order.
	[SerializeField]
	protected EZTransitionList transitions = new EZTransitionList(new EZTransition[]
	{
		new EZTransition("Bring In Forward"),
		new EZTransition("Bring In Back"),
		new EZTransition("Dismiss Forward"),
		new EZTransition("Dismiss Back")
	});

	bool transitioning;

	public bool IsTransitioning
	{
		get { return transitioning; }
	}

	public virtual void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public virtual void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	internal EZTransition TransitionFor(UIPanelManager.SHOW_MODE mode)
	{
		int i = (int)mode;
		if (transitions == null || transitions.list == null || i >= transitions.list.Length)
			return null;
		return transitions.list[i];
	}

	internal void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bringIn = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
		transitioning = true;
		if (bringIn)
			gameObject.SetActive(true);
		// Nothing is drawn, so the transition is over at once.
		transitioning = false;
		if (!bringIn)
			gameObject.SetActive(false);
	}
}

public class UIPanel : UIPanelBase
{
	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		return TransitionFor(mode);
	}
}

// A panel toggled between shown and dismissed (drop-down lists).
public class UIBistateInteractivePanel : UIPanelBase
{
}

// Shows one of its child panels at a time.
public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward,
		BringInBack,
		DismissForward,
		DismissBack
	}

	public UIPanelBase initialPanel;

	UIPanelBase curPanel;
	readonly List<UIPanelBase> history = new List<UIPanelBase>();

	// Dismisses the current panel (remembered for MoveBack) and brings in panel.
	public void BringIn(UIPanelBase panel)
	{
		if (panel == null)
			return;
		UIPanelBase current = CurrentPanel();
		if (current != null && current != panel)
		{
			current.StartTransition(SHOW_MODE.DismissForward);
			history.Add(current);
		}
		curPanel = panel;
		panel.StartTransition(SHOW_MODE.BringInForward);
	}

	// Brings in the panel whose index is panelIndex.
	public void BringIn(int panelIndex)
	{
		foreach (UIPanelBase p in Panels())
		{
			if (p.index == panelIndex)
			{
				BringIn(p);
				return;
			}
		}
		Debug.LogWarning("UIPanelManager \"" + name + "\" has no panel with index " + panelIndex + ".");
	}

	// Dismisses the current panel and brings back the one shown before it; false when there is none.
	public bool MoveBack()
	{
		while (history.Count > 0)
		{
			UIPanelBase previous = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			if (previous == null)
				continue;
			UIPanelBase current = CurrentPanel();
			if (current != null && current != previous)
				current.StartTransition(SHOW_MODE.DismissBack);
			curPanel = previous;
			previous.StartTransition(SHOW_MODE.BringInBack);
			return true;
		}
		return false;
	}

	// The panel showing: the last one brought in, else the initial panel or another of the manager's panels
	// that is active.
	UIPanelBase CurrentPanel()
	{
		if (curPanel != null)
			return curPanel;
		if (initialPanel != null && initialPanel.gameObject.activeInHierarchy)
			return initialPanel;
		foreach (UIPanelBase p in Panels())
		{
			if (p.gameObject.activeInHierarchy)
				return p;
		}
		return null;
	}

	// The panels below this manager that no nearer manager owns.
	List<UIPanelBase> Panels()
	{
		List<UIPanelBase> found = new List<UIPanelBase>();
		foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true))
		{
			Transform t = p.transform;
			while (t != null && t.GetComponent<UIPanelManager>() == null)
				t = t.parent;
			if (t == transform)
				found.Add(p);
		}
		return found;
	}
}

// The scene's UI input manager.
public class UIManager : MonoBehaviour
{
	static UIManager current;

	// Taps are ignored while set.
	public bool blockInput;

	[SerializeField]
	Camera uiCamera;

	public static UIManager instance
	{
		get
		{
			if (current == null)
				current = FindObjectOfType<UIManager>();
			if (current == null)
				current = new GameObject("UIManager").AddComponent<UIManager>();
			return current;
		}
	}

	internal static bool InputBlocked
	{
		get { return current != null && current.blockInput; }
	}

	// The camera UI rays are cast from: the one set, else the main camera.
	public Camera rayCamera
	{
		get
		{
			if (uiCamera == null)
				uiCamera = Camera.main;
			return uiCamera;
		}
		set { uiCamera = value; }
	}

	void Awake()
	{
		if (current == null)
			current = this;
	}

	void OnDestroy()
	{
		if (current == this)
			current = null;
	}
}
