/*
 * List extensions that build k-element combinations in input order and format items as a
 * brace-wrapped string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CollectionUtils {

	public static List<List<T>>	Combinations<T>(this List<T> elements, int k) {

		if (k > elements.Count)
			return new List<List<T>>();

		if (k == elements.Count)
			return new List<List<T>>() { new List<T>(elements) };

		if (k == 1)
			return elements.Select (SingleItemList).ToList ();

		List<List<T>> combinations = new List<List<T>> ();
		// Each i fixes elements[i] as first and combines it with k-1 picks from the later
		// elements; {a,b,c} with k=2 gives {a,b},{a,c},{b,c}.
		for (int i = 0; i <= elements.Count - k; i++) {
			List<List<T>> tailCombinations = Combinations(elements.GetRange (i + 1, elements.Count - (i + 1)), k - 1);
			tailCombinations.ForEach (list => {
				// Prepending changes only lists that the recursive call has just built.
				list.Insert (0, elements [i]);
			});
			combinations.AddRange (tailCombinations);
		}
		return combinations;
	}

	public static string	ListToString<T>(this List<T> elements) {

		if (elements == null) 
			return "null";

		string str = "{ ";
		foreach (T t in elements) {
			str += t.ToString () + " ";
		}
		str += "}";

		return str;
	}

	/// <summary>
	/// Wraps one item in a new list for the k==1 case.
	/// </summary>
	static List<T> SingleItemList<T>(T t){
		List<T> l = new List<T> ();
		l.Add (t);
		return l;
	}
}
