// Stand-in for the NGUI plugin: Localization, the key-to-text table read from Resources/Localization.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The table is a CSV text asset: the first row is "KEY" and the language names, each further row a
/// key and its text in every language. The chosen language is kept in PlayerPrefs "Language".
/// </summary>
public static class Localization
{
    public delegate void OnLocalizeNotification();

    /// <summary>
    /// Raised after the language setter has selected another language.
    /// </summary>
    public static event OnLocalizeNotification OnLanguageChanged;

    static TextAsset mAsset;
    static string[] mLanguages = new string[0];
    static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
    static int mLanguageIndex = -1;
    static string mLanguage;

    public static string language
    {
        get
        {
            Load();
            return mLanguage;
        }
        set
        {
            Load();
            if (value == mLanguage)
                return;
            int index = Array.IndexOf(mLanguages, value);
            if (index < 0)
            {
                Debug.LogWarning("Localization: no language '" + value + "' in the table");
                return;
            }
            Select(index);
            if (OnLanguageChanged != null)
                OnLanguageChanged();
        }
    }

    /// <summary>
    /// The key's text in the current language (the first language's text when that one is empty),
    /// or the key itself when the table has no such key.
    /// </summary>
    public static string Get(string key, bool warnIfMissing = true)
    {
        Load();
        if (string.IsNullOrEmpty(key))
            return key;
        string[] values;
        if (mDictionary.TryGetValue(key, out values) && values.Length > 0)
        {
            string text = mLanguageIndex >= 0 && mLanguageIndex < values.Length ? values[mLanguageIndex] : null;
            return string.IsNullOrEmpty(text) ? values[0] : text;
        }
        if (warnIfMissing)
            Debug.LogWarning("Localization key not found: '" + key + "' for language " + mLanguage);
        return key;
    }

    /// <summary>
    /// The languages of the table, in its column order.
    /// </summary>
    public static string[] knownLanguages
    {
        get
        {
            Load();
            return mLanguages;
        }
    }

    /// <summary>
    /// Every key with its text in each known language.
    /// </summary>
    public static Dictionary<string, string[]> dictionary
    {
        get
        {
            Load();
            return mDictionary;
        }
    }

    public static bool Exists(string key)
    {
        Load();
        return key != null && mDictionary.ContainsKey(key);
    }

    static void Select(int index)
    {
        mLanguageIndex = index;
        mLanguage = mLanguages[index];
        PlayerPrefs.SetString("Language", mLanguage);
    }

    /// <summary>
    /// Reads the table when it is first needed or when Resources hands out another asset for it,
    /// then selects the stored language, else English, else the first one.
    /// </summary>
    static void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (ReferenceEquals(asset, mAsset))
            return;
        mAsset = asset;
        mDictionary = new Dictionary<string, string[]>();
        mLanguages = new string[0];
        mLanguageIndex = -1;
        mLanguage = null;
        if (asset == null)
        {
            Debug.LogWarning("Localization: no Localization table in Resources");
            return;
        }
        List<string[]> rows = ReadCSV(asset.text);
        if (rows.Count == 0)
            return;
        mLanguages = new string[rows[0].Length - 1];
        Array.Copy(rows[0], 1, mLanguages, 0, mLanguages.Length);
        for (int i = 1; i < rows.Count; i++)
        {
            string[] row = rows[i];
            if (row.Length < 2 || string.IsNullOrEmpty(row[0]))
                continue;
            string[] values = new string[row.Length - 1];
            for (int j = 1; j < row.Length; j++)
                values[j - 1] = row[j].Replace("\\n", "\n");
            mDictionary[row[0]] = values;
        }
        if (mLanguages.Length == 0)
            return;
        int index = Array.IndexOf(mLanguages, PlayerPrefs.GetString("Language", "English"));
        Select(index < 0 ? 0 : index);
    }

    /// <summary>
    /// Splits CSV text into rows of fields; quoted fields may hold commas, line breaks and doubled
    /// quotes. Empty lines are skipped.
    /// </summary>
    static List<string[]> ReadCSV(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = false;
                else
                    field.Append(c);
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                fields.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                if (fields.Count > 0 || field.Length > 0)
                {
                    fields.Add(field.ToString());
                    rows.Add(fields.ToArray());
                }
                fields.Clear();
                field.Length = 0;
            }
            else
                field.Append(c);
        }
        return rows;
    }
}
