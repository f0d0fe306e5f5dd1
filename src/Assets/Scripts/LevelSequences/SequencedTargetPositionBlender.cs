/*
 * A level sequence step that, once started, blends the chosen axes of a TargetPositionBlender
 * toward target over blendTime, then ends either at once or after blendTime. The constructor
 * subscribes StartBlend to onSequenceStart. Outside play mode it renames its GameObject after the
 * blender it drives.
 */
using UnityEngine;

public class SequencedTargetPositionBlender : LevelSequence
{
    public TargetPositionBlender targetPositionBlender;
    public bool relativeToCurrentTarget;
    public bool xBlend, yBlend, zBlend;
    public Vector3 target = Vector3.zero;
    public float blendTime = 5f;
    public bool endSequenceImmediately = true;
    SequencedTargetPositionBlender()
    {
        onSequenceStart += StartBlend;
    }

    public void StartBlend(LevelSequence sequence)
    {
        // With no blender the error is logged and the step ends straight away without blending.
        if(targetPositionBlender == null)
        {
            Debug.LogError("SequencedTargetPositionBlender - Null TargetPositionBlender", gameObject);
            EndSequencedBlend();
            return;
        }

        if (xBlend) targetPositionBlender.SetTargetX(target.x, blendTime, relativeToCurrentTarget);
        if (yBlend) targetPositionBlender.SetTargetY(target.y, blendTime, relativeToCurrentTarget);
        if (zBlend) targetPositionBlender.SetTargetZ(target.z, blendTime, relativeToCurrentTarget);
        // With a zero or negative blend time the blender's Update is called here, in the same
        // frame the targets are set.
        if (blendTime <= 0)
            targetPositionBlender.Update();

        // Invoke delays EndSequence by blendTime seconds; with endSequenceImmediately set, the
        // sequence moves on while the blend is still running.
        if (endSequenceImmediately)
            EndSequencedBlend();
        else
            Invoke("EndSequencedBlend", blendTime);
    }
    void EndSequencedBlend()
    {
        EndSequence();
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying) return;
        string seqName = gameObject.name;
        if(targetPositionBlender != null)
            seqName = "SequencedTargetPositionBlender - " + targetPositionBlender.name;
        else
            seqName = "SequencedTargetPositionBlender - Null TargetPositionBlender";

        // Assigns only when the name differs, so repeated gizmo draws leave an unchanged name
        // untouched.
        if (gameObject.name != seqName)
            gameObject.name = seqName;
    }
}
