/*
 * Drives a boss rig every frame: the body and both arm aim pivots turn toward the hero's aim
 * point, and each fist slides out toward it, each by its own blend field. Because the blend fields
 * are ranged 0 to 1, animating them controls how far each part tracks the hero. The attack methods
 * take an index, do nothing unless BossActivated is set and the matching turret, arm or beam part
 * is alive, and damage the hero's armour only when the hero's state allows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossBear : MonoBehaviour
{
    public bool BossActivated;

    public Hero hero;
    public Transform bodyLook;
    public Transform leftArmAim;
    public Transform rightArmAim;
    public Transform leftArmFist;
    public Transform rightArmFist;
    /// <summary>
    /// Distance in world units a fully extended fist stops short of the hero's aim point.
    /// </summary>
    public float firstSize = 5f;

    [Range(0f, 1f)]
    public float blendLookAtHero;
    [Range(0f, 1f)]
    public float blendLeftAim;
    [Range(0f, 1f)]
    public float blendRightAim;
    [Range(0f, 1f)]
    public float blendLeftPunch;
    [Range(0f, 1f)]
    public float blendRightPunch;

    public GameObject punchEffect;
    public List<EnemyBulletLauncher> turrets = new List<EnemyBulletLauncher>();
    public List<Health> punchingArms = new List<Health>();
    public List<Transform> explosionNodes = new List<Transform>();

    public Health[] beamWeapons;

    public float randomOffset;
    public GameObject explosionPrefab;

    void Update()
    {
        // The body passes flip -1, so its forward axis points away from the hero rather than
        // toward it.
        UpdateAim(bodyLook, blendLookAtHero, -1f);
        UpdateAim(leftArmAim, blendLeftAim);
        UpdateAim(rightArmAim, blendRightAim);
        UpdatePunch(leftArmFist, blendLeftPunch);
        UpdatePunch(rightArmFist, blendRightPunch);
    }

    void UpdateAim(Transform pivot, float t, float flip = 1f)
    {
        // A t of 0 keeps the parent's rotation and 1 looks fully along the (possibly negated)
        // direction to the hero; values in between slerp.
        pivot.rotation = Quaternion.Slerp(pivot.parent.rotation, Quaternion.LookRotation((hero.EnemyAimPosition - pivot.position) * flip), t);
    }

    void UpdatePunch(Transform fist, float t)
    {
        Vector3 b = fist.parent.position;
        Vector3 hitPos = hero.EnemyAimPosition;
        float hitDist = Vector3.Distance(hitPos, b);
        // Example: with hitDist 12 and firstSize 5 the fraction is 7/12, so a lands 5 units short
        // of the hero; when hitDist is under 5, Max clamps the fraction to 0 and a stays at the
        // parent.
        Vector3 a = Vector3.Lerp(b, hitPos, Mathf.Max(0, (hitDist - firstSize) / hitDist));
        // t of 0 leaves the fist at its parent, and 1 puts it at the extended point a.
        fist.transform.position = Vector3.Lerp(b, a, t);
    }

    public void PrepareShot(int index)
    {
        if (!BossActivated)
        {
            return;
        }

        // Null or dead turrets are skipped, so only surviving turrets start charging.
        for (int i = 0; i < turrets.Count; i++)
        {
            if (turrets[i] != null && turrets[i].IsAlive)
            {
                turrets[i].OnPrepareShot(index, false);
            }
        }
    }

    public void Punch(int armIndex)
    {
        if (!BossActivated)
        {
            return;
        }

        // armIndex must be a valid index into punchingArms; a destroyed arm cannot punch.
        if (!punchingArms[armIndex].IsAlive)
        {
            return;
        }

        // Looks the hero up again instead of using the serialized hero field.
        Hero hero = Hero.GetHero();
        if (hero != null && !hero.InCover)
        {
            hero.ArmourController.Damage();
            if (punchEffect != null)
            {
                EffectManager.SpawnEffect(punchEffect, hero.transform.position, hero.transform.rotation, null);
            }
        }
    }

    void BeamHit(int index)
    {
        if (beamWeapons[index].IsAlive == false)
        {
            return;
        }

        // Falls back to the hero lookup when the field is unassigned.
        if (hero == null)
        {
            hero = Hero.GetHero();
        }
        // Damage lands only on a hero who is on screen, not invulnerable, not dodging, not in
        // cover and interactable.
        if (hero.IsOnScreen && !hero.IsInvulnerable && !hero.IsDodging && !hero.InCover && !hero.NonInteractable)
        {
            hero.ArmourController.Damage();
        }
    }

    public void Explosion()
    {
        Transform node = explosionNodes.GetRandomElement<Transform>();

        if (node != null)
        {
            // The blast is offset by a random point within a sphere of radius randomOffset around
            // the chosen node.
            EffectManager.SpawnEffect(explosionPrefab, node.position + UnityEngine.Random.insideUnitSphere * randomOffset, Quaternion.identity, null);
        }
    }
}
