/*
 * Lets an AudioSource play the secondary-language clip of a BilingualLocalizableAudioClip through
 * PlayOneShot, gated by an audio type; a null source only logs a warning.
 */
using UnityEngine;
using UnityEngine.Audio;


/// <summary>
/// This can't be named LocalizableAudioClipExtensions, because extension methods aren't allowed to be in a namespace higher up in precedence than
/// the existing LocalizableAudioClipExtensions.  Since users will presumably use LocalizableAudioClipExtensions, they cannt be defined in an
/// unity namespace or something with higher precedence than LocalizableAudioClipExtensions
/// </summary>
public static class BilingualLocalizableAudioClipExtensions 
{
    public static void PlayOneShotControlledSecondary(this AudioSource source, BilingualLocalizableAudioClip clip)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        // Without an explicit type, the source's own type from GetAudioType decides whether
        // playback is allowed.
        source.PlayOneShotControlledSecondary(clip, source.GetAudioType());
    }

    public static void PlayOneShotControlledSecondary(this AudioSource source, BilingualLocalizableAudioClip clip, AudioType type)
    {
        if (source == null)
        {
            Debug.LogWarning("PlayOneShotControlled null audio source");
            return;
        }

        // When IsPlayable is false for the type, the call returns without touching clip2, so no
        // load is attempted.
        if (!type.IsPlayable())
            return;

        source.PlayOneShot(clip.clip2);
    }

}
