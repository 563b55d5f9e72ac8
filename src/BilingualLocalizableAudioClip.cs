/*
 * Extends LocalizableAudioClip with a second clip for a secondary language. On first access, clip2
 * resolves a Resources path through SecondaryLocalization and tries the load only once. On success
 * it subscribes Reset to the secondary language-change event, so the next access loads the clip
 * for the new language.
 */
using UnityEngine;

[System.Serializable]
public class BilingualLocalizableAudioClip : LocalizableAudioClip
{
    #region Private Variables

    bool alreadyTriedLoading2;
    AudioClip _clip2;

    #endregion Private Variables

    #region Constructors

    public BilingualLocalizableAudioClip(string key)
    {
        this.key = key;
    }

    public BilingualLocalizableAudioClip(AudioClip clip)
    {
        this._clip = clip;
    }

    #endregion Constructors

    #region Public Functions

    public AudioClip clip2
    {
        get
        {
            // The flag is set before any check, so an empty key, a missing translation or a
            // missing asset is not retried until Reset runs.
            if (_clip2 == null && !alreadyTriedLoading2)
            {
                alreadyTriedLoading2 = true;

                if (string.IsNullOrEmpty(key))
                {
                    Debug.LogWarning("LocalizableAudioClip empty key");
                    return null;
                }

                string secondaryKey;
                if (Localization.Exists(key))
                {
                    // A key known to the primary table is looked up in the secondary one.
                    // Otherwise the secondary table's Language_Prefix value is prepended, so a
                    // prefix "L2_" and the key "Hello" give "L2_Hello".
                    secondaryKey = SecondaryLocalization.Get(key);
                }
                else
                {
                    // use the lanaguge prefix
                    secondaryKey = SecondaryLocalization.Get("Language_Prefix") + key;
                }

                if (string.IsNullOrEmpty(secondaryKey))
                {
                    Debug.LogWarning("LocalizableAudioClip key not found in dictionary");
                    return null;
                }

                _clip2 = Resources.Load(secondaryKey) as AudioClip;

                if (_clip2 == null)
                {
                    Debug.LogWarning("LocalizableAudioClip clip not found in Resources:" + secondaryKey);
                }
                else
                {
                    // Subscribe to global localization event, once.
                    SecondaryLocalization.OnLanguageChanged -= Reset;
                    SecondaryLocalization.OnLanguageChanged += Reset;
                }

            }

            return _clip2;
        }
    }

    protected override void Reset()
    {
        base.Reset();

        this._clip2 = null;
        this.alreadyTriedLoading2 = false;
    }

    #endregion Public Functions

}
