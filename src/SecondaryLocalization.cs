/*
 * A second language read from the same table as NGUI's Localization. The chosen language is kept in
 * PlayerPrefs; until one is chosen it is the table's first language. Setting another language of
 * the table raises OnLanguageChanged; a language the table lacks is refused.
 */
using System;
using UnityEngine;

public static class SecondaryLocalization
{
    const string LANGUAGE_KEY = "SecondaryLanguage";

    public static event Action OnLanguageChanged;

    public static string language
    {
        get
        {
            string[] languages = Localization.knownLanguages;
            return PlayerPrefs.GetString(LANGUAGE_KEY, languages.Length > 0 ? languages[0] : string.Empty);
        }
        set
        {
            if (value == language)
                return;
            if (Array.IndexOf(Localization.knownLanguages, value) < 0)
            {
                Debug.LogWarning("SecondaryLocalization: no language '" + value + "' in the table");
                return;
            }
            PlayerPrefs.SetString(LANGUAGE_KEY, value);
            if (OnLanguageChanged != null)
                OnLanguageChanged();
        }
    }

    /// <summary>
    /// The key's text in the secondary language, or null when the key or the language is missing
    /// from the table.
    /// </summary>
    public static string Get(string key)
    {
        int index = Array.IndexOf(Localization.knownLanguages, language);
        string[] values;
        if (index < 0 || key == null || !Localization.dictionary.TryGetValue(key, out values) || index >= values.Length)
            return null;
        return values[index];
    }
}
