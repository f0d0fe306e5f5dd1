/*
 * Awards score callouts and fires objective events when enemies are hit or killed. OnImpact scores
 * each hit; kills feed streak and multi-kill counters that are static, so they are shared by every
 * enemy. Each enemy keeps its best callout for the frame, and SetBestAward settles clashes by
 * multiplierAddition and then priority. In LateUpdate, one instance becomes multiKillOwner and
 * carries the combined multi-kill callout. Pending callouts spawn from the pool once a frame
 * passes with no new kill. A combo ending clears the streaks.
 */
using UnityEngine;

public class EnemyAwards : MonoBehaviour 
{	
	public Enemy enemy;
	public Health health;
    public Vector3 awardSpawnOffset;
    public string grenadeDeathEvent;	

    private Vector3 bestAwardPosition = Vector3.zero;
    private Vector3 bestAwardPositionPending = Vector3.zero;     
    private bool multiKillTracked = false;
    /// <summary>
    /// Counts deaths until a frame passes with no kill; for example, two enemies dying in the same
    /// or consecutive frames give 2, and LateUpdate then picks multiKillCallouts[0].
    /// </summary>
    private static int multiKillCount = 0;
    private static int grenadeMultiKill = 0;
    private static int shotgunMultiKill = 0;
    private static int quadzookaMultiKill = 0;
    /// <summary>
    /// Sum of victim positions; divided by multiKillCount to place the multi-kill callout at their
    /// average.
    /// </summary>
    private static Vector3 multiKillPositionTally = Vector3.zero;
    private static int lastKillFrame = 0;
    private static int chainedKills = 0;
    private static int headshotStreakCount = 0;
    /// <summary>
    /// headshotThisFrame, headshotReset and shotRegistered together let the first LateUpdate of
    /// each frame decide whether the headshot streak survives.
    /// </summary>
    private static bool headshotThisFrame = false;
    private static bool headshotReset = false;
    private static bool shotRegistered = false;
    private bool headShotCounted    = false;
    private static int lastHeadshotRoundIndex = 0;
    private const int HEADSHOT_STREAK_START = 2;
    private Callout bestAward = null;
    private int frameDamagedCount = 0;
    private int powerShotDeath = 0;
    private Callout bestAwardPending = null;

    private static int lastKillSprayId = -1;
    private const int firstChainKillThreshold = 1;
    private bool pinnedAwarded = false;
    private static int rapidStreak;
    private static int lastBulletLaunchedCount = 0;
    /// <summary>
    /// The single instance that holds the shared multi-kill callout; null when no multi-kill is in
    /// progress.
    /// </summary>
    private static EnemyAwards multiKillOwner = null;

    public Callout quickDrawCallout
    {
        get
        {
            return CalloutManager.QuickDrawCallout;
        }
    }

    public Callout juggleCallout
    {
        get
        {
            return CalloutManager.JuggleCallout;
        }
    }

    public Callout pinnedCallout
    {
        get
        {
            return CalloutManager.PinnedCallout;
        }
    }
    public Callout[] multiKillCallouts
    {
        get
        {
            return CalloutManager.MultiKillCallouts;
        }
    }

    public Callout[] powerShotCallouts
    {
        get
        {
            return CalloutManager.PowerShotCallouts;
        }
    }

    public Callout[] chainKillCallouts
    {
        get
        {
            return CalloutManager.ChainKillCallouts;
        }
    }

    public Callout[] headshotStreakCallouts
    {
        get
        {
            return CalloutManager.HeadshotStreakCallouts;
        }
    }

    public Callout[] rapidKillCallouts
    {
        get
        {
            return CalloutManager.RapidKillCallouts;
        }
    }

    /// <summary>
    /// Hooks the combo-over event once per type, so the static streaks reset no matter which enemy
    /// is alive.
    /// </summary>
    static EnemyAwards()
    {
        ComboCounter.onComboOver += new System.Action(ResetStreaks);
    }

    public static void HatHit(ImpactResult result)
    {
        CheckHeadshotStreak(result);
    }


    /// <summary>
    /// Keeps the streak only if the round index is the same as the last headshot or one after it;
    /// for example, last 4 with round 5 keeps the streak, and round 7 resets it. The new index is
    /// stored either way.
    /// </summary>
    private static void CheckHeadshotStreak(ImpactResult result)
    {
        if (lastHeadshotRoundIndex != result.impactInfo.weaponProjectileInfo.roundIndex &&
            lastHeadshotRoundIndex != result.impactInfo.weaponProjectileInfo.roundIndex - 1)
        {
            ResetHeadshotStreak();
        }
        lastHeadshotRoundIndex = result.impactInfo.weaponProjectileInfo.roundIndex;
    }

