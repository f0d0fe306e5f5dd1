/*
 * Orders raycast hits by the layer priority UIElementManager.CompareLayerPriority reports for the
 * stored layer list, and falls back to distance only when that comparison is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	/// <summary>
	/// Compare raycast hits by layer priority, then by distance
	/// </summary>
public class HitComparer : IComparer<RaycastHit>
{
	private	List<int> layers;


	public HitComparer(List<int> priorityLayers)
	{
		layers = priorityLayers;
	}
	
	public	int		Compare(RaycastHit hit1, RaycastHit hit2)
	{
	    int result;
        
        result = UIElementManager.CompareLayerPriority(hit1, hit2, layers);
            
	    if (result != 0)
	        return result;
            
        // Ascending distance, so on equal priority the nearer hit sorts first.
        return (hit1.distance.CompareTo(hit2.distance));
	}
}
