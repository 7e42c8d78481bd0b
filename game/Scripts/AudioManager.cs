/*
 * Plays named sound effects through one persistent AudioSource, using static methods that act on
 * the single kept instance. Awake keeps the first instance across scene loads and destroys later
 * copies. Start fills the name lookup from the inspector array, so calls made before Start find no
 * keys. OneShot plays over whatever is sounding, while BeginLooping, Pitch and EndLooping share
 * the source's single clip slot. Mute comes from the SoundFX preference and is passed on to the
 * AudioSourceMuter objects found in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
  private static AudioManager _instance;

  public AMSoundEffect[] soundEffects;
  public float sfxVolume = 1f;
  public Dictionary<string, AMSoundEffect> dict = new Dictionary<string, AMSoundEffect>();

  public static AudioManager instance
  {
    get { return _instance; }
  }

  public static void OneShot(string name)
  {
    if (_instance == null)
    {
      return;
    }

    // A muted source skips one-shots before the key check, but BeginLooping has no such check.
    if (_instance.audio.mute)
      return;

    if (!_instance.dict.ContainsKey(name))
    {
      Debug.Log("AudioManager: Tried to play sound by key '" + name + "' but that key does not exist.");
      return;
    }

    _instance.dict[name].Prepare();

    _instance.audio.PlayOneShot(_instance.dict[name].clip, _instance.sfxVolume);
  }

  public static void BeginLooping(string name)
  {
    if (_instance == null)
    {
      return;
    }

    if (!_instance.dict.ContainsKey(name))
    {
      Debug.Log("AudioManager: Tried to Loop sound by key '" + name + "' but that key does not exist.");
      return;
    }


    _instance.dict[name].Prepare();

    _instance.audio.loop = true;
    // Resetting to 1 stops a pitch set earlier through Pitch from carrying into the new loop.
    _instance.audio.pitch = 1;
    _instance.audio.clip = _instance.dict[name].clip;
    _instance.audio.volume = _instance.sfxVolume;
    _instance.audio.Play();
  }

  public static void Pitch(float pitch)
  {
    if (_instance == null)
    {
      return;
    }

    _instance.audio.pitch = pitch;
  }

  public static void EndLooping()
  {
    if (_instance == null)
    {
      return;
    }

    _instance.audio.Stop();
  }

  void Awake() {
        if (_instance == null) {
          DontDestroyOnLoad(this);

          _instance = this;
        } else {
          Destroy(this.gameObject);
        }
    }

  void Start()
  {
    // initialize sound/music settings.

    if (!PlayerPrefs.HasKey("SoundFX"))
    {
      // With no saved preference, sound is on, and writing 1 lets later OnSoundPreferencesChanged
      // calls read it as enabled.
      PlayerPrefs.SetInt("SoundFX", 1);
			audio.mute = false;
    }
		else
		{
			OnSoundPreferencesChanged();
		}

    foreach (AMSoundEffect aMEffect in soundEffects)
    {
      // On a duplicate name the first entry is kept and the later ones are only logged.
      if (dict.ContainsKey(aMEffect.name))
      {
        Debug.LogError("AudioManager: Multiple Entries for sfx named: " + aMEffect.name);
      }
      else
      {
        dict.Add(aMEffect.name, aMEffect);
      }
    }
  }
	
	public void OnSoundPreferencesChanged()
	{
		// Any value other than 1 counts as muted.
		bool soundEnabled = PlayerPrefs.GetInt("SoundFX") == 1;
		audio.mute = !soundEnabled;
		
		AudioSourceMuter[] asms = FindObjectsOfType<AudioSourceMuter>();
		
		foreach(AudioSourceMuter asm in asms)
		{
			asm.UpdateMuteControl();
		}
	}
}
