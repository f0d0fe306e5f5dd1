/*
 * Inspector-serializable pair of Materials stored as a key and a value.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialPair
{
	public Material Key;

	public Material Value;
}
