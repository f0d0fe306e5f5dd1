/*
 * Adds random helpers for lists. GetRandomElement returns default on an empty list. Both shuffles
 * are in-place Fisher-Yates; the seeded one repeats its order for the same seed and length, while
 * Shuffle uses Unity's global random.
 */
using System.Collections.Generic;

public static class ListExtensions
{
	public static T GetRandomElement<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			Swap(list, i, UnityEngine.Random.Range(0, i + 1));
		}
	}

	public static void ShuffleWithSeed<T>(this List<T> list, int seed)
	{
		System.Random random = new System.Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			Swap(list, i, random.Next(i + 1));
		}
	}

	private static void Swap<T>(List<T> list, int a, int b)
	{
		T temp = list[a];
		list[a] = list[b];
		list[b] = temp;
	}
}
