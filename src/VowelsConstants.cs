/*
 * Maps the five vowels a, e, i, o, u, in that order, to toy ids 1 to 5 and to display colors; id 0
 * and every other value mean no toy.
 */
using UnityEngine;
using System.Collections.Generic;

public static class VowelsConstants
{
    /// <summary>
    /// Order matters: index plus one is the toy id CharToToyId returns, matching the VowelToy
    /// values.
    /// </summary>
    public static List<char> vowels = new List<char>() {
        'a','e','i','o','u'
    };

    public enum VowelToy
    {
        None,
        A,
        E,
        I,
        O,
        U,
    };
    /// <summary>
    /// Ids outside 1 to 5, including 0 (None), give white.
    /// </summary>
    public static Color ColorFromToyId(int toyId)
    {
        switch (toyId)
        {
            case 1:
                return Color.red;
            case 2:
                return Color.blue;
            case 3:
                return Color.green;
            case 4:
                return Color.yellow;
            case 5:
                return Color.magenta;
        }

        return Color.white;
    }

    /// <summary>
    /// Ignores case: 'E' lowers to 'e', index 1, id 2. Characters that are not vowels give -1, not
    /// 0.
    /// </summary>
    public static int CharToToyId(char c)
    {
        c = char.ToLower(c);

        int toyId = -1;
        for (int i = 0; i < vowels.Count; i++)
        {
            if (c == vowels[i])
            {
                toyId = i + 1;
                break;
            }
        }

        return toyId;
    }

    /// <summary>
    /// Extension method that also ignores case.
    /// </summary>
    public static bool IsVowel(this char c)
    {
        c = char.ToLower(c);
        return (vowels.Contains(c));
    }

}
