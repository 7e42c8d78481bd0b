using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionPlaySound3d")]
public class ActionPlaySound3d : Action 
{
	public AudioClip soundClip;
	public Transform playAtPosition;
	public float volume = 1.0f;
	public float minDistance = 5.0f;
	
	public override void Act (Agent subject)
	{
		if(soundClip == null) return;
		
		// With no position given, plays here; an AudioSource is added only the first time, so
		// later changes to the volume and distance settings do not apply after that.
		if(playAtPosition == null) playAtPosition = transform;
		if(playAtPosition.gameObject.audio == null)
		{
			AudioSource audio = playAtPosition.gameObject.AddComponent<AudioSource>();
			audio.loop = false;
			audio.minDistance = minDistance;
			audio.volume = volume;
			
			playAtPosition.gameObject.AddComponent<AudioSourceMuter>();
		}
		
		playAtPosition.gameObject.audio.clip = soundClip;
		playAtPosition.gameObject.audio.Play();
	}
}
