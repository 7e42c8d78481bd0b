/*
 * Plays the Animator state named after the given clip, skipping when either the Animator or the
 * clip is unset.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionPlayMechanimation")]
public class ActionPlayMechanimation : Action 
{
	public Animator animationComponent;
	public AnimationClip animationClip;
	
	public override void Act (Agent subject)
	{
		if(animationComponent != null && animationClip != null)
		{
			animationComponent.Play( animationClip.name);
		}
	}
}
