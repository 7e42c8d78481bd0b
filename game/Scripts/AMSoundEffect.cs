/*
 * Holds one named sound clip, loaded from Resources by its path on the first Prepare call unless a
 * clip is already set.
 */
using System;
using UnityEngine;

[Serializable]
public class AMSoundEffect
{
  public AudioClip clip;
  public bool preload = false;
  public string name = "Clip";
  public string path = string.Empty;

  public AMSoundEffect()
  {

  }

  public void Prepare()
  {
    if (clip != null)
      return;

    clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
  }

}
