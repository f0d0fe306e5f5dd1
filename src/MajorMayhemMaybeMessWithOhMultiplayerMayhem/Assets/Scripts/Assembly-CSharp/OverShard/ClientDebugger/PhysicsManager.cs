/*
 * Tracks intended gravity statically. Enabling applies the inspector gravity, disabling restores
 * the gravity captured at class load, and GravityScale compares the two magnitudes.
 */
using UnityEngine;

public class PhysicsManager : MonoBehaviour
{
	static PhysicsManager()
	{
		// This runs after the field initialisers, so defaultGravity ends up as the project gravity
		// at class load rather than the -18 literal.
		PhysicsManager.defaultGravity = Physics.gravity;
	}

	public static float GravityScale
	{
		get
		{
			// Example: a default magnitude of 9 and a current one of 18 give 2. SetGravity called
			// without changeGravityRatio leaves this value unchanged.
			return PhysicsManager.useGravity.magnitude / PhysicsManager.defaultGravity.magnitude;
		}
	}

	private void OnEnable()
	{
		PhysicsManager.instance = this;
		PhysicsManager.useGravity = this.gravity;
		Physics.gravity = PhysicsManager.useGravity;
	}

	private void OnDisable()
	{
		PhysicsManager.SetGravity(PhysicsManager.defaultGravity, true);
	}

	public static void ResetGravity()
	{
		if (PhysicsManager.instance != null)
		{
			PhysicsManager.SetGravity(PhysicsManager.instance.gravity, true);
		}
	}

	public static void SetGravity(Vector3 newGravity, bool changeGravityRatio = false)
	{
		Physics.gravity = newGravity;
		if (changeGravityRatio)
		{
			PhysicsManager.useGravity = newGravity;
		}
	}

	private static PhysicsManager instance;

	private static Vector3 useGravity = new Vector3(0f, -18f, 0f);

	private static Vector3 defaultGravity = new Vector3(0f, -18f, 0f);

	public Vector3 gravity = new Vector3(0f, -18f, 0f);
}
