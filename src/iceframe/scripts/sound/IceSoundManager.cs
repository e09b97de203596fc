/*
 * Plays, stops and sets the volume of sounds by channel, a direct child found by name, and by id,
 * the name of a source's clip under that channel. Each lookup collects the channel's sources
 * again, inactive ones included, and takes the first whose clip has that name; a missing channel
 * has no sources, and a missing clip logs a warning and does nothing. Channels marked off ignore
 * Play and ResumeAll but still accept Stop and volume changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声道 = 同名子物体下的 AudioSource，每个 clip 一个；关闭的声道不播放
/// </summary>
public class IceSoundManager : MonoBehaviour
{
    private readonly HashSet<string> offChannels = new HashSet<string>();

    private AudioSource[] GetSources(string channel)
    {
        Transform t = transform.Find(channel);
        return t == null ? new AudioSource[0] : t.GetComponentsInChildren<AudioSource>(true);
    }

    private AudioSource GetSource(string channel, string id)
    {
        foreach (AudioSource source in GetSources(channel))
        {
            if (source.clip != null && source.clip.name == id)
            {
                return source;
            }
        }
        Debug.LogWarning("IceSoundManager: no clip '" + id + "' in channel " + channel);
        return null;
    }

    public void Play(string channel, string id, bool loop, float volume, float pitch, AudioRolloffMode rolloffMode)
    {
        if (offChannels.Contains(channel))
        {
            return;
        }
        AudioSource source = GetSource(channel, id);
        if (source == null)
        {
            return;
        }
        source.loop = loop;
        source.volume = volume;
        source.pitch = pitch;
        source.rolloffMode = rolloffMode;
        source.Play();
    }

    public void Stop(string channel, string id)
    {
        AudioSource source = GetSource(channel, id);
        if (source != null)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Sets every source in the channel to the volume and starts each one that is not playing,
    /// including sources that were never started.
    /// </summary>
    public void ResumeAll(string channel, float volume)
    {
        if (offChannels.Contains(channel))
        {
            return;
        }
        foreach (AudioSource source in GetSources(channel))
        {
            source.volume = volume;
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
    }

    public void SetChannelVolume(string channel, float volume)
    {
        foreach (AudioSource source in GetSources(channel))
        {
            source.volume = volume;
        }
    }

    /// <summary>
    /// Turning a channel off stops its sources at once; turning it back on only clears the mark and
    /// restarts nothing, so Play or ResumeAll must follow.
    /// </summary>
    public void SetChannelSoundOff(string channel, bool off)
    {
        if (!off)
        {
            offChannels.Remove(channel);
            return;
        }
        offChannels.Add(channel);
        foreach (AudioSource source in GetSources(channel))
        {
            source.Stop();
        }
    }
}
