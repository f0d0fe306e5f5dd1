/*
 * Keeps a sky dome centred on the main camera, at height 0 unless followY is set, and turns its
 * child meshes about Y to suggest sideways travel. Each Update takes the camera's move since the
 * last frame, removes the global movement and passes the rest to MoveDome. MoveDome turns only the
 * part sideways to the camera into rotation, slower for deeper meshes. It also runs in edit mode,
 * and rebuilds its cache whenever the camera or meshes are missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SkyDome : MonoBehaviour
{
    Renderer[] meshes;
    float[] inverseMeshSizes;
    Vector3 lastPosition;
    public bool followY = false;
    public float rotationSpeed = 1f;

    Camera cam;

    void Awake()
    {
        cam = Camera.main;
        meshes = GetComponentsInChildren<Renderer>();
        inverseMeshSizes = new float[meshes.Length];
        for (int i = 0; i < meshes.Length; i++)
        {
            // Reciprocal of each mesh's depth, so a larger dome turns less for the same movement.
            inverseMeshSizes[i] = 1f / meshes[i].bounds.size.z;
        }
    }

    void Update()
    {
        if (cam == null) Awake();
        if (meshes == null || meshes.Length == 0) Awake();
        if (cam == null) return;

        Vector3 pos = cam.transform.position;

        if (!followY)
            pos.y = 0;
        transform.position = pos;

        Vector3 moveChange = pos - lastPosition;
        // The world's own movement this frame is removed before the change becomes rotation.
        moveChange -= GlobalSettings.GlobalMovement * Time.deltaTime;
        MoveDome(moveChange);

        lastPosition = pos;
    }

    public void MoveDome(Vector3 change)
    {
        //Change needs to be handled not as movment but as an angle of rotation. As the dome gets bigger it also 
        //cover / moves slower

        float modifier = 0f;

        //Is this change parallal to camera?
        float dotP = Vector3.Dot(change.normalized, cam.transform.right);
        // Flips the direction of rotation when the dome's right axis points against the camera's
        // right.
        float alignment = Mathf.Sign(Vector3.Dot(transform.right, cam.transform.right));

        // An absolute dot of 0.4 or less gives no rotation and 1 gives full rotation; for example,
        // 0.7 maps to 0.5, and SmoothStep leaves that at 0.5.
        modifier = Mathf.InverseLerp(0.4f, 1f, Mathf.Abs(dotP));

        change *= Mathf.SmoothStep(0f, 1f, modifier) * alignment;

        for (int i = 0; i < meshes.Length; i++)
        {
            if (meshes[i] != null)
            {
                if (Application.isEditor)
                {
                    inverseMeshSizes[i] = 1f/(meshes[i].bounds.size.z * 0.5f);
                }
                // Only the X part of the scaled change is used, turned into degrees about the
                // mesh's local Y axis.
                float angle = (-change.x) * inverseMeshSizes[i] * rotationSpeed;
                meshes[i].transform.Rotate(0, angle, 0);
            }
        }
    }
}
