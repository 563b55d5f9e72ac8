/*
 * Adds character helpers to strings and chars: counting a character, listing its positions, case
 * conversion through a one-character string, and a vowel test.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rentaza
{
	public static class StringUtils 
	{
		public static int nbOccurences(this string s, char c)
		{
			int n = 0;
			foreach(var ch in s) 
			{
				if (ch == c) n++;
			}
			
			return n;
		}
		
		/// <summary>
		/// Returns a list of indexes of a character (c) in a string (s)
		/// </summary>
		/// <returns>The occurences.</returns>
		/// <param name="s">S.</param>
		/// <param name="c">C.</param>
		public static List<int> Occurences(this string s, char c)
		{
			// Positions are zero-based and ascending; for "banana" and 'a' the list is 1, 3, 5,
			// and an empty string gives an empty list.
			var indexes = new List<int>();
			for(var i = 0; i < s.Length; i++)
			{
				var ch = s[i];
				if(ch == c)
				{
					indexes.Add(i);
				}
			}
			
			return indexes;
		}
		
		public static List<int> IndexesOf(this string s, char c)
		{
			return s.Occurences(c);
		}		
		
		public static char ToLower(this char c)
		{
			return c.ToString().ToLower()[0];
		}
		
		public static char ToUpper(this char c)
		{
			return c.ToString().ToUpper()[0];
		}
		
		public static bool IsVowel(this char c)
		{
			// Lower-casing first makes the test case-insensitive; only the five letters a, e, i, o
			// and u count, so 'y' returns false.
			c = c.ToLower();
			return (c == 'a' || c == 'e' || c == 'i' || c == 'o' || c == 'u'); 
		}
	}
}
