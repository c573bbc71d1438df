/*
 * A SoundPlayer registers itself as the static instance on Awake. PlaySoundFx then plays the first
 * clip whose name matches, and does nothing when there is no instance or no match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
/// <summary>
/// Источник звука сцены: играет клип по имени.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private List<AudioClip> clips;
    private static SoundPlayer instance;

    void Awake()
    {
        instance = this;
    }

    public static void PlaySoundFx(string name)
    {
        if (instance == null) return;
        AudioClip clip = instance.clips.Find(c => c.name == name);
        if (clip != null) instance.audioSource.PlayOneShot(clip);
    }
}

public class PlaySound : MonoBehaviour
{
    public void Play(string name)
    {
        SoundPlayer.PlaySoundFx(name);
    }
}
}
