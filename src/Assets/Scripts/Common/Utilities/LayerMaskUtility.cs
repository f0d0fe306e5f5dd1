/*
 * Converts between layer names, indices and bit masks, where layer n is bit 1 << n. Names that
 * NameToLayer does not find (-1) are skipped. MaskToIndcies lists the set layers from 0 to 31 in
 * ascending order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LayerMaskUtility
{
	public static bool Contains(int mask, int layer)
	{
		return (mask & (1 << layer)) != 0;
	}

	public static LayerMask NamesToMask(params string[] layerNames)
	{
		int mask = 0;
		for (int i = 0; i < layerNames.Length; i++)
		{
			int layer = LayerMask.NameToLayer(layerNames[i]);
			if (layer >= 0)
			{
				mask |= 1 << layer;
			}
		}
		return mask;
	}

	public static LayerMask RemoveFromMask(int mask, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (layer >= 0)
		{
			mask &= ~(1 << layer);
		}
		return mask;
	}

	public static int[] MaskToIndcies(LayerMask layerMask)
	{
		int mask = layerMask;
		List<int> indices = new List<int>();
		for (int layer = 0; layer < 32; layer++)
		{
			if (Contains(mask, layer))
			{
				indices.Add(layer);
			}
		}
		return indices.ToArray();
	}
}
