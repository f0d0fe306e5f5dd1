/*
 * Serializable id/value pair that snapshots one StatCounter's raw value. Load writes the value
 * back into the shared counter for that id, clears its Infinity flag and fires onLoad.
 */
using UnityEngine;

[System.Serializable]
public class StatCounterSaveData {
    public string StatID;
    public float Value;

    /// <summary>
    /// This creates the counter if none exists for the id yet.
    /// </summary>
    public static StatCounterSaveData GetStatCounterSaveData ( string statID ) {
        return new StatCounterSaveData( StatCounter.GetStatCounter( statID ) );
    }

    public StatCounterSaveData () {
        this.StatID = "";
        this.Value = 0;
    }

    public StatCounterSaveData ( StatCounter counter ) {
        this.StatID = counter.StatIdName;
        this.Value = counter.RawValue;
    }

    public StatCounterSaveData ( StatCounterSaveData other ) {
        this.StatID = other.StatID;
        this.Value = other.Value;
    }

    public StatCounter Load() {
        StatCounter statCounter = StatCounter.GetStatCounter( StatID );
        statCounter.LoadValue( Value, false );
        return statCounter;
    }
}
