/*
 * Component holding a single Mesh reference, assignable from the Unity inspector.
 */
using UnityEngine;

public class ProxyMesh : MonoBehaviour
{
	public Mesh mesh;
}
