/*
 * Shows an enemy's throwing-weapon model while its EnemyBulletLauncher charges a shot and hides it
 * at launch; danger shots and normal shots share the same two handlers. When the model is shown,
 * an optional spawn animation restarts and the Enemy plays its shoot animation.
 */
using UnityEngine;

public class EnemyThrowingWeapon : MonoBehaviour
{
    public EnemyBulletLauncher launcher;
    public Renderer Renderer;
    public Animator Animator;
    public Enemy enemy;

    int spawnHash;

    void Awake()
    {
        if (Renderer == null)
        {
            Debug.LogWarning(gameObject.name + " " + "GetComponent<Renderer>()", gameObject);
            Renderer = GetComponent<Renderer>();
        }
        if (launcher == null)
        {
            Debug.LogWarning(gameObject.name + " " + "GetComponent<EnemyBulletLauncher>()", gameObject);
            launcher = GetComponentInParent<EnemyBulletLauncher>();
        }

        if (Animator != null)
        {
            // spawnHash is set only when an Animator is present, and OnPrepareShot checks for one
            // before using it.
            spawnHash = Animator.StringToHash("Spawn");
        }

        launcher.onChargingDangerShot += OnPrepareShot;
        launcher.onLaunchedDangerShot += OnLaunched;
        launcher.onChargingShot += OnPrepareShot;
        launcher.onLaunchedShot += OnLaunched;
    }

    private void OnPrepareShot(EnemyBulletLauncher launcher)
    {
        // Charge events that arrive while the model is visible do nothing, so the animations start
        // once per throw.
        if (Renderer.enabled == false)
        {
            Renderer.enabled = true;
            if (Animator != null)
            {
                Animator.Play(spawnHash, 0, 0);
                // Updating by zero applies the first frame now rather than on the next animator
                // tick.
                Animator.Update(0);
            }
            if (enemy != null)
            {
                enemy.PlayShootAnimation();
            }
        }
    }

    private void OnLaunched(EnemyBulletLauncher launcher, Projectile projectile)
    {
        Renderer.enabled = false;
    }

    void OnDrawGizmos()
    {
        if (Renderer == null)
        {
            Renderer = GetComponent<Renderer>();
        }
        if (launcher == null)
        {
            launcher = GetComponentInParent<EnemyBulletLauncher>();
        }
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
    }
}
