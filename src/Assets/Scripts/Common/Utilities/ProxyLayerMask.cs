/*
 * Holds one LayerMask in a serializable class, so it is passed around by reference.
 */
using System;
using UnityEngine;

[Serializable]
public class ProxyLayerMask
{
	public LayerMask layerMask;
}
