/*
 * Counts down secondsUntilTrigger while the entity is on and, when the time runs out, fires its
 * actions once, optionally restarting. Update starts the timer on the first enabled frame,
 * refreshes the display text, and calls OnTimerWholeDigit each time the floored remaining seconds
 * drop. It fires only once the stage start time has passed. The started and fired flags, the
 * duration and the elapsed time are saved and restored under the entity GUID, so a loaded timer
 * resumes partway through.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityTriggerTimer")]
public class EntityTriggerTimer : EntityTrigger {
	
	private Timer timer;

	public SpriteText timerDisplay;
	public float secondsUntilTrigger;
	public bool showTimeElapsed;
	public bool resetWhenTurnedOff;
  public bool resetWhenElapsed;

  public Action[] triggerOnTimeElapsed;

  /// <summary>
  /// Not started means Update starts a countdown on its next run, and fired means Update does
  /// nothing more.
  /// </summary>
  bool _timerStarted = false;
  bool _timerElapsedEventTriggered = false;

  int lastSecondShown = 0;
		
	protected override void OnValueChanged(bool newValue)
	{
		// Clearing both flags makes the next frame the entity is on begin a fresh countdown.
		if(resetWhenTurnedOff && !newValue)
		{
      _timerStarted = false;
      _timerElapsedEventTriggered = false;
		}
	}
	
	protected virtual void OnTimerWholeDigit(int digit)
	{
		if(timerDisplay != null)
		{
      timerDisplay.Text = showTimeElapsed ? timer.formattedElapsedTimeString : timer.formattedTimeRemainingString;
		}
	}

  public bool IsDone()
  {
    if(_timerElapsedEventTriggered)
      return true;

    return false;
  }

  public void SetNewTimerDuration(float newduration)
  {
    // A timer that has already fired ignores new durations.
    if (_timerElapsedEventTriggered) return;

    if (!_timerStarted)
    {
      secondsUntilTrigger = newduration;
    }
    else
    {
      // Set high so the next Update's floored remaining time falls below it and OnTimerWholeDigit
      // reports at once.
      lastSecondShown = 9999;
      secondsUntilTrigger = newduration;
      timer = new Timer(true);
      timer.Start(newduration);
    }
  }

  // Update is called once per frame
  void Update()
  {
		if(!on)
			return;
    
    if (_timerElapsedEventTriggered) return;

    if (!_timerStarted)
    {
      if (timer == null)
        timer = new Timer(true);

      lastSecondShown = 99999;
      _timerStarted = true;
      timer.Start(secondsUntilTrigger);

      // if timer is started when the duration is <= 0, then the timer
      // will never trigger.  So we will update it one extra time.
      if (secondsUntilTrigger <= 0)
        Update();
    }
    else if (_timerStarted)
    {

      if (timerDisplay != null)
      {
        timerDisplay.Text = showTimeElapsed ? timer.formattedElapsedTimeString : timer.formattedTimeRemainingString;
      }

      // For example, with a duration of 10 and 2.3 elapsed, floor(7.7) is 7, which is below the
      // previous 8, so digit 7 is reported once.
      if (Mathf.FloorToInt(timer.duration - timer.elapsedTime) < lastSecondShown)
      {
        lastSecondShown = Mathf.FloorToInt(timer.duration - timer.elapsedTime);
        OnTimerWholeDigit(lastSecondShown);
      }

      if (!_timerElapsedEventTriggered && timer.elapsedTime >= timer.duration)
      {
        // only fire once the stage has actually started, so a timer that began
        // before the stage start does not trigger early.
        if (Time.time >= Stage.instance.stageStartTime)
        {
          _timerElapsedEventTriggered = true;

          foreach (Action action in triggerOnTimeElapsed)
          {
            // Elapsed actions receive no agent.
            action.Act(null);
          }

          // Clearing both flags makes the next Update start a new countdown of
          // secondsUntilTrigger.
          if (resetWhenElapsed)
          {
            _timerStarted = false;
            _timerElapsedEventTriggered = false;
          }
        }
      }
    }
  }

  protected override void LoadGameDataInternal(ES2Reader es2reader)
  {
    _timerElapsedEventTriggered = es2reader.Read<bool>(GUID + "EventTriggered");
    _timerStarted = es2reader.Read<bool>(GUID + "TimerStarted");
    if (_timerStarted)
    {
      // The timer restarts with the saved duration and is then advanced by the saved elapsed
      // seconds.
      timer = new Timer(false);
      timer.Start(es2reader.Read<float>(GUID + "TimerDuration"));
      timer.AdvanceSeconds(es2reader.Read<float>(GUID + "TimerElapsedSeconds"));
    }
  }
  
  /// <summary>
  /// Writes the timer state (event triggered, started, duration and elapsed seconds) keyed by GUID.
  /// </summary>
  /// <param name="es2writer"></param>
  protected override void SaveGameDataInternal(ES2Writer es2writer)
  {
    es2writer.Write<bool>(_timerElapsedEventTriggered, GUID + "EventTriggered");
    es2writer.Write<bool>(_timerStarted, GUID + "TimerStarted");
    // Before the first Update no timer exists, so the configured duration and zero elapsed time
    // are saved.
    es2writer.Write<float>(timer == null ? secondsUntilTrigger : timer.duration, GUID + "TimerDuration");
    es2writer.Write<float>(timer == null ? 0 : timer.elapsedTime, GUID + "TimerElapsedSeconds");
  }
}
