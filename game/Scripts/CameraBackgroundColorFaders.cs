/*
 * Fades the camera's background color to a target color over a set duration, starting after a
 * delay that Play sets.
 */
using UnityEngine;

public class CameraBackgroundColorFaders : MonoBehaviour
{
	public float delay;
	public Color color = Color.white;
	public float duration = 0.3f;
	private Color[] _colors;
	
	private bool _started;
	private float _duration;
	private float _delayEnd;
	
	private float _T = 1f;
	
	private void OnEnable()
	{
		if (camera == null)
		{
			_T = 1f;
			return;
		}
		Play();
	}
	
	public void Play()
	{
		_duration = duration;
		_delayEnd = Time.time + delay;
		
		if (_duration <= 0f)
		{
			// Non-positive durations become one second, which keeps the per-frame step in Update
			// finite.
			_duration = 1f;
		}
		_started = false;
	}

	private void Update () 
	{
		if (Time.time < _delayEnd)
		{
			return;
		}
		
		if (!_started)
		{
			_T = 0f;
			// The start color is captured when the delay ends, not when Play is called.
			_colors = new Color[2] {camera.backgroundColor, color};
			_started = true;
		}
		else if (_T < 1f)
		{
			// For example, a duration of 0.3 with 0.1 s frames reaches 1 in three frames.
			_T = Mathf.Clamp01(_T + (Time.deltaTime / _duration));
			camera.backgroundColor = _colors.Lerp(_T);
		}
	}
}
