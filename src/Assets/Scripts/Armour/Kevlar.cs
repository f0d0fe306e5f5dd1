/*
 * Holds the mesh, texture, material and impact effect for kevlar armour; Copy overwrites all four
 * from another instance.
 */
using UnityEngine;

public class Kevlar : MonoBehaviour
{
	public Mesh kevlarMesh;

	public Texture kevlarWrap;

	public Material kevlarMaterial;

	public GameObject impactEffect;

	public void Copy(Kevlar other)
	{
		kevlarMesh = other.kevlarMesh;
		kevlarWrap = other.kevlarWrap;
		kevlarMaterial = other.kevlarMaterial;
		impactEffect = other.impactEffect;
	}
}
