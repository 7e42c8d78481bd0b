using UnityEngine;

/// <summary>
/// Base of the item detail popups (shop, change clothes): formats the stat lines and spins the
/// 3-D preview of the item.
/// </summary>
public class RunForMoneyItemDetailPopup : MonoBehaviour
{
	private GameObject _spinObject;
	private float _spinDegreesPerSecond;
	private float _lastSpinTime;

	/// <summary>
	/// "Name: value" for a stat, the name from the MyPageUI sheet (e.g. StatSpeed); the value is
	/// green with a plus sign above zero, red below zero, white at zero.
	/// </summary>
	protected string FormatStatText(string statLocKey, int value)
	{
		string valueText;
		if (value > 0)
		{
			valueText = "[#00FF00]+" + value;
		}
		else if (value < 0)
		{
			valueText = "[#FF0000]" + value;
		}
		else
		{
			valueText = "[#FFFFFF]" + value;
		}
		return "[#00DDFF]" + Language.Get(statLocKey, "MyPageUI") + ": " + valueText;
	}

	/// <summary>
	/// Tilts obj by tiltDegrees about its x axis and keeps turning it about the vertical axis at
	/// degreesPerSecond in real time (the popups also show while the game is paused). A new call
	/// replaces the object spun before.
	/// </summary>
	protected void SetObjectToSpin(GameObject obj, float degreesPerSecond, float tiltDegrees)
	{
		_spinObject = obj;
		_spinDegreesPerSecond = degreesPerSecond;
		_lastSpinTime = Time.realtimeSinceStartup;
		if (obj != null)
		{
			obj.transform.localRotation = Quaternion.Euler(tiltDegrees, 0f, 0f);
		}
	}

	protected virtual void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = now - _lastSpinTime;
		_lastSpinTime = now;
		if (_spinObject != null)
		{
			_spinObject.transform.rotation = Quaternion.Euler(0f, _spinDegreesPerSecond * delta, 0f) * _spinObject.transform.rotation;
		}
	}
}
