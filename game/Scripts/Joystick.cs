/*
 * Turns pointer input into a floating on-screen stick. A drag, or an idle event while no finger is
 * held, latches that finger: the background sprite is placed at the touch point, and the knob
 * follows the finger within latchBoundary pixels of it. OnInput screens out deleted, disabled or
 * hidden states, then runs OnInputEZ, which updates the latch, the tap counts and the position and
 * positionNoClip outputs. Update and OnInputEZ share failsafeResetTimer: each input refills it to
 * 30, and Update resets the stick when it runs out while unpaused, or when input is blocked or
 * disabled.
 */
using UnityEngine;

[AddComponentMenu("Game/Controllers/Joystick")]
public class Joystick : AutoSpriteControlBase
{
	public enum Direction
	{
		NONE,
		UP,
		RIGHT,
		DOWN,
		LEFT,
		UP_RIGHT,
		DOWN_RIGHT,
		DOWN_LEFT,
		UP_LEFT
	}

	public PackedSprite joystickKnob;

	public PackedSprite joystickBackground;

	public BoxCollider joystickTouchPad;

	public bool normalize = true;

	public float deadZone = 0.1f;

	public bool catchUpToTouchX;

	public bool catchUpToTouchY;

	public bool blockInput;

	public Camera uiCamera;

	public Vector2 maxPosition = new Vector2(2.5f, 2.5f);

	public float latchBoundary = 40f;

	[HideInInspector]
	public Vector2 position;

	[HideInInspector]
	public Vector2 positionNoClip;

	[HideInInspector]
	public bool changeColorOverInput;

	public int tapCount;

	private float tapTimeWindow;

	private int lastFingerId = -1;

	private float tapTimeDelta = 0.43f;

	private Rect defaultRect;

	private Vector2 latchPoint = Vector2.zero;

	private Vector2 guiTouchOffset = Vector2.zero;

	public Vector3 startPosition;

	private float catchupToFingerAccumulator;

	/// <summary>
	/// Starts at 3, so the stick resets after a few unpaused frames unless input arrives first.
	/// </summary>
	private int failsafeResetTimer = 3;

	protected TextureAnim[] states = new TextureAnim[1]
	{
		new TextureAnim("Normal")
	};

	/// <summary>
	/// The setter discards assignments, so the single "Normal" state always stays.
	/// </summary>
	public override TextureAnim[] States
	{
		get => states;
		set
		{
		}
	}

	public override EZTransitionList[] Transitions
	{
		get => null;
		set
		{
		}
	}

	private float lastTap = -999f;

	protected override void Awake()
	{
		base.Awake();
		if (joystickKnob != null)
		{
			joystickKnob.Hide(val: true);
		}
		if (joystickBackground != null)
		{
			joystickBackground.Hide(val: true);
		}
		startPosition = base.transform.position;
	}

	private void Reset()
	{
		if (joystickKnob != null)
		{
			joystickKnob.Hide(val: true);
		}
		if (joystickBackground != null)
		{
			joystickBackground.Hide(val: true);
		}
		lastFingerId = -1;
		tapCount = 0;
		base.transform.position = startPosition;
		if (joystickKnob != null)
		{
			joystickKnob.transform.localPosition = Vector3.zero;
		}
		position.x = 0f;
		position.y = 0f;
		positionNoClip.x = 0f;
		positionNoClip.y = 0f;
	}

	public override EZTransitionList GetTransitions(int index)
	{
		return null;
	}

