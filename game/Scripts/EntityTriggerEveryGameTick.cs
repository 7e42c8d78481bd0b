using UnityEngine;

/// <summary>
/// EntityTriggerEveryGameTick
/// Triggers a bunch of Action[]'s every game tick (i.e., every frame where it is enabled).
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerEveryGameTick")]
public class EntityTriggerEveryGameTick : Entity
{
	public Action[] triggerOnGameTick;
	
	void Update()
	{
        if (!on)
            return;

		// Actions get no agent, so only actions that accept null belong here.
		foreach(Action action in triggerOnGameTick)
		{
			action.Act(null);
		}
	}
}
