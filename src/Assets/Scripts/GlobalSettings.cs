/*
 * Publishes the scene's shared scroll velocity and air resistance as static properties. Every
 * frame, `GlobalMovement` is eased toward the target set by `BlendGlobalMovement`, and the running
 * total of that movement is passed to shaders as a global vector.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour
{
    public float airResistance = 0.1f;

    public static float AirResistance { get; private set; }

    public Vector3 globalMovement;
    static Vector3 globalMovementTarget;
    static Vector3 lastGlobalMovement;
    public static Vector3 GlobalMovement { get; private set; }
    static float globalMovementBlendSpeed = 1f;
    Vector3 globalMovementAbsoluteOffset = Vector3.zero;
    public static void BlendGlobalMovement(Vector3 newSpeed, float blendTime = 1f)
    {
        if (blendTime > 0)
        {
            // The rate is chosen so the change completes in `blendTime` seconds: going from
            // (0,0,0) to (10,0,0) over 2 seconds gives 5 per second, so `MoveTowards` arrives
            // after 2 seconds.
            globalMovementBlendSpeed = Vector3.Distance(newSpeed, GlobalMovement) / blendTime;
            globalMovementTarget = newSpeed;
        }
        else
        {
            var setSpeed = newSpeed;
            globalMovementTarget = setSpeed;
            GlobalMovement = setSpeed;
        }
    }

    void Awake()
    {
        var newMovement = globalMovement;
        lastGlobalMovement = newMovement;
        globalMovementTarget = newMovement;
        GlobalMovement = newMovement;

        AirResistance = airResistance;

        globalMovementAbsoluteOffset = Vector3.zero;
    }

    void Update()
    {
        // Editing `globalMovement` in the inspector reruns `Awake`, which snaps the movement to
        // the new value and resets the shader offset.
        if (Application.isEditor)//Allow global movement to be chaned in the editor
        {
            bool changedGlobalMovement = false;

            if (lastGlobalMovement != globalMovement)
                changedGlobalMovement = true;

            if (changedGlobalMovement)
                Awake();
        }

        GlobalMovement = Vector3.MoveTowards(GlobalMovement, globalMovementTarget, globalMovementBlendSpeed * Time.deltaTime);
        // Integrates velocity over time into an absolute offset.
        globalMovementAbsoluteOffset += GlobalMovement * Time.deltaTime;
        Shader.SetGlobalVector(Constants.ShaderProperties.GlobalMovementOffsetId, globalMovementAbsoluteOffset);
    }
}
