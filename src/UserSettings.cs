/*
 * The player's settings, kept in PlayerPrefs so they survive restarts and can be written back after
 * a PlayerPrefs wipe. Every read asks PlayerPrefs, so a wipe shows at once. A setter stores its
 * value at once and, when the value differs from the stored one, raises the matching event so
 * audio sources can follow. Sound, music and both voice-overs are on until the player turns them
 * off.
 */
using System;
using UnityEngine;

public static class UserSettings
{
    const string SFX_KEY = "UserSettings.sfxEnabled";
    const string VOICE_OVER_KEY = "UserSettings.voiceOverEnabled";
    const string EXTENDED_STORY_TELLING_KEY = "UserSettings.extendedStoryTellingVoiceOverEnabled";
    const string MUSIC_KEY = "UserSettings.musicEnabled";
    const string SPEECH_AND_TEXT_KEY = "UserSettings.speechAndTextEnabled";
    const string ROD_MODE_UNLOCKING_KEY = "UserSettings.rodModeUnlockingCompleted";
    const string NO_RODS_MODE_UNLOCKED_KEY = "UserSettings.noRodsModeFullyUnlocked";

    public static event Action OnSoundsStateChanged;
    public static event Action OnVoiceOverStateChanged;
    public static event Action OnExtendedStoryTellingStateChanged;
    public static event Action OnMusicStateChanged;

    /// <summary>
    /// Kept for this run only, so the title intro plays again after a restart.
    /// </summary>
    public static bool alreadyPlayedTitlescreenIntroAnim;

    /// <summary>
    /// True for the store builds that run as in-shop demos.
    /// </summary>
    public static bool ApplicationIsInDemoMode
    {
        get
        {
            return StoreSelection.store == StoreSelection.Store.InStoreDemo
                || StoreSelection.store == StoreSelection.Store.IXDARIXDemo
                || StoreSelection.store == StoreSelection.Store.QVCDemo;
        }
    }

    /// <summary>
    /// Brings the listeners of the four audio events in line with the stored settings, which may
    /// have changed without a setter (a PlayerPrefs wipe).
    /// </summary>
    public static void GetStoredSettings()
    {
        Raise(OnSoundsStateChanged);
        Raise(OnVoiceOverStateChanged);
        Raise(OnExtendedStoryTellingStateChanged);
        Raise(OnMusicStateChanged);
    }

    public static bool sfxEnabled
    {
        get { return Load(SFX_KEY, true); }
        set { Store(SFX_KEY, true, value, OnSoundsStateChanged); }
    }

    public static bool voiceOverEnabled
    {
        get { return Load(VOICE_OVER_KEY, true); }
        set { Store(VOICE_OVER_KEY, true, value, OnVoiceOverStateChanged); }
    }

    public static bool extendedStoryTellingVoiceOverEnabled
    {
        get { return Load(EXTENDED_STORY_TELLING_KEY, true); }
        set { Store(EXTENDED_STORY_TELLING_KEY, true, value, OnExtendedStoryTellingStateChanged); }
    }

    public static bool musicEnabled
    {
        get { return Load(MUSIC_KEY, true); }
        set { Store(MUSIC_KEY, true, value, OnMusicStateChanged); }
    }

    public static bool speechAndTextEnabled
    {
        get { return Load(SPEECH_AND_TEXT_KEY, true); }
        set { Store(SPEECH_AND_TEXT_KEY, true, value, null); }
    }

    public static bool rodModeUnlockingCompleted
    {
        get { return Load(ROD_MODE_UNLOCKING_KEY, false); }
        set { Store(ROD_MODE_UNLOCKING_KEY, false, value, null); }
    }

    public static bool noRodsModeFullyUnlocked
    {
        get { return Load(NO_RODS_MODE_UNLOCKED_KEY, false); }
        set { Store(NO_RODS_MODE_UNLOCKED_KEY, false, value, null); }
    }

    static bool Load(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    /// <summary>
    /// Always writes the value, so a setting restored after PlayerPrefs.DeleteAll is stored again
    /// even when it equals the default.
    /// </summary>
    static void Store(string key, bool defaultValue, bool value, Action changed)
    {
        bool hasChanged = Load(key, defaultValue) != value;
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
        if (hasChanged)
            Raise(changed);
    }

    static void Raise(Action handler)
    {
        if (handler != null)
            handler();
    }
}
