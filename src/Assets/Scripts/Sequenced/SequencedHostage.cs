/*
 * Spawns a hostage through Hostage.Spawn when its level sequence starts, hooks the hostage's
 * killed, rescued and destroyed events back into this component, and ends the sequence once the
 * event chosen in sequenceProgressionEvent is reported. A rescue, whether raised by the hostage or
 * forced when the parent sequence is about to finish, drops a pickup after a one-second wait and
 * later reports when that pickup has gone. Every event is also passed on through onProgress. Reset
 * despawns any live hostage, while sequence end despawns it only if it was not rescued. A static
 * counter caps armour drops per level and is cleared by LevelController.onLevelReset.
 */
using UnityEngine;
using System.Collections;
using System;

// spawns a hostage enemy at the gameobjects position but controlled via the sequence
[ExecuteInEditMode]
public class SequencedHostage : LevelSequence
{

    /// <summary>
    /// Compound members are reported next to their parts, so a kill reports OnKilled, then
    /// OnRescueOrKilled, then OnPickupExpiredOrCollectedOrHostageKilled, and whichever matches the
    /// setting ends the sequence.
    /// </summary>
    public enum ProgressionEvent
    {
        OnSpawned,
        OnPickupExpiredOrCollectedOrHostageKilled,
        OnDisabled,
        OnRescueOrKilled,
        OnKilled,
        OnRescue,
        OnPickupExpiredOrCollected
    }

	/// <summary>
	/// When assigned, OnDrawGizmos stops before drawing the prefab meshes or the fallback spheres.
	/// </summary>
	[SerializeField]
	private Hostage preview = null;

    public ProgressionEvent sequenceProgressionEvent = ProgressionEvent.OnRescueOrKilled;

    public HostageSpawnParameters spawnParameters = new HostageSpawnParameters();

    [HideInInspector]
    [SerializeField]
    public Vector3 parentOffsetPosition = Vector3.zero;

    [HideInInspector]
    [SerializeField]
    public Quaternion parentOffsetRotation = Quaternion.identity;

    /// <summary>
    /// Nothing in this class assigns it, so pickups drop exactly at the hostage's last tracked
    /// position.
    /// </summary>
    private Vector3 pickupSpawnOffset = Vector3.zero;

	public Transform parentObject;

	private Hostage instance;

	/// <summary>
	/// Set by Progress so that EndSequence runs at most once per spawn, while later events still
	/// reach onProgress.
	/// </summary>
	private bool progressed = false;

    /// <summary>
    /// Keeps OnRescued from running twice when both CheckRescued and the hostage itself report a
    /// rescue.
    /// </summary>
    private bool rescued = false;

    public Action<ProgressionEvent> onProgress;

    private SequencedHostage () {

		onSequenceStart += OnSequenceStart;
		onSequenceReset += OnSequenceReset;
        onSequenceEnd +=  OnSequenceEnd;

        startDelay = new MinMaxValue( 0.1f, 0.1f );

	}

    /// <summary>
    /// Shared by every SequencedHostage and compared against the game mode's
    /// maxHostageArmourPerLevel in DropPickup.
    /// </summary>
    static int levelArmourDropCount = 0;

    static SequencedHostage () {

        LevelController.onLevelReset += OnLevelReset;

    }

    static void OnLevelReset () {

        levelArmourDropCount =0;

    }

    private Hostage SpawnHostage () 
    {
            
        // Falls back to this object's transform when no parent object is assigned.
        Transform parentObjectCached = parentObject != null ? parentObject : transform;
        
        spawnParameters.parentTransform = parentObjectCached;
        spawnParameters.parentOffsetPosition = parentOffsetPosition;
        spawnParameters.parentOffsetRotation = parentOffsetRotation;

        return Hostage.Spawn(spawnParameters);
    
    }

    // start
    private void OnSequenceStart ( LevelSequence sequence ) {

        // make sure end delay is larger than the following coroutine

        // prevents hero spawning in before hostage destroyed when preceding enemy is
        // destroyed immediately
        float minimumEndDelay = 0.3f;
        // Raises both bounds to at least 0.3 and keeps larger values, so an end delay of 0.1 to
        // 0.5 becomes 0.3 to 0.5.
        endDelay.SetMinMax( Mathf.Max( minimumEndDelay, endDelay.Min ), Mathf.Max( minimumEndDelay, endDelay.Max ) );


        Spawn();
            
    }
        
