/*
 * Scripts a lesson on intercepting an enemy's danger missile. If the tutorial is not yet unlocked,
 * Awake makes the sequenced enemy idle instead of attacking and marks it invincible. When the
 * owning sequence starts, it starts the enemy; on spawn it hooks the launcher and the hero and
 * runs the coroutine. The coroutine shows an intro bubble and fires one missile. That missile sits
 * on bulletTravelLayer during a paused explanation, and then shots repeat until one is
 * intercepted. It ends with a closing line chosen by whether the hero was hit, and CleanUpTutorial
 * unhooks everything on sequence end or destroy.
 */
using System.Collections;
using UnityEngine;

public class MissileTutorial : MonoBehaviour
{
    private Vector3 bubblePositionCenter = new Vector3(0.5f, 0.775f, 0f);
    public SpeechBubble bubblePrefab;
    private SpeechBubble bubble;
    public SequencedEnemy sequencedEnemy;
    private Hero hero;
    private bool complete;
    private LevelSequence tutorialSequence;
    private Enemy dangerEnemy;
    private EnemyBulletLauncher dangerLauncher;
    /// <summary>
    /// True while a fired missile's outcome is pending. ResolvedMissile clears it after an
    /// interception, after the armour-hit bubble is dismissed, or after a 3-second Invoke set at
    /// launch.
    /// </summary>
    private bool waitForMissileOutcome;
    /// <summary>
    /// Counts intercepted missiles; the coroutine keeps refiring while it is 0.
    /// </summary>
    private int missileShotCount;
    /// <summary>
    /// Raised by death and by armour loss; any value above 0 selects MISSILE_04 instead of
    /// MISSILE_03 as the closing line.
    /// </summary>
    private int heroHitCount;
    /// <summary>
    /// Set by OnLaunchedDangerShot; the coroutine polls it to learn that the shot has launched.
    /// </summary>
    private Projectile missile;

    private void Awake()
    {
        tutorialSequence = GetComponent<LevelSequence>();
        complete = UnlockablesManager.IsUnlocked("TUTORIAL_MISSILE");
        if (complete || !(sequencedEnemy != null))
            return;
        tutorialSequence.onSequenceStart += new System.Action<LevelSequence>(OnSequenceStart);
        tutorialSequence.onSequenceEnd += new System.Action<LevelSequence>(OnSequenceEnd);
        // Applied to the parameters before any spawn; the coroutine later sets health.Invincible
        // false on the spawned enemy.
        sequencedEnemy.enemyParameters.attackAnimation = sequencedEnemy.enemyParameters.idleLoopAnimation;
        sequencedEnemy.enemyParameters.invincible = true;
        sequencedEnemy.onEnemySpawned += new System.Action<Enemy>(OnEnemySpawned);
    }

    private void OnDestroy()
    {
        CleanUpTutorial();
    }

    private void CleanUpTutorial()
    {
        if (sequencedEnemy != null)
            sequencedEnemy.onEnemySpawned -= new System.Action<Enemy>(OnEnemySpawned);
        if (dangerLauncher != null)
        {
            dangerLauncher.onLaunchedDangerShot -= new System.Action<EnemyBulletLauncher, Projectile>(OnLaunchedDangerShot);
            dangerLauncher = null;
        }
        if (hero != null)
        {
            hero.ArmourController.onLostArmour -= new System.Action(OnHeroLostArmour);
            hero.onDeath -= new System.Action(OnHeroDeath);
            hero = null;
        }
        TutorialManager.TutorialSectionActive = false;
    }

    private void OnSequenceStart(LevelSequence sequence)
    {
        if (!(sequencedEnemy != null))
            return;
        sequencedEnemy.StartSequence();
    }

    private void OnSequenceEnd(LevelSequence sequence)
    {
        CleanUpTutorial();
    }

    private void OnEnemySpawned(Enemy enemy)
    {
        if (complete)
            return;
        dangerEnemy = enemy;
        dangerLauncher = dangerEnemy.GetComponent<EnemyBulletLauncher>();
        dangerLauncher.onLaunchedDangerShot += new System.Action<EnemyBulletLauncher, Projectile>(OnLaunchedDangerShot);
        // The hero hooks are added once, even if the enemy spawns more than once.
        if (hero == null)
        {
            hero = Hero.GetHero();
            hero.onDeath += new System.Action(OnHeroDeath);
            hero.ArmourController.onLostArmour += new System.Action(OnHeroLostArmour);
        }
        StartCoroutine(MissileTutorialCoroutine());
    }

