/*
 * Temporarily pulls a camera away from its parent's pose toward a group of subjects. The parent
 * transform gives the resting pose. LateUpdate blends either toward a point a set distance behind
 * the subjects' average position, or toward a rotation that looks at it. StartFocusMoment, or its
 * static wrapper through the last-awoken instance, stores the parameters and a start time. The
 * weight rises over blendSpeed seconds and, with a positive duration, falls over the final
 * blendSpeed seconds. EndFocusMomentNow shortens duration so the fall begins at once.
 */
using UnityEngine;
using System;

[Serializable]
public struct CameraFocusMomentParameters
{
    /// <summary>
    /// Pan moves the camera. Rotate turns it while its position stays at, or damps back to, the
    /// parent position.
    /// </summary>
    public enum FocusMethod { Pan, Rotate }
    public float duration;
    public float blendSpeed;
    public float distanceFromSubject;
    public bool realTime;
    public Transform[] subjects;
    public SequencedEnemy[] enemySubjects;
    public bool heroSubject;
    public bool restrictY;
    public FocusMethod focusMethod;
    public bool alterInfluence;
    public float influenceScalar;
    public bool dampCamera;

    /// <summary>
    /// By default a moment lasts 2 seconds, with 0.5 s blends at each end. A duration of zero or
    /// less means the weight never falls again.
    /// </summary>
    public static CameraFocusMomentParameters Default()
    {
        return new CameraFocusMomentParameters()
        {
            duration = 2.0f,
            blendSpeed = 0.5f,
            distanceFromSubject = 40.0f,
            realTime = true,
            heroSubject = false,
            subjects = new Transform[0],
            enemySubjects = new SequencedEnemy[0],
            restrictY = true,
            focusMethod = FocusMethod.Pan,
            alterInfluence = false,
            influenceScalar = 1.0f,
            dampCamera = false
        };
    }
}

public class CameraFocusMoment : MonoBehaviour
{
    private CameraFocusMomentParameters parameters;
    /// <summary>
    /// Starts far in the past so the weight computed in LateUpdate is zero and the camera sits at
    /// its parent's pose until a moment starts.
    /// </summary>
    private float startTime = -100.0f;
    /// <summary>
    /// Last known positions of Transform subjects. They are used while a subject is missing or
    /// inactive, so the average does not jump.
    /// </summary>
    private Vector3[] lastPositions = new Vector3[10];
    private Vector3 cameraPanVelocity = Vector3.zero;
    /// <summary>
    /// Set in Awake. Static calls go to the most recently awoken component.
    /// </summary>
    private static CameraFocusMoment instance;


    public static void StartFocusMomentStatic(CameraFocusMomentParameters parameters)
    {
        if(instance != null)
        {
            instance.StartFocusMoment(parameters);
        }
    }
    void Awake()
    {
        parameters = CameraFocusMomentParameters.Default();

        instance = this;
    }

    float GetTime()
    {
        if (parameters.realTime)
            return Time.realtimeSinceStartup;
        return Time.time;
    }

    Quaternion GetTargetRotation()
    {
        Vector3 averagePosition = GetAveragePosition();
        Vector3 dir = averagePosition - transform.position;
        return Quaternion.LookRotation(dir);
    }

    /// <summary>
    /// Missing or inactive Transform subjects still count, using their stored last position. Enemy
    /// subjects count only while their enemyInstance exists. With nothing counted, the result falls
    /// back to the parent's position.
    /// </summary>
    Vector3 GetAveragePosition()
    {
        Vector3 averagePosition = Vector3.zero;
        int count = 0;
        for (int i = 0; i < parameters.subjects.Length; ++i)
        {
            if (parameters.subjects[i] != null && parameters.subjects[i].gameObject.activeSelf)
            {
                ++count;
                averagePosition = averagePosition + parameters.subjects[i].position;
                lastPositions[i] = parameters.subjects[i].position;
            }
            else
            {
                ++count;
                averagePosition = averagePosition + lastPositions[i];
            }
        }
        for (int i = 0; i < parameters.enemySubjects.Length; ++i)
        {
            if (parameters.enemySubjects[i] != null && parameters.enemySubjects[i].enemyInstance != null)
            {
                ++count;
                averagePosition = averagePosition + parameters.enemySubjects[i].enemyInstance.Rigidbody.position;
            }
        }
        if (parameters.heroSubject)
        {
            ++count;
            averagePosition = averagePosition + Hero.GetHero().transform.position;
        }

        if (count == 0)
            return transform.parent.position;

        if (count > 1)
            averagePosition /= (float)count;

        return averagePosition;
    }