    void Awake()
    {
        enemy.onImpact += OnImpact;
        enemy.onReset += OnReset;
    }

    /// <summary>
    /// Clears per-enemy award state so a reused enemy starts with no held callouts or flags; the
    /// shared static counters are left alone.
    /// </summary>
    void OnReset()
    {
        multiKillTracked = false;
        pinnedAwarded = false;
        headShotCounted = false;
        frameDamagedCount = 0;
        bestAward = null;
        bestAwardPosition = Vector3.zero;
        powerShotDeath = 0;
        bestAwardPending = null;
        bestAwardPositionPending = Vector3.zero;
    }

    /// <summary>
    /// Runs once per impact. It can run more than once per frame for the same enemy, so the
    /// multiKillTracked and headShotCounted flags stop one death from being counted twice.
    /// </summary>
    void OnImpact(ImpactResult result)
    {
        frameDamagedCount++;

        if (result.wasKilled)
        {
            if (result.impactInfo.weaponProjectileInfo.impactType == ImpactType.Explosion)
            {
                Objective.TriggerObjectiveEvent("KillExplosion", 1f);
            }

            if (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.BarrelExplosion)
            {
                Objective.TriggerObjectiveEvent("BarrelKill", 1f);
            }

            // sprayId of -1 means the kill is not part of a spray, so it takes no part in chain
            // kills.
            if (result.impactInfo.weaponProjectileInfo.sprayId != -1)
            {
                ChainKill(result.impactInfo);
            }

            if (result.impactInfo.hitDepth >= 1)
            {
                Objective.TriggerObjectiveEvent("Powershot", 1f);
                powerShotDeath = result.impactInfo.hitDepth;
                // hitDepth 1 maps to the first power-shot callout; deeper hits climb the array and
                // stop at its last entry.
                int index = result.impactInfo.hitDepth - 1;
                index = Mathf.Clamp(index, 0, powerShotCallouts.Length - 1);
                SetBestAward(powerShotCallouts[index], result.impactInfo.point);
            }

            QuickDraw();
            RapidKill();

            if ((result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.Grenade) ||
                (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.GrenadeLauncher) ||
                (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.M4EliteGrenadeLauncher) ||
                (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.GrenadeLauncherAutomatic))
            {
                Objective.TriggerObjectiveEvent("KillGrenade", 1f);
            }
            if(result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.M4EliteGrenadeLauncher)
            {
                Objective.TriggerObjectiveEvent("KillGrenadeM4Elite", 1f);
            }

            if (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.Grenade && !string.IsNullOrEmpty(grenadeDeathEvent))
            {
                Objective.TriggerObjectiveEvent(grenadeDeathEvent, 1f);
            }
        }

        if (result.victomType == VictomType.EnemyHead)
        {
            Objective.TriggerObjectiveEvent("Headshot", 1f);
            CheckHeadshotStreak(result);
        }

        // Counts each death toward the shared multi-kill tally only once, and stamps lastKillFrame
        // so LateUpdate holds the callouts back for this frame.
        if (health.DiedThisFrame && !multiKillTracked)
        {
            multiKillTracked = true;
            multiKillCount++;
            lastKillFrame = Time.frameCount;
            multiKillPositionTally += enemy.Rigidbody.position;

            if (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.Grenade)
            {
                grenadeMultiKill++;
            }

            if (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.Shotgun)
            {
                shotgunMultiKill++;
            }

            if (result.impactInfo.weaponProjectileInfo.weaponId == WeaponId.BazookaQuad)
            {
                quadzookaMultiKill++;
            }
        }

        if (health.DiedThisFrame)
        {
            shotRegistered = true;
            // lastHeadshotRoundIndex was just set by CheckHeadshotStreak for head hits, so this
            // matches only a lethal head hit from the current round.
            if (lastHeadshotRoundIndex == result.impactInfo.weaponProjectileInfo.roundIndex &&
               result.victomType == VictomType.EnemyHead &&
               result.impactInfo.type == ImpactType.Lethal &&
               !headShotCounted)
            {

                Objective.TriggerObjectiveEvent("KillHeadshot", 1f);
                
                headShotCounted = true;
                headshotThisFrame = true;
                headshotStreakCount++;

                // With HEADSHOT_STREAK_START at 2, the second headshot kill in a row uses
                // headshotStreakCallouts[0], the third uses [1], and so on up to the last entry.
                if (headshotStreakCount >= HEADSHOT_STREAK_START)
                {
                    int index = headshotStreakCount - HEADSHOT_STREAK_START;
                    index = Mathf.Clamp(index, 0, headshotStreakCallouts.Length - 1);
                    SetBestAward(headshotStreakCallouts[index], result.impactInfo.point);
                }
            }
            else if (result.victomType == VictomType.Hat &&
               result.impactInfo.type == ImpactType.Lethal)
            {
                headshotThisFrame = true;
            }
        }

        // Fires only at exactly three juggles, so the award is not repeated for later juggles.
        if (!enemy.touchedGround && enemy.juggleable && enemy.JuggleCount == 3)
        {
            Objective.TriggerObjectiveEvent("Juggle", 1f);
            SetBestAward(juggleCallout);
        }
    }