    private IEnumerator MissileTutorialCoroutine()
    {
        TutorialManager.TutorialSectionActive = true;
        TutorialManager.MarkTutorialStart("TUTORIAL_MISSILE");
        missileShotCount = 0;
        // Waits out the spawn animation's length in scaled time before the first bubble.
        float time = dangerEnemy.SpawnParameters.spawnAnimation.length;
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        bubble.Show("ID_TUTORIAL_MISSILE_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true, false);
        while (!bubble.Dismissed)
            yield return null;
        waitForMissileOutcome = true;
        // The shot's arrival is detected by polling missile, which OnLaunchedDangerShot fills in.
        dangerEnemy.PrepareShot(0);
        missile = null;
        while (missile == null)
            yield return null;
        // The missile stays on bulletTravelLayer for about 0.2 seconds and through the paused
        // explanation; the later null check skips restoring the layer if the missile was destroyed
        // meanwhile.
        missile.gameObject.SetLayerRecursively(LayerManager.bulletTravelLayer);
        time = 0.2f;
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        bubble.pauseGame = true;
        bubble.Show("ID_TUTORIAL_MISSILE_02", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true, false);
        while (!bubble.Dismissed)
            yield return null;
        if (null != missile)
            missile.gameObject.SetLayerRecursively(LayerManager.enemyDangerBulletLayer);

        // Waits for the outcome and for a living hero, then refires only if nothing was
        // intercepted. For example, a hit gives heroHitCount 1 and a refire; the next interception
        // sets the count to 1, ending the loop with MISSILE_04.
        while (missileShotCount == 0)
        {
            while (waitForMissileOutcome || !hero.IsAlive)
                yield return null;
            if (missileShotCount == 0)
            {
                dangerEnemy.PrepareShot(0);
                waitForMissileOutcome = true;
            }
        }

        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        string key = "ID_TUTORIAL_MISSILE_03";
        if (heroHitCount > 0)
            key = "ID_TUTORIAL_MISSILE_04";
        bubble.Show(key, bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true, false);
        dangerEnemy.health.Invincible = false;
        TutorialManager.TutorialSectionActive = false;
        // Set before the final wait, so any later OnEnemySpawned returns early.
        complete = true;
        TutorialManager.MarkTutorialComplete("TUTORIAL_MISSILE");
        while (bubble != null && !bubble.Dismissed)
            yield return null;
        // Ends the owning sequence once the closing bubble is dismissed or gone.
        tutorialSequence.EndSequence();
    }

    private void OnMissileIntercepted(Projectile projectile)
    {
        // Cancels the pending 3-second fallback for this shot.
        CancelInvoke();
        missileShotCount++;
        ResolvedMissile();
        projectile.onIntercepted -= new System.Action<Projectile>(OnMissileIntercepted);
    }

    private void OnHeroDeath()
    {
        ++heroHitCount;
    }

    private void OnHeroLostArmour()
    {
        ++heroHitCount;
        CancelInvoke();
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        // Dismissing this bubble resolves the shot, so the refire loop waits until the player
        // closes it.
        bubble.onDismiss = new System.Action(ResolvedMissile);
        bubble.Show("ID_TUTORIAL_MISSILE_HIT_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true, false);
    }

    private void ResolvedMissile()
    {
        CancelInvoke();
        waitForMissileOutcome = false;
    }

    private void OnLaunchedDangerShot(EnemyBulletLauncher launcher, Projectile projectile)
    {
        // Fallback: if neither an interception nor an armour-loss bubble resolves the shot within
        // 3 seconds, it counts as missed and the loop refires.
        Invoke("ResolvedMissile", 3f);
        missile = projectile;
        projectile.onIntercepted += new System.Action<Projectile>(OnMissileIntercepted);
        // OnMissileDestroyed sets realTime back to false.
        projectile.GetComponentInChildren<Rotate>().realTime = true;
        projectile.onDestroy += new System.Action<Projectile>(OnMissileDestroyed);
    }

    private void OnMissileDestroyed(Projectile projectile)
    {
        missile.gameObject.SetLayerRecursively(LayerManager.enemyDangerBulletLayer);
        projectile.GetComponentInChildren<Rotate>().realTime = false;
    }
}