	private void LatchTouch(int fingerId, Vector2 touchPosition)
	{
		if (joystickKnob != null)
		{
			joystickKnob.Hide(val: false);
		}
		if (joystickBackground != null)
		{
			joystickBackground.Hide(val: false);
		}
		lastFingerId = fingerId;
		latchPoint = touchPosition;
		if (joystickBackground != null)
		{
			// The depth is one unit short of the far clip plane, which keeps the background inside
			// the camera's view.
			joystickBackground.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(latchPoint.x, latchPoint.y, uiCamera.farClipPlane - 1f));
		}
	}

	private void Update()
	{
		// While the time scale is below 0.1, the failsafe timer is frozen, so a paused game does
		// not reset the stick.
		if (!(Time.timeScale < 0.1f))
		{
			failsafeResetTimer--;
			if (blockInput || !controlIsEnabled || failsafeResetTimer <= 0)
			{
				Reset();
			}
		}
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (base.deleted)
		{
			return;
		}
		if (!m_controlIsEnabled || IsHidden())
		{
			base.OnInput(ref ptr);
			return;
		}
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
		// The delegate may have disabled or hidden the control, so the check is repeated.
		if (!m_controlIsEnabled || IsHidden())
		{
			base.OnInput(ref ptr);
			return;
		}
		// Any exception from OnInputEZ is swallowed, so base.OnInput still runs.
		try
		{
			OnInputEZ(ref ptr);
		}
		catch
		{
		}
		base.OnInput(ref ptr);
	}

	protected void OnInputEZ(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (Time.realtimeSinceStartup - lastTap < 0.7f)
			{
				if (Stage.instance != null && Stage.instance.playerCameraGroup != null)
				{
					Stage.instance.playerCameraGroup.OnDoubleTapCamJoystick();
				}
				// Clearing lastTap makes a third quick tap start a new pair rather than fire a
				// second double tap.
				lastTap = -999f;
			}
			else
			{
				lastTap = Time.realtimeSinceStartup;
			}
		}
		failsafeResetTimer = 30;
		if (!ptr.active)
		{
			Reset();
			return;
		}
		int id = ptr.id;
		Vector2 touchPosition = ptr.devicePos;
		Vector2 rawOffset = Vector2.zero;
		// Only a drag latches here. A plain press is counted as a tap by the branch below.
		if (lastFingerId == -1 && ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			lastTap = -999f;
			LatchTouch(id, touchPosition);
		}
		if (lastFingerId == id)
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
				tapTimeWindow = tapTimeDelta;
			}
			rawOffset = touchPosition - latchPoint;
			Vector2 clippedOffset = rawOffset;
			// The offset is clipped to a circle. For example, (60,80) has length 100; with a
			// boundary of 40 it becomes (24,32).
			if (rawOffset.sqrMagnitude > latchBoundary * latchBoundary)
			{
				clippedOffset = rawOffset.normalized * latchBoundary;
			}
			if (catchUpToTouchX || catchUpToTouchY)
			{
				catchupToFingerAccumulator += Time.deltaTime;
				// Each 0.025 s step closes 10% of the remaining gap, so n steps give 1 - 0.9^n. A
				// 0.05 s frame gives 2 steps and 0.19. The knob offset was taken before this move,
				// but the background uses the moved latch.
				int steps = Mathf.FloorToInt(catchupToFingerAccumulator / 0.025f);
				if (steps > 0)
				{
					catchupToFingerAccumulator -= (float)steps * 0.025f;
					float lerpAmount = 0f;
					float remaining = 1f;
					for (int i = 0; i < steps; i++)
					{
						lerpAmount += remaining * 0.1f;
						remaining = 1f - lerpAmount;
					}
					Vector2 caughtUpPoint = Vector2.Lerp(latchPoint, touchPosition, lerpAmount);
					if (catchUpToTouchX)
					{
						latchPoint.x = caughtUpPoint.x;
					}
					if (catchUpToTouchY)
					{
						latchPoint.y = caughtUpPoint.y;
					}
				}
			}
			if (joystickBackground != null)
			{
				joystickBackground.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(latchPoint.x, latchPoint.y, uiCamera.farClipPlane - 1f));
			}
			if (joystickKnob != null)
			{
				joystickKnob.gameObject.transform.localPosition = new Vector3(clippedOffset.x, clippedOffset.y, -0.1f);
			}
			guiTouchOffset = clippedOffset;
			// A release inside the tap window counts a tap, and a second tap clears the count.
			// Otherwise the stick resets.
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
			{
				if (tapTimeWindow > 0f)
				{
					tapCount++;
					tapTimeWindow = tapTimeDelta;
					if (tapCount >= 2)
					{
						tapTimeWindow = 0f;
						tapCount = 0;
					}
				}
				else
				{
					Reset();
				}
			}
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			tapTimeWindow = tapTimeDelta;
			tapCount++;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE)
		{
			if (tapTimeWindow <= 0f && lastFingerId == -1)
			{
				LatchTouch(id, touchPosition);
			}
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && tapTimeWindow > 0f)
		{
			tapCount++;
			tapTimeWindow = tapTimeDelta;
			if (tapCount >= 2)
			{
				tapTimeWindow = 0f;
				tapCount = 0;
			}
		}
		if (lastFingerId == -1)
		{
			return;
		}
		// Dividing by the boundary maps the clipped offset to the range -1..1. A raw offset of
		// (100,0) with a boundary of 40 gives position.x 1 and positionNoClip.x 2.5. For an event
		// from another finger, rawOffset stays zero, so positionNoClip drops to zero while
		// position keeps the last clipped offset.
		float inverseBoundary = 1f / latchBoundary;
		position.x = guiTouchOffset.x * inverseBoundary;
		position.y = guiTouchOffset.y * inverseBoundary;
		positionNoClip.x = rawOffset.x * inverseBoundary;
		positionNoClip.y = rawOffset.y * inverseBoundary;
		if (position.y > 1f)
		{
			position.y = 1f;
		}
		if (position.y < -1f)
		{
			position.y = -1f;
		}
		if (position.x > 1f)
		{
			position.x = 1f;
		}
		if (position.x < -1f)
		{
			position.x = -1f;
		}
		if (position.magnitude < deadZone)
		{
			position = Vector2.zero;
		}
		if (changeColorOverInput)
		{
			Color color = Color.white;
			// The tint applies only beyond maxPosition. With the default 2.5, a value of exactly
			// 2.5 stays white, and anything past it turns to (1, 0.6, 0.6).
			if (positionNoClip.x < (0f - maxPosition.x) || positionNoClip.x > maxPosition.x || positionNoClip.y < (0f - maxPosition.y) || positionNoClip.y > maxPosition.y)
			{
				color.g -= 0.4f;
				color.b -= 0.4f;
			}
			joystickKnob.SetColor(color);
			joystickBackground.SetColor(color);
		}
	}
}
