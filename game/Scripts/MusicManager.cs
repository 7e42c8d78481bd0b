using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Background music player, one track at a time, by key ("Menu", "LoginBonus", "StageClear",
/// "Chase", "Danger", "Failure", a stage's musicAudioKey...). Tracks are AMSoundEffect entries
/// (clip or Resources path). Honours PlayerPrefs "BGMusic" (1 = on, the default). Sound effects
/// are AudioManager's job.
/// </summary>
public class MusicManager : MonoBehaviour
{
	private static MusicManager _instance;

	public AMSoundEffect[] musicTracks;
	public float musicVolume = 1f;

	private Dictionary<string, AMSoundEffect> _tracks;
	private AudioSource _source;
	private string _currentKey;

	/// <summary>
	/// The live music manager; one is made (and kept across scene loads) if no scene holds one.
	/// </summary>
	public static MusicManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(MusicManager)) as MusicManager;
				if (_instance == null)
				{
					_instance = new GameObject("MusicManager").AddComponent<MusicManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Plays key in a loop. If key is already playing it goes on, unless restart is true. With
	/// fadeSeconds above 0 the old track fades out over that many real seconds first.
	/// </summary>
	public static void Loop(string key, bool restart = false, float fadeSeconds = 0f)
	{
		instance.Play(key, true, restart, fadeSeconds);
	}

	/// <summary>
	/// Plays key once in place of the current music (e.g. the "Failure" jingle); restart as for Loop.
	/// </summary>
	public static void OneShot(string key, bool restart)
	{
		instance.Play(key, false, restart, 0f);
	}

	/// <summary>
	/// Re-reads PlayerPrefs "BGMusic" and mutes or unmutes the music.
	/// </summary>
	public void OnMusicPreferencesChanged()
	{
		source.mute = PlayerPrefs.GetInt(Constants.playerPrefMusicKey, 1) != 1;
	}

	void Awake()
	{
		if (_instance == null || _instance == this)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		OnMusicPreferencesChanged();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private AudioSource source
	{
		get
		{
			if (_source == null)
			{
				_source = GetComponent<AudioSource>();
				if (_source == null)
				{
					_source = gameObject.AddComponent<AudioSource>();
				}
			}
			return _source;
		}
	}

	private AMSoundEffect FindTrack(string key)
	{
		if (_tracks == null)
		{
			_tracks = new Dictionary<string, AMSoundEffect>();
			if (musicTracks != null)
			{
				foreach (AMSoundEffect track in musicTracks)
				{
					if (!_tracks.ContainsKey(track.name))
					{
						_tracks.Add(track.name, track);
					}
				}
			}
		}
		AMSoundEffect found;
		return _tracks.TryGetValue(key, out found) ? found : null;
	}

	private void Play(string key, bool loop, bool restart, float fadeSeconds)
	{
		if (!restart && key == _currentKey && source.isPlaying)
		{
			return;
		}
		_currentKey = key;
		Debug.Log("MusicManager: " + (loop ? "loop " : "once ") + key);
		StopAllCoroutines();
		StartCoroutine(SwitchTrack(key, loop, fadeSeconds));
	}

	private IEnumerator SwitchTrack(string key, bool loop, float fadeSeconds)
	{
		if (fadeSeconds > 0f && source.isPlaying)
		{
			float startVolume = source.volume;
			float startTime = Time.realtimeSinceStartup;
			float t = 0f;
			while (t < 1f)
			{
				t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / fadeSeconds);
				source.volume = startVolume * (1f - t);
				yield return null;
			}
		}
		source.Stop();
		source.volume = musicVolume;

		AMSoundEffect track = FindTrack(key);
		if (track == null)
		{
			Debug.Log("MusicManager: Tried to play music by key '" + key + "' but that key does not exist.");
			yield break;
		}
		track.Prepare();
		source.clip = track.clip;
		source.loop = loop;
		source.Play();
	}
}
