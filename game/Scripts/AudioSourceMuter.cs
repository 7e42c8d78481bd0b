/*
 * Keeps this object's AudioSource mute in step with AudioManager's, or with the SoundFX preference
 * when there is no AudioManager.
 */
using UnityEngine;

public class AudioSourceMuter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		UpdateMuteControl();
	}
	
	public void UpdateMuteControl()
	{
		if(AudioManager.instance == null)
		{
			// Only the value 1 enables sound; a missing key reads as 0 and mutes.
			bool enableSoundFX = PlayerPrefs.GetInt("SoundFX") == 1 ? true : false;
			audio.mute = !enableSoundFX;
		}
		else
		{
			audio.mute = AudioManager.instance.audio.mute;
		}
	}
}
