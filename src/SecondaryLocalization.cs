/*
 * A second language read from the same Localization table as NGUI's Localization (a CSV text asset
 * in Resources whose first row is "KEY" followed by the language names). The chosen language is
 * kept in PlayerPrefs; until one is chosen it is the table's first language. Setting another
 * language of the table raises OnLanguageChanged; a language the table lacks is refused.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class SecondaryLocalization
{
    const string LANGUAGE_KEY = "SecondaryLanguage";

    public static event Action OnLanguageChanged;

    static TextAsset table;
    static string[] languages = new string[0];
    static Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();

    public static string language
    {
        get
        {
            Load();
            return PlayerPrefs.GetString(LANGUAGE_KEY, languages.Length > 0 ? languages[0] : string.Empty);
        }
        set
        {
            if (value == language)
                return;
            if (Array.IndexOf(languages, value) < 0)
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
        string current = language;
        int index = Array.IndexOf(languages, current);
        string[] values;
        if (index < 0 || key == null || !dictionary.TryGetValue(key, out values) || index >= values.Length)
            return null;
        return values[index];
    }

    /// <summary>
    /// Reads the table when it is first needed or when Resources hands out another asset for it.
    /// </summary>
    static void Load()
    {
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (ReferenceEquals(asset, table))
            return;
        table = asset;
        dictionary = new Dictionary<string, string[]>();
        languages = new string[0];
        if (asset == null)
        {
            Debug.LogWarning("SecondaryLocalization: no Localization table in Resources");
            return;
        }

        List<string[]> rows = ReadCSV(asset.text);
        if (rows.Count == 0)
            return;
        languages = new string[rows[0].Length - 1];
        Array.Copy(rows[0], 1, languages, 0, languages.Length);
        for (int i = 1; i < rows.Count; i++)
        {
            string[] row = rows[i];
            if (row.Length < 2 || string.IsNullOrEmpty(row[0]))
                continue;
            string[] values = new string[row.Length - 1];
            for (int j = 1; j < row.Length; j++)
                values[j - 1] = row[j].Replace("\\n", "\n");
            dictionary[row[0]] = values;
        }
    }

    /// <summary>
    /// Splits CSV text into rows of fields. Quoted fields may hold commas, line breaks and doubled
    /// quotes.
    /// </summary>
    static List<string[]> ReadCSV(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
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
                fields.Add(field.ToString());
                field.Length = 0;
                rows.Add(fields.ToArray());
                fields.Clear();
            }
            else
                field.Append(c);
        }
        if (field.Length > 0 || fields.Count > 0)
        {
            fields.Add(field.ToString());
            rows.Add(fields.ToArray());
        }
        return rows;
    }
}
