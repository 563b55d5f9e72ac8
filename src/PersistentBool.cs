/*
 * A bool kept in PlayerPrefs under its key, read on each access; until it is first set it has its
 * default value.
 */
using UnityEngine;

public class PersistentBool
{
    readonly string key;
    readonly bool defaultValue;

    public PersistentBool(string key, bool defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public bool value
    {
        get
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