    private void SetBestAward(Callout award)
    {
        SetBestAward(award, enemy.Rigidbody.position + awardSpawnOffset);
    }

    /// <summary>
    /// A null award is rejected. The first award is always taken. An award with a lower
    /// multiplierAddition than the held one is rejected. Otherwise the call returns true, but the
    /// held award is replaced only if the new priority is higher. LateUpdate uses that return value
    /// to decide multi-kill ownership.
    /// </summary>
    private bool SetBestAward(Callout award, Vector3 spawnPosition)
    {
        if (award == null)
        {
            return false;
        }

        if (bestAward == null)
        {
            bestAward = award;
            bestAwardPosition = spawnPosition;
            return true;
        }

        if (bestAward.multiplierAddition > award.multiplierAddition)
        {
            return false;
        }

        if (bestAward.priority < award.priority)
        {
            bestAward = award;
            bestAwardPosition = spawnPosition;
        }

        return true;
    }

    private void ChainKill(ImpactInfo info)
    {
        // Consecutive kills from the same spray build the chain. For example, the second kill sets
        // chainedKills to 1, reports the event value 2 and uses chainKillCallouts[0]. A kill from
        // a different spray restarts the count at 0.
        if (lastKillSprayId == info.weaponProjectileInfo.sprayId)
        {
            chainedKills++;
            if (chainedKills >= firstChainKillThreshold)
            {
                Objective.TriggerObjectiveEvent("KillChain", chainedKills + 1);
                int index = chainedKills - firstChainKillThreshold;
                index = Mathf.Clamp(index, 0, chainKillCallouts.Length - 1);
                SetBestAward(chainKillCallouts[index], info.point);
            }
        }
        else
        {
            chainedKills = 0;
        }

        lastKillSprayId = info.weaponProjectileInfo.sprayId;
    }

    /// <summary>
    /// Clearing headshotReset here, before any LateUpdate, lets exactly one LateUpdate per frame
    /// check the headshot streak.
    /// </summary>
    void Update()
    {
        headshotReset = false;

        if (enemy.Pinned && !pinnedAwarded)
        {
            pinnedAwarded = true;
            SetBestAward(pinnedCallout);
        }
    }

    void SpawnAward(Callout callout, Vector3 worldPosition)
    {
        ObjectPoolManager.InstantiatePooled(callout, worldPosition, Quaternion.identity);
    }

    /// <summary>
    /// Rewards kills of enemies that had not fired yet (ShotCount 0). The streak survives only
    /// while the global enemy bullet count is unchanged since the last rapid kill; for example, the
    /// third such kill with no enemy bullets launched in between uses rapidKillCallouts[2].
    /// </summary>
    void RapidKill()
    {
        if (enemy.SpawnParameters.ignoreRapidKill)
        {
            return;
        }

        if (lastBulletLaunchedCount != EnemyBulletLauncher.EnemyBulletsLaunched)
        {
            rapidStreak = 0;
        }

        if (enemy.ShotCount == 0)
        {
            lastBulletLaunchedCount = EnemyBulletLauncher.EnemyBulletsLaunched;
            int index = Mathf.Clamp(rapidStreak, 0, rapidKillCallouts.Length - 1);

            SetBestAward(rapidKillCallouts[index]);
            
            rapidStreak++;
        }
    }

    /// <summary>
    /// Any enemy shot ends the rapid-kill streak.
    /// </summary>
    void OnEnemyShot(Projectile projectile)
    {
        rapidStreak = 0;
    }

    void QuickDraw()
    {
        if(enemy.DangerBulletChargingCount > 0)
        {
            SetBestAward(quickDrawCallout);
        }
    }

