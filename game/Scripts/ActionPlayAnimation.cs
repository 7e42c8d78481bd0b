/*
 * With no specific clip, plays the Animation component's default clip. Otherwise it sets that
 * clip's speed and plays it by name through the PlayRT coroutine, passing the time-scale flag.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionPlayAnimation")]
public class ActionPlayAnimation : Action 
{
	public Animation animationComponent;
	public AnimationClip specificClipToPlay;
	public bool useTimeScale;
	public float playbackSpeed=1.0f;
	
	public override void Act (Agent subject)
	{
		if(specificClipToPlay == null)
		{
			animationComponent.Play();
		}
		else
		{
			animationComponent[specificClipToPlay.name].speed = playbackSpeed;
			StartCoroutine( animationComponent.PlayRT( specificClipToPlay.name, useTimeScale, null) );
		}
	}
}