    private void OnSequenceReset ( LevelSequence sequence ) {
        
        progressed = false;
        rescued = false;
        Despawn();
           

    }
        

	private void OnSequenceEnd ( LevelSequence sequence ) {

        // Sequence end can itself be the final step, so the rescue check runs first; a hostage
        // rescued here is left in place to finish its rescue instead of being despawned.
        CheckRescued( sequence );

        if ( instance != null && instance.IsAlive && !rescued ) {
		
            Despawn();
        
        }

    }

    private void Despawn () {
            
        // A killed hostage is skipped here because OnKilled has already removed the handlers.
        if ( instance != null && instance.IsAlive ) {

            instance.onKilled -=OnKilled;
            instance.onRescued -=OnRescued;
            instance.onDestroyed -=OnInstanceDestroyed;
        
            // this could now be a normal destroy, because of new destroy logic for enemies
            instance.DestroyMe();
        
            // Once instance is cleared, a running DropPickup stops following the hostage's
            // position.
            instance = null;
        
        }

    }


    private void Spawn () {

        instance = SpawnHostage();

        progressed = false;
        rescued = false;
        
        instance.onKilled +=OnKilled;
        instance.onRescued +=OnRescued;
        instance.onDestroyed +=OnInstanceDestroyed;

        // if we are in a multi-level sequence, check if the next event is the rescue
        if ( ParentSequence != null ) {
            // This subscription is removed only in CheckRescued, when it triggers the rescue.
            ParentSequence.onSequenceProgressed +=CheckRescued;
        }

        Progress( ProgressionEvent.OnSpawned );

    }

    private void CheckRescued ( LevelSequence sequence ) {

        // if we are close to the last event, pre empt it here
        // and turn the hostage into a pickup
        if ( !rescued && instance != null && instance.IsAlive && ( sequence.ProgressLeft <= 1 ) ) {


            // remove the camera parent if we are for some reason attached to the parent
            if ( instance.transform.parent == transform ) {
            
                instance.transform.parent = null;
            
            }
            
            // remove this callback
            if ( ParentSequence != null ) {
                ParentSequence.onSequenceProgressed -=CheckRescued;
            }

            OnRescued();

        }

    }

    private void OnDestroy () {
    
        if ( instance != null ) {
            Despawn();
        }
        
    }

    private void Progress ( ProgressionEvent progressionEvent ) {

        // onProgress below still receives every event, even after the sequence has already been
        // ended.
        if ( !progressed && ( sequenceProgressionEvent == progressionEvent ) ) {

            progressed = true;
            
            // directly signal end of sequence
            EndSequence();

        }

        if ( onProgress != null ) {
            onProgress(progressionEvent);
        }

    }

    private void OnKilled () {

        instance.onKilled -=OnKilled;
        instance.onRescued -=OnRescued;
        instance.onDestroyed -=OnInstanceDestroyed;
        // Unparenting leaves the dead hostage where it is instead of following the parent
        // transform.
        instance.transform.parent = null;

        Progress( ProgressionEvent.OnKilled );
        Progress( ProgressionEvent.OnRescueOrKilled );
        Progress( ProgressionEvent.OnPickupExpiredOrCollectedOrHostageKilled );

    }

    private void OnRescued () {
        if (rescued) {
            return;
        }

        // onDestroyed stays hooked, so OnInstanceDestroyed still clears instance and reports
        // OnDisabled after a rescue.
        instance.onKilled -=OnKilled;
        instance.onRescued -=OnRescued;

        rescued = true;

        instance.Rescue();

        // The coroutine reads instance before its first yield, and StartCoroutine runs that part
        // immediately, so instance must still be set at this point.
        StartCoroutine( DropPickup() );

        Progress( ProgressionEvent.OnRescue );
        Progress( ProgressionEvent.OnRescueOrKilled );
        

    }