    /// <summary>
    /// Only runs the multi-kill logic once there are at least two kills and the callout array is
    /// not empty.
    /// </summary>
    void LateUpdate() 
    {        
        if(multiKillCount > 1 && multiKillCallouts.Length > 0)
        {
            // The owner first takes back its held award from pending, so that its own award and
            // the multi-kill callout compete in SetBestAward. If the multi-kill is accepted, or
            // there is no owner yet, this instance becomes the owner and parks the result as
            // pending.
            if(multiKillOwner == null || multiKillOwner == this)
            {
                int index = multiKillCount - 2;
                if(multiKillOwner == this)
                {
                    bestAward = bestAwardPending;
                }
                index = Mathf.Clamp(index, 0, multiKillCallouts.Length - 1);
                if (SetBestAward(multiKillCallouts[index], 
                    multiKillPositionTally / multiKillCount + awardSpawnOffset) ||
                    multiKillOwner == null)
                {
                    bestAwardPending = bestAward;
                    bestAwardPositionPending = bestAwardPosition;
                    multiKillOwner = this;
                    bestAward = null;
                }
            }            
        }

        // A non-owner drops its own awards so that only one callout shows. A power-shot award is
        // the exception: it is passed to the owner at the owner's pending position.
        if(multiKillOwner != null &&
            multiKillOwner != this)
        {
            if(powerShotDeath > 0)
            {
                multiKillOwner.SetBestAward(bestAward,multiKillOwner.bestAwardPositionPending);
            }
            powerShotDeath = 0;
            bestAward = null;
            bestAwardPending = null;
        }

        // Without a multi-kill, the award is parked as pending so that it spawns only after the
        // kill frames end.
        if(bestAward != null && multiKillOwner == null)
        {
            bestAwardPending = bestAward;
            bestAwardPositionPending = bestAwardPosition;
            bestAward = null;
        }

        // lastKillFrame is the current frame while kills keep coming, so spawning and the
        // multi-kill reset wait for a frame without a kill.
        if (Time.frameCount - lastKillFrame >= 1)
        {
            if(bestAwardPending != null)
            {                
                SpawnAward(bestAwardPending,bestAwardPositionPending);
                bestAwardPending = null;
                
            }

            if (multiKillOwner == null ||
                multiKillOwner == this)
            {
                ResetMultiKillVariables();
            }
        }

        bestAward = null;
        // A death was registered this frame but no headshot kill happened, so the streak breaks.
        if (!headshotReset && !headshotThisFrame && shotRegistered)
        {
            headshotStreakCount = 0;
        }
        headshotReset = true;
        shotRegistered = false;
        headshotThisFrame = false;
        frameDamagedCount = 0;

    }

    /// <summary>
    /// Fires the weapon-specific multi-kill events only when two or more kills came from that
    /// weapon, then clears every shared tally.
    /// </summary>
    void ResetMultiKillVariables()
    {
        multiKillOwner = null;
        bestAwardPending = null;
        bestAwardPositionPending = Vector3.zero;

        multiKillCount = 0;
        
        if (grenadeMultiKill > 1)
        {
            Objective.TriggerObjectiveEvent("KillMultiGrenade", 1f);
        }
        grenadeMultiKill = 0;
        if (quadzookaMultiKill > 1)
        {
            Objective.TriggerObjectiveEvent("KillMultiQuadzooka", 1f);
        }
        quadzookaMultiKill = 0;
        if (shotgunMultiKill > 1)
        {
            Objective.TriggerObjectiveEvent("KillMultiShotgun", 1f);
        }
        shotgunMultiKill = 0;
        multiKillPositionTally = Vector3.zero;
    }

    /// <summary>
    /// Frees ownership when the owner is disabled, so the shared multi-kill state is not left held
    /// by an inactive enemy.
    /// </summary>
    void OnDisable()
    {
        if (multiKillOwner == this)
        {
            ResetMultiKillVariables();
        }        
    }

    public static void ResetHeadshotStreak()
    {
        headshotStreakCount = 0;
        lastHeadshotRoundIndex = 0;
        headshotReset = true;
        shotRegistered = false;
        headshotThisFrame = false;        
    }

    /// <summary>
    /// Called when the combo ends. Multi-kill counters are not touched here.
    /// </summary>
    public static void ResetStreaks()
    {
        ResetHeadshotStreak();
        chainedKills = 0;
        rapidStreak = 0;
    }
}
