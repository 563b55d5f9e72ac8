/*
 * Plays clips on an AudioSource only when the user settings allow their audio type. Without an
 * explicit type, the source's AudioSourceType component decides, and a source without one counts
 * as Sound. A null source, clip or list plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AudioSourceTypeUtils
{
    public static bool IsPlayable(this AudioType type)
    {
        switch (type)
        {
            case AudioType.Sound:
                return UserSettings.sfxEnabled;
            case AudioType.Music:
                return UserSettings.musicEnabled;
            case AudioType.VoiceOver:
                return UserSettings.voiceOverEnabled;
            case AudioType.ExtendedStoryTelling:
                return UserSettings.extendedStoryTellingVoiceOverEnabled;
            default:
                // ToBePlayedAnyway ignores the settings.
                return true;
        }
    }

    public static AudioType GetAudioType(this AudioSource source)
    {
        AudioSourceType sourceType = source.GetComponent<AudioSourceType>();
        return sourceType != null ? sourceType.audioType : AudioType.Sound;
    }

    public static void PlayOneShotControlled(this AudioSource source, AudioClip clip)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        source.PlayOneShotControlled(clip, source.GetAudioType());
    }

    public static void PlayOneShotControlled(this AudioSource source, AudioClip clip, AudioType type)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        if (clip == null || !type.IsPlayable())
            return;

        source.PlayOneShot(clip);
    }

    public static void PlayOneShotControlled(this AudioSource source, List<AudioClip> clips)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        source.PlayOneShotControlled(clips, source.GetAudioType());
    }

    /// <summary>
    /// Plays one clip of the list, picked at random.
    /// </summary>
    public static void PlayOneShotControlled(this AudioSource source, List<AudioClip> clips, AudioType type)
    {
        if (clips == null || clips.Count == 0)
            return;

        source.PlayOneShotControlled(clips[Random.Range(0, clips.Count)], type);
    }

    /// <summary>
    /// Plays the clip of the current primary language; the clip is only loaded when the type is
    /// playable.
    /// </summary>
    public static void PlayOneShotControlled(this AudioSource source, LocalizableAudioClip clip)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        if (clip == null || !source.GetAudioType().IsPlayable())
            return;

        AudioClip loaded = clip.clip;
        if (loaded != null)
            source.PlayOneShot(loaded);
    }

    public static void PlayControlled(this AudioSource source, AudioType type)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayControlled null audio source");
            return;
        }

        if (type.IsPlayable())
            source.Play();
    }
}
