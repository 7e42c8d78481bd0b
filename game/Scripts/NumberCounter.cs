/*
 * Animates a shown number toward a target value over duration seconds and pushes it to an optional
 * progress bar and text.
 */
using UnityEngine;

public class NumberCounter : MonoBehaviour
{
	private float _currentValue;

	public float minValue;

	public UIProgressBar progressBar;

	public SpriteText spriteText;

	private float previousValue;

	private float displayValue;

	private float t;

	public float duration = 1.5f;

	public float maxValue = 100f;

	public float currentValue
	{
		get
		{
			return _currentValue;
		}
		set
		{
			// Restarts the animation from the value currently shown. For example, going from 20 to
			// 80 with a 1.5 s duration shows 50 at t = 0.75.
			if (value != _currentValue)
			{
				t = 0f;
				previousValue = displayValue;
				_currentValue = value;
			}
		}
	}

	public float percent => displayValue / maxValue;

	private void Start()
	{
	}

	public void SetValueImmediately(int aValue)
	{
		_currentValue = aValue;
		previousValue = aValue;
		displayValue = aValue;
		// With a duration above 1, Update keeps running briefly, but it only lerps between equal
		// values.
		t = 1f;
		UpdateDisplay();
	}

	private void Update()
	{
		if (t < duration)
		{
			t += Time.deltaTime;
			displayValue = Mathf.Lerp(previousValue, currentValue, t / duration);
			UpdateDisplay();
		}
	}

	private void UpdateDisplay()
	{
		if (progressBar != null)
		{
			progressBar.Value = percent;
		}
		if (spriteText != null)
		{
			spriteText.Text = Mathf.RoundToInt(displayValue).ToString();
		}
	}
}
