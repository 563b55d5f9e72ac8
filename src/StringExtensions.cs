/*
 * Adds string helpers. AllIndexesOf lists the start of every match. ReplaceAt returns a copy with
 * one character swapped.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class StringExtensions {
    public static List<int> AllIndexesOf(this string str, string value) {
        if(String.IsNullOrEmpty(value))
            throw new ArgumentException("the string to find may not be empty", "value");
        List<int> indexes = new List<int>();
        // Each search resumes after the previous match, so overlapping matches are skipped: "aaaa"
        // with "aa" gives 0 and 2, not 0, 1 and 2.
        for(int index = 0;; index += value.Length) {
            index = str.IndexOf(value, index);
            if(index == -1)
                return indexes;
            indexes.Add(index);
        }
    }

    public static string ReplaceAt(this string input, int index, char newChar) {
        if(input == null) {
            throw new ArgumentNullException("input");
        }
        char[] chars = input.ToCharArray();
        // An index outside the string throws IndexOutOfRangeException from the array.
        chars[index] = newChar;
        return new string(chars);
    }
}
