using UnityEngine;

/// <summary>
/// Countdown polled by its owner. It clocks itself on game time (Time.time), so it stands still
/// while the game is paused with Time.timeScale 0 and runs faster while the intro is skipped, and
/// it counts only while enabled. Start sets a new duration, clears the elapsed time and runs the
/// timer; AdvanceSeconds adds time that has already passed, as when a saved game is restored. The
/// elapsed time never passes the duration, so a finished timer reads 100 % elapsed and 0 left.
/// </summary>
public class Timer
{
	private float _duration;
	private float _elapsedBeforeRun;
	private float _runStartTime;
	private bool _enabled;

	public Timer(bool startEnabled)
	{
		_enabled = startEnabled;
		_runStartTime = Time.time;
	}

	public bool enabled
	{
		get { return _enabled; }
		set
		{
			if (_enabled == value)
				return;
			if (value)
			{
				_runStartTime = Time.time;
			}
			else
			{
				_elapsedBeforeRun += Time.time - _runStartTime;
			}
			_enabled = value;
		}
	}

	public float duration
	{
		get { return _duration; }
	}

	public float elapsedTime
	{
		get
		{
			float elapsed = _elapsedBeforeRun;
			if (_enabled)
				elapsed += Time.time - _runStartTime;
			return Mathf.Clamp(elapsed, 0f, _duration);
		}
	}

	/// <summary>
	/// 0 at the start, 1 once the duration has passed; a timer of no duration counts as done.
	/// </summary>
	public float percentTimeElapsed
	{
		get
		{
			if (_duration <= 0f)
				return 1f;
			return elapsedTime / _duration;
		}
	}

	public float percentTimeRemaining
	{
		get { return 1f - percentTimeElapsed; }
	}

	/// <summary>
	/// Whole seconds left as "mm:ss", e.g. 09:59 with 599.4 s left.
	/// </summary>
	public string formattedTimeRemainingString
	{
		get { return FormatSeconds(_duration - elapsedTime); }
	}

	/// <summary>
	/// Whole seconds elapsed as "mm:ss".
	/// </summary>
	public string formattedElapsedTimeString
	{
		get { return FormatSeconds(elapsedTime); }
	}

	public void Start(float durationSec)
	{
		_duration = durationSec;
		_elapsedBeforeRun = 0f;
		_runStartTime = Time.time;
		_enabled = true;
	}

	public void AdvanceSeconds(float seconds)
	{
		_elapsedBeforeRun += seconds;
	}

	private static string FormatSeconds(float seconds)
	{
		int whole = Mathf.FloorToInt(seconds);
		if (whole < 0)
			whole = 0;
		return string.Format("{0:00}:{1:00}", whole / 60, whole % 60);
	}
}
