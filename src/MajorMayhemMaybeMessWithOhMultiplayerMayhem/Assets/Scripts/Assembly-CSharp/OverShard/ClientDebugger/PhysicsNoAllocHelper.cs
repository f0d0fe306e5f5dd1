/*
 * Keeps raycast hits ordered nearest-first inside fixed-size arrays, either by inserting one hit
 * at a time or by sorting a filled prefix.
 */
using UnityEngine;

public static class PhysicsNoAllocHelper
{
	public static int InsertDistanceOrdered(ref RaycastHit[] array, int count, RaycastHit newHit)
	{
		// Hits farther than newHit shift right, and a full array drops its farthest hit. Example:
		// length 3, distances [1,2,5], newHit 3 gives [1,2,3] and a count of 3.
		for (int i = count; i >= 1; i--)
		{
			bool flag = i < array.Length;
			if (array[i - 1].distance < newHit.distance)
			{
				if (flag)
				{
					array[i] = newHit;
					return Mathf.Min(count + 1, array.Length);
				}
				return count;
			}
			else if (flag)
			{
				array[i] = array[i - 1];
			}
		}
		array[0] = newHit;
		return Mathf.Min(count + 1, array.Length);
	}

	public static void SortByDistance(ref RaycastHit[] array, int count)
	{
		// Insertion sort on the first count entries; equal distances keep their order.
		for (int i = 1; i < count; i++)
		{
			for (int j = i; j > 0; j--)
			{
				if (array[j].distance >= array[j - 1].distance)
				{
					break;
				}
				int num = j - 1;
				RaycastHit raycastHit = array[num];
				array[num] = array[j];
				array[j] = raycastHit;
			}
		}
	}

	private const int maxDepth = 10;

	private const int maxOverlaps = 10;

	public static RaycastHit[] raycastResults = new RaycastHit[10];

	public static Collider[] overlapResults = new Collider[10];
}
