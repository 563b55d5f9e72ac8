/*
 * An audio clip for the current primary language. A clip given directly is used as it is. Otherwise
 * clip resolves a Resources path through NGUI's Localization on first access and tries the load
 * only once. On success it subscribes Reset to the language-change event, so the next access loads
 * the clip for the new language.
 */
using UnityEngine;

[System.Serializable]
public class LocalizableAudioClip
{
    #region Public Variables

    public string key;

    #endregion Public Variables

    #region Protected Variables

    [SerializeField]
    protected AudioClip _clip;

    #endregion Protected Variables

    #region Private Variables

    bool alreadyTriedLoading;

    #endregion Private Variables

    #region Constructors

    public LocalizableAudioClip()
    {
    }

    public LocalizableAudioClip(string key)
    {
        this.key = key;
    }

    public LocalizableAudioClip(AudioClip clip)
    {
        this._clip = clip;
    }

    #endregion Constructors

    #region Public Functions

    public AudioClip clip
    {
        get
        {
            // The flag is set before any check, so an empty key, a missing translation or a
            // missing asset is not retried until Reset runs.
            if (_clip == null && !alreadyTriedLoading)
            {
                alreadyTriedLoading = true;

                if (string.IsNullOrEmpty(key))
                {
                    Debug.LogWarning("LocalizableAudioClip empty key");
                    return null;
                }

                // A key known to the table gives the path directly; otherwise the current
                // language's Language_Prefix value is prepended, so "EN_" and "Hello" give
                // "EN_Hello".
                string path = Localization.Exists(key) ? Localization.Get(key) : Localization.Get("Language_Prefix") + key;

                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("LocalizableAudioClip key not found in dictionary");
                    return null;
                }

                _clip = Resources.Load(path) as AudioClip;

                if (_clip == null)
                {
                    Debug.LogWarning("LocalizableAudioClip clip not found in Resources:" + path);
                }
                else
                {
                    // Subscribe to global localization event, once.
                    Localization.OnLanguageChanged -= Reset;
                    Localization.OnLanguageChanged += Reset;
                }
            }

            return _clip;
        }
    }

    /// <summary>
    /// The clip's length in seconds, or 0 without a clip.
    /// </summary>
    public float length
    {
        get
        {
            AudioClip loaded = clip;
            return loaded != null ? loaded.length : 0f;
        }
    }

    protected virtual void Reset()
    {
        this._clip = null;
        this.alreadyTriedLoading = false;
    }

    #endregion Public Functions
}
