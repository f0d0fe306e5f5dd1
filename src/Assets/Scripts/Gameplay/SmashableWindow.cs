/*
 * Tracks window hit points from Shootable impacts, reported FX hits and non-trigger colliders
 * entering. Each hit costs one point and an explosion drops health straight to zero. While health
 * stays above zero, each hit leaves a bullet hole. Reaching exactly zero smashes the window:
 * objective event, layer change, smash effect, a broken mesh or hidden renderer, and release of
 * the holes. ResetWindow restores the visuals and layer but not health.
 */
using System.Collections.Generic;
using UnityEngine;
public class SmashableWindow : MonoBehaviour
{
    public int health = 4;
    public bool invincible;
    public Shootable shootable;

    public Renderer Renderer;
    public MeshFilter meshFilter;
    public Mesh aliveMesh;
    public Mesh[] deadMeshes;
    /// <summary>
    /// Holes are parented to the window and tracked so they can be returned to the pool.
    /// </summary>
    List<GameObject> bulletHoles = new List<GameObject>();

    public GameObject bulletHoleEffect;
    public GameObject smashEffect;

    public bool enableSmashOnTriggerEnter = true;

    /// <summary>
    /// Recorded in Awake so a reset can undo the smash layer change.
    /// </summary>
    int defaultLayer;

    void Awake()
    {
        defaultLayer = this.gameObject.layer;
        shootable.onImpact += OnImpact;
    }

    void OnImpact(ImpactResult result)
    {
        if (!invincible)
        {
            // Example: health 4, three bullets leave 1 with three holes and the fourth smashes the
            // window. Further hits drive health negative and then do nothing.
            if (health > 0 && result.impactInfo.type == ImpactType.Explosion)
            {
                health = 0;
            }
            else
            {
                health--;
            }
        }

        // An invincible window keeps its health, so hits go on adding holes.
        if (health > 0)
        {
            ImpactHole(result.impactInfo.point);
        }
        else if (health == 0)
        {
            OnDeath();
        }
    }

    void Start()
    {
        ResetWindow();
    }

    void ImpactHole(Vector3 point)
    {
        if (bulletHoleEffect != null)
        {
            // A random roll about the window's forward axis keeps the holes from looking
            // identical.
            AttachedEffect bulletHole = EffectManager.SpawnEffect(bulletHoleEffect, point, transform.rotation * Quaternion.AngleAxis(Random.Range(0, 360), transform.forward), transform).attachedEffectInstance;
            if (bulletHole != null)
            {
                bulletHoles.Add(bulletHole.gameObject);
            }
        }
    }

    void OnDeath()
    {
        Objective.TriggerObjectiveEvent("WindowSmash", 1f);

        // After the smash the window moves to the transparent FX layer.
        gameObject.layer = LayerManager.transparentFXLayer;
        ObjectPoolManager.InstantiatePooled(smashEffect, Renderer.bounds.center, transform.rotation);

        // Picks a random broken mesh, or hides the renderer if none are set.
        if (deadMeshes.Length > 0)
        {
            meshFilter.sharedMesh = deadMeshes[Random.Range(0, deadMeshes.Length)];
        }
        else
        {
            Renderer.enabled = false;
        }

        for (int i = 0; i < bulletHoles.Count; i++)
        {
            if (bulletHoles[i] != null)
            {
                ObjectPoolManager.DestroyPooled(bulletHoles[i]);
            }
        }
        bulletHoles.Clear();
    }

    void ResetWindow()
    {
        gameObject.layer = defaultLayer;
        meshFilter.sharedMesh = aliveMesh;
        Renderer.enabled = true;

        for (int i = 0; i < bulletHoles.Count; i++)
        {
            if (bulletHoles[i] != null)
            {
                ObjectPoolManager.DestroyPooled(bulletHoles[i]);
            }
        }
        bulletHoles.Clear();
    }

    public void TriggerFXCollision(ImpactInfo hitInfo)
    {
        if (!invincible)
        {
            health--;
        }

        if (health > 0)
        {
            ImpactHole(hitInfo.point);
        }
        else if (health == 0)
        {
            OnDeath();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!enableSmashOnTriggerEnter)
        {
            return;
        }
        else if (collider.isTrigger)
        {
            return;
        }

        if (!invincible)
        {
            health--;
        }

        if (health > 0)
        {
            // The hole goes at the point on the renderer's bounds closest to the entering
            // collider's centre.
            ImpactHole(Renderer.bounds.ClosestPoint(collider.bounds.center));
        }
        else if (health == 0)
        {
            OnDeath();
        }
    }
}
