/*
 * Fires triggerOnFixedTimeReached once when the stage run timer reaches triggerTimeSecondsElapsed.
 * Switching the entity on arms the trigger, and switching it off can disarm it. The done flag
 * latches as soon as the time is reached, whether or not the actions ran. Both flags are saved and
 * loaded.
 */
using UnityEngine;

/// <summary>
/// EntityTriggerAtFixedTime
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerAtFixedTime")]
public class EntityTriggerAtFixedTime : EntityTrigger
{
	// Public Fields:

	public int triggerTimeSecondsElapsed;
	public Action[] triggerOnFixedTimeReached;
    public bool allowRetroactiveTrigger = true;


	// Private Fields:
	
	private bool _eventTriggered = false;
    private bool _eventMayTrigger = false;


	// Public Methods:

	public bool IsDone()
	{
		if(_eventTriggered)
			return true;
		
		return false;
	}


    // Protected Methods:

     protected override void OnValueChanged(bool newValue)
    {
         // Switching off disarms the trigger only when retroactive triggering is not allowed.
         if (newValue == false)
         {
             if (!allowRetroactiveTrigger)
                 _eventMayTrigger = false;
         }
         else if (newValue == true)
         {
             // Example with triggerTimeSecondsElapsed 60: switching on at 45 seconds arms the
             // trigger. Switching on at 75 seconds arms it only when allowRetroactiveTrigger is
             // set.
             if ((Stage.instance.GetRunTimerElapsed() <= triggerTimeSecondsElapsed) || allowRetroactiveTrigger)
                 _eventMayTrigger = true;
             else
                 _eventMayTrigger = false;
         }
     }

	// Private Methods:

	private void Update()
	{
        if (!on)
            return;

		// Fires once: a trigger that is done stays idle.
		if(_eventTriggered)
			return;

		if(!Stage.instance.IsTimerActive())
		{
			return;
		}

		// Once the time is reached, the trigger latches done even if it was disarmed, so a later
		// switch-on cannot fire it.
		if(Stage.instance.GetRunTimerElapsed() >= triggerTimeSecondsElapsed)
		{
            if (_eventMayTrigger)
            {
                // Actions receive a null agent because no agent causes this event.
                foreach (Action action in this.triggerOnFixedTimeReached)
                    action.Act(null);
            }

			_eventTriggered = true;
		}
	}
	
	// Save / Load Logic:
	
	protected override void LoadGameDataInternal(ES2Reader es2reader)
	{
		_eventTriggered = es2reader.Read<bool> (GUID + "EventTriggered");
		_eventMayTrigger = es2reader.Read<bool>(GUID + "EventMayTrigger");
	}
	
	protected override void SaveGameDataInternal(ES2Writer es2writer)
	{
		es2writer.Write<bool> (_eventTriggered, GUID + "EventTriggered");
		es2writer.Write <bool> (_eventMayTrigger, GUID + "EventMayTrigger");
	}
}
