/*
 * Gives each Sound its own AudioSource on this object during Awake, copying its clip and volume;
 * afterwards play and stop find the first Sound whose audioName matches and start or stop its
 * source.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays the scene's sounds by their audioName.
/// </summary>
public class audio : MonoBehaviour
{
    public Sound[] sounds;

    void Awake()
    {
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
        }
    }

    public void play(string name)
    {
        Array.Find(sounds, s => s.audioName == name).source.Play();
    }

    public void stop(string name)
    {
        Array.Find(sounds, s => s.audioName == name).source.Stop();
    }
}