    Vector3 GetTargetPosition()
    {
        Vector3 averagePosition = GetAveragePosition();
        // Places the target distanceFromSubject units back along the camera's current forward
        // direction, which is 40 units by default.
        averagePosition = averagePosition - transform.forward * parameters.distanceFromSubject;
        if (parameters.restrictY)
        {
            // With restrictY, the target never sits below the parent's height.
            averagePosition.y = Mathf.Max(averagePosition.y, transform.parent.position.y);
        }
        return averagePosition;
    }

    public void StartFocusMoment(CameraFocusMomentParameters parameters)
    {
        // Grows lastPositions when there are more subjects than its current length, which starts
        // at 10. It never shrinks.
        if (lastPositions.Length < parameters.subjects.Length)
            lastPositions = new Vector3[parameters.subjects.Length];
        this.parameters = parameters;
        startTime = GetTime();
    }

    /// <summary>
    /// If a positive duration has already run out, nothing changes. Otherwise duration becomes the
    /// elapsed time plus blendSpeed, so the fade-out window starts now. For example, 1 s in with
    /// blendSpeed 0.5 sets duration to 1.5.
    /// </summary>
    public static void EndFocusMomentNow()
    {
        if (instance.parameters.duration > 0.0f && instance.startTime + instance.parameters.duration < instance.GetTime())
            return;
        instance.parameters.duration = instance.GetTime() - instance.startTime + instance.parameters.blendSpeed;
    }

    float xVelocity = 0;
    float yVelocity = 0;

    void LateUpdate()
    {
        // The weight rises from 0 to 1 over blendSpeed after startTime, then is multiplied by a
        // fall from 1 to 0 over the last blendSpeed of duration. With duration 2 and blendSpeed
        // 0.5, the weight is 0.5 at 0.25 s, 1 from 0.5 s to 1.5 s, 0.5 at 1.75 s, and 0 after 2 s.
        float blendUp = Mathf.InverseLerp(startTime, startTime + parameters.blendSpeed, GetTime());
        if (instance.parameters.duration > 0.0f)
        {
            blendUp *= 1.0f - Mathf.InverseLerp(startTime + parameters.duration - parameters.blendSpeed, startTime + parameters.duration, GetTime());
        }
        float t = Mathf.SmoothStep(0.0f, 1.0f, blendUp);

        // influenceScalar caps the blend. For example, 0.5 moves the camera at most halfway to the
        // target.
        if (parameters.alterInfluence)
            t *= parameters.influenceScalar;

        if (parameters.focusMethod == CameraFocusMomentParameters.FocusMethod.Pan)
        {
            Vector3 v = Vector3.Lerp(transform.parent.position, GetTargetPosition(), t);
            if (parameters.dampCamera)
            {
                // A damped pan chases the blended point with 0.5 s smoothing and a top speed of
                // 100. The undamped branch zeroes the velocity, so a later damped pan starts from
                // rest.
                transform.position = Vector3.SmoothDamp(transform.position, v, ref cameraPanVelocity, 0.5f, 100.0f);
            }
            else
            {
                transform.position = v;
                cameraPanVelocity = Vector3.zero;
            }
        }
        else
        {
            Quaternion r = Quaternion.Slerp(transform.parent.rotation, GetTargetRotation(), t);
            if (parameters.dampCamera)
            {
                // Damped rotation smooths only pitch and yaw and keeps the current roll, while the
                // position damps back to the parent.
                float newX = Mathf.SmoothDampAngle(transform.eulerAngles.x, r.eulerAngles.x, ref xVelocity, 0.5f);
                float newY = Mathf.SmoothDampAngle(transform.eulerAngles.y, r.eulerAngles.y, ref yVelocity, 0.5f);
                transform.rotation = Quaternion.Euler(newX, newY, transform.eulerAngles.z);
                transform.position = Vector3.SmoothDamp(transform.position, transform.parent.position, ref cameraPanVelocity, 0.5f, 100.0f); ;
            }
            else
            {
                transform.rotation = r;
                transform.position = transform.parent.position;
                cameraPanVelocity = Vector3.zero;
            }
        }
    }
}
