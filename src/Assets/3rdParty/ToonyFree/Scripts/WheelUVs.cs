/*
 * Scrolls a wheel material's texture offset in step with the distance the reference transform
 * travels, plus scaled global movement, instead of rotating geometry. It stops while the linked
 * health reports not alive.
 */
using UnityEngine;

public class WheelUVs : MonoBehaviour
{
	public Renderer wheelRenderer;
	public string wheelTextureName;

	public float radius = 1f;
	float inverseWheelLength = 1f;
	public Vector2 uvOffsetSpeedScale = new Vector2(1f, 0f);
	public float globalMovementScale = 1f;

	Vector2 uvOffset = Vector2.zero;

    public Health health;
    public Transform speedReferenceTransform;

    Vector3 lastPosition = Vector3.zero;

    void Start()
    {
        lastPosition = transform.position;

        if (speedReferenceTransform == null)
        {
            // Falls back to this object when no reference is assigned, so Update never reads a
            // null transform.
            speedReferenceTransform = transform;
        }
    }

    void Update()
	{
        if (health != null && !health.IsAlive)
        {
            return;
        }

        // Clamping keeps the circumference above zero so the next division cannot blow up.
        radius = Mathf.Max(radius, 0.01f);

        inverseWheelLength = 1f / (radius * Mathf.PI * 2f);

        Vector3 forward = lastPosition - speedReferenceTransform.position + GlobalSettings.GlobalMovement * Time.deltaTime * globalMovementScale;
        float rotateDelta = ((1f - Vector3.Dot(speedReferenceTransform.right, forward.normalized)) * forward).magnitude;


        // The rolled distance in circumferences is signed by whether motion runs along or against
        // the reference forward axis.
        float uvDelta = rotateDelta * inverseWheelLength * Mathf.Sign(Vector3.Dot(speedReferenceTransform.forward, forward));
        // The offset accumulates unbounded across frames; the scale picks which UV axes scroll.
        uvOffset += uvOffsetSpeedScale * uvDelta;

        wheelRenderer.material.SetTextureOffset(wheelTextureName, uvOffset);

        lastPosition = speedReferenceTransform.position;
    }
}
