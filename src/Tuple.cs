/*
 * Holds three elements taken from a list, together with the leftover elements in order.
 * Combinations yields every triple with index i < j < k, so five items give ten triples, and
 * CombinationsAmong does the same over the indices 0 to count - 1.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Tuple<T>
{
	public T a { get; private set; }
	public T b { get; private set; }
	public T c { get; private set; }

	public List<T> left { get; private set; }

	public Tuple(T a, T b, T c, List<T> left)
	{
		this.a = a;
		this.b = b;
		this.c = c;
		this.left = left;
	}

	public static List<Tuple<int>> CombinationsAmong(int count)
	{
		List<Tuple<int>> combinations = new List<Tuple<int>>();

		// With count below 3 the loop never runs and the list stays empty.
		for (int i = 0; i < count - 2; i++)
		{
			for (int j = i + 1; j < count - 1; j++)
			{
				for (int k = j + 1; k < count; k++)
				{
					List<int> left = new List<int>();
					for (int l = 0; l < count; l++)
					{
						if (l != i && l != j && l != k)
							left.Add(l);
					}

					combinations.Add(new Tuple<int>(i, j, k, left));
				}
			}
		}

		return combinations;
	}

	public static List<Tuple<T>> Combinations(List<T> list)
	{
		List<Tuple<T>> combinations = new List<Tuple<T>>();

		// A null list logs a warning and returns null, not an empty list, so a caller iterating
		// the result must check for null.
		if (list == null)
		{
			UnityEngine.Debug.LogWarning("The list is null");
			return null;
		}

		// Fewer than three items cannot form a triple, so an empty list comes back.
		if (list.Count < 3)
			return combinations;

		for (int i = 0; i < list.Count - 2; i++)
		{
			for (int j = i + 1; j < list.Count - 1; j++)
			{
				for (int k = j + 1; k < list.Count; k++)
				{
					List<T> left = new List<T>();
					for (int l = 0; l < list.Count; l++)
					{
						if (l != i && l != j && l != k)
							left.Add(list[l]);
					}

					combinations.Add(new Tuple<T>(list[i], list[j], list[k], left));
				}
			}
		}

		return combinations;
	}
}