    private void OnInstanceDestroyed () {


        if ( instance != null ) {
            // it probably will have already been despawned
            instance.onKilled -= OnKilled;
            instance.onRescued -= OnRescued;
            instance.onDestroyed -= OnInstanceDestroyed;

            instance = null;
        }
        

        // OnDisabled is reported even when instance was already null.
        Progress( ProgressionEvent.OnDisabled );
    }
    

    private void OnDrawGizmos () {
        
        // Runs only in the editor, where ExecuteInEditMode also lets it keep the object's name in
        // sync.
        if (Application.isPlaying) {
            return;
        }

        // A prefab named A with a parent named B gives the name "A - B".
        string name = spawnParameters.hostagePrefab != null ? spawnParameters.hostagePrefab.name : "NoHostagePrefab!";
 
        if ( parentObject != null ) {
            name = name + " - " + parentObject.name;
        }

        if ( name != gameObject.name ) {
            gameObject.name = name;
        }


        if ( spawnParameters.hostagePrefab == null ) {
            return;
        }

		if (preview != null)
		{
			return;
		}
        
        // Each mesh's matrix is combined with this object's pose, so the preview appears where the
        // hostage will spawn.
        Matrix4x4 translation = Matrix4x4.TRS( transform.position, transform.rotation, Vector3.one );

        // The prefab asset's root is reset to the origin so that its child matrices are relative
        // to it.
        spawnParameters.hostagePrefab.transform.position = Vector3.zero;
        spawnParameters.hostagePrefab.transform.rotation = Quaternion.identity;

        Gizmos.color = Color.red;
        
        Gizmos.matrix = transform.localToWorldMatrix;
        
        MeshFilter[] meshFilters = spawnParameters.hostagePrefab.GetComponentsInChildren<MeshFilter>( true );
        
        if ( meshFilters != null && meshFilters.Length > 0 ) {
            
            for( int i = 0; i < meshFilters.Length; ++i ) {

                Gizmos.matrix = translation * meshFilters[i].transform.localToWorldMatrix;
                
                Gizmos.DrawMesh(meshFilters[i].sharedMesh);
                
                
            }
            
        } else {
                
            // Without meshes, two red spheres stacked at heights 0.7 and 1.5 stand in for body and
            // head.
            Vector3 offset = Vector3.zero;

            offset.y = 0.7f;                    
            Gizmos.DrawSphere (offset, 0.7f);
            
            offset.y = 1.5f;
            Gizmos.DrawSphere (offset, 0.5f);
        }

    }

    private IEnumerator DropPickup() {

        // do a little wait before dropping pickup (allow hostage cinematic to finish and prefab to fade away or something
        float waitForDelay = 1f;
        // The hostage and its pickup table are cached so the coroutine keeps working after
        // instance is cleared; the drop position follows only while instance still refers to this
        // hostage.
        Hostage hostage = instance;
        var pickups = hostage.hostagePickups;
        Vector3 dropPosition = hostage.transform.position;
        while (waitForDelay > 0f) {
            waitForDelay -= Time.deltaTime;
            yield return null;
            if (instance == hostage) {
                dropPosition = hostage.transform.position;
            }
        }


        GameObject dropPrefab = pickups.bonusPickups.GetRandomElement();
        Hero hero = Hero.GetHero ();
        // Armour replaces the bonus pickup only if the hero lacks full armour, the level count is
        // below the cap and the random roll is below the chance; with a chance of 0.25, a roll of
        // 0.1 gives armour.
        if (!hero.ArmourController.FullArmour && levelArmourDropCount < GameModeController.GetSelectedGameModeDefinition().maxHostageArmourPerLevel && UnityEngine.Random.value < GameModeController.GetSelectedGameModeDefinition().hostageArmourDropChance) {
            levelArmourDropCount++;
            dropPrefab = pickups.armourPickup;
        }

        GameObject droppInstance = (GameObject) ObjectPoolManager.InstantiatePooled( dropPrefab, dropPosition + pickupSpawnOffset, Quaternion.identity );


        // wait for it to expire
        while ( droppInstance != null && droppInstance.activeSelf ) {

            yield return null;

        }

        // Reported after both forced and hostage-raised rescues, since both paths start this
        // coroutine.
        Progress( ProgressionEvent.OnPickupExpiredOrCollected );
        Progress( ProgressionEvent.OnPickupExpiredOrCollectedOrHostageKilled );

    }

}
