/*
 * Holds a pair of elements taken from a list, together with the elements left over in their
 * original order. Combinations yields every pair with the first index lower than the second, and
 * CombinationsAmong does the same over the indices 0 to count - 1. Four items give six pairs,
 * while zero or one item gives an empty list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Duple<T>
{
	public T a { get; private set; }
	public T b { get; private set; }

	public List<T> left { get; private set; }

	public Duple(T a, T b, List<T> left)
	{
		this.a = a;
		this.b = b;
		this.left = left;
	}

	public static List<Duple<int>> CombinationsAmong(int count)
	{
		List<Duple<int>> combinations = new List<Duple<int>>();

		for (int i = 0; i < count - 1; i++)
		{
			for (int j = i + 1; j < count; j++)
			{
				List<int> left = new List<int>();
				for (int k = 0; k < count; k++)
				{
					if (k != i && k != j)
						left.Add(k);
				}

				combinations.Add(new Duple<int>(i, j, left));
			}
		}

		return combinations;
	}

	public static List<Duple<T>> Combinations(List<T> list)
	{
		List<Duple<T>> combinations = new List<Duple<T>>();
		
		for (int i = 0; i < list.Count - 1; i++)
		{
			for (int j = i + 1; j < list.Count; j++)
			{
				// A new list for each pair, so the pairs never share their leftovers.
				List<T> left = new List<T>();
				for (int k = 0; k < list.Count; k++)
				{
					if (k != i && k != j)
						left.Add(list[k]);
				}
				
				combinations.Add(new Duple<T>(list[i], list[j], left));
			}
		}
		
		return combinations;
	}
}
