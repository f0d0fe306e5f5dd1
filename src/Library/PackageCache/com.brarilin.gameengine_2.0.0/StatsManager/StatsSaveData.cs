/*
 * Serializable snapshot of the registered stats as id/value pairs. Save fills it from
 * SaveStatsManager's ids, and Load pushes it back into the shared counters. GetPatch and
 * ApplyPatch merge two snapshots. A patch holds, for each stat that differs from a base snapshot,
 * either the change since that base or the current value, depending on the stat's MergeMethod.
 * ApplyPatch then folds that into another snapshot through Merge. Lookups by id are linear scans,
 * so a duplicated id resolves to its first entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StatsSaveData {

    public List<StatCounterSaveData> savedStats = new List<StatCounterSaveData>();

    /// <summary>
    /// Only registered ids are saved, and only raw values are taken, so Infinity flags are not
    /// stored. Looking up an id that has no counter yet creates one.
    /// </summary>
    public void Save () {
        savedStats.Clear();
        List<string> saveIds = SaveStatsManager.SaveStatIds;
        for ( int i = 0; i < saveIds.Count; ++i ) {
            savedStats.Add( StatCounterSaveData.GetStatCounterSaveData( saveIds[ i ] ) );
        }
    }

    public bool HasData () {
        return savedStats.Count > 0;
    }

    public void Clear () {
        savedStats.Clear();
    }

    public void Load () {
        // Every stored entry is loaded, registered or not, and StatCounterSaveData.Load clears
        // each counter's Infinity flag.
        foreach ( StatCounterSaveData data in savedStats ) {
            data.Load();
        }

        // Clear stats not saved in this file
        List<string> saveIds = SaveStatsManager.SaveStatIds;
        for ( int i = 0; i < saveIds.Count; ++i ) {
            if( !Contains( saveIds[ i ] ) ) {
                StatCounter.GetStatCounter( saveIds[ i ] ).ResetValue();
            }
        }
    }

    public bool Contains ( string statId ) {
        for ( int i = 0; i < savedStats.Count; ++i ) {
            if( savedStats[ i ].StatID == statId ) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns -1 when the id is absent; callers in this class check Contains first.
    /// </summary>
    public int IndexOf ( string statId ) {
        for ( int i = 0; i < savedStats.Count; ++i ) {
            if( savedStats[ i ].StatID == statId ) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// A stat absent from the base counts as 0 there. For example, with current 10 and base 7, an
    /// AddChange stat yields 3, while Min, Max, Newest and Oldest stats yield 10.
    /// </summary>
    public StatsSaveData GetPatch ( StatsSaveData from ) {
        StatsSaveData result = new StatsSaveData();

        for ( int i = 0; i < savedStats.Count; ++i ) {
            float currentValue = savedStats[ i ].Value;
            float fromValue = 0;
            if( from.Contains( savedStats[ i ].StatID ) ) {
                fromValue = from.savedStats[ from.IndexOf( savedStats[ i ].StatID ) ].Value;
            }

            // Stats whose values match within float.Epsilon are left out, so the patch lists only
            // differences.
            if( Mathf.Abs( currentValue - fromValue ) <= float.Epsilon ) {
                continue;
            }

            StatCounterSaveData entry = new StatCounterSaveData( savedStats[ i ] );
            // Ids with no registered merge method are treated as AddChange.
            MergeMethod mergeMethod = MergeMethod.AddChange;
            if( SaveStatsManager.saveStatMergeMethods.ContainsKey( savedStats[ i ].StatID ) ) {
                mergeMethod = SaveStatsManager.saveStatMergeMethods[ savedStats[ i ].StatID ];
            }

            switch ( mergeMethod ) {
                case MergeMethod.AddChange:
                    entry.Value = currentValue - fromValue;
                    break;
                case MergeMethod.Min:
                    entry.Value = currentValue;
                    break;
                case MergeMethod.Max:
                    entry.Value = currentValue;
                    break;
                case MergeMethod.Newest:
                    entry.Value = currentValue;
                    break;
                case MergeMethod.Oldest:
                    entry.Value = currentValue;
                    break;
            }

            result.savedStats.Add( entry );
        }

        // A stat that exists only in the base is emitted with its value negated; for example, a
        // base of 5 gives -5, which cancels it when added under AddChange.
        for ( int i = 0; i < from.savedStats.Count; ++i ) {
            if( !Contains( from.savedStats[ i ].StatID ) ) {
                StatCounterSaveData entry = new StatCounterSaveData( from.savedStats[ i ] );
                entry.Value = -entry.Value;
                result.savedStats.Add( entry );
            }
        }

        return result;
    }

    /// <summary>
    /// Mutates this snapshot and returns it. Patch entries for new ids are added as the same
    /// objects, so later edits to those patch entries show up here.
    /// </summary>
    public StatsSaveData ApplyPatch ( StatsSaveData patch ) {
        for ( int i = 0; i < patch.savedStats.Count; ++i ) {
            if( !Contains( patch.savedStats[ i ].StatID ) ) {
                this.savedStats.Add( patch.savedStats[ i ] );
            } else {
                int otherIndex = this.IndexOf( patch.savedStats[ i ].StatID );
                // For example, with cloud 12 and patch 3, AddChange gives 15, Max gives 12 and
                // Newest gives 3.
                this.savedStats[ otherIndex ].Value = Merge( patch.savedStats[ i ].StatID, this.savedStats[ otherIndex ].Value, patch.savedStats[ i ].Value );
            }
        }

        return this;
    }

    // The cloud's value merged with a local patch entry: AddChange adds the local change, the others hold the local value.
    static float Merge ( string statId, float cloudValue, float localValue ) {
        MergeMethod mergeMethod;
        // An unregistered id leaves mergeMethod at the enum's zero value, which ends up at the
        // addition below unless that value is one of the named cases.
        SaveStatsManager.saveStatMergeMethods.TryGetValue( statId, out mergeMethod );
        switch ( mergeMethod ) {
            case MergeMethod.Max:
                return Mathf.Max( cloudValue, localValue );
            case MergeMethod.Min:
                return Mathf.Min( cloudValue, localValue );
            case MergeMethod.Newest:
                return localValue;
            case MergeMethod.Oldest:
                return cloudValue;
        }
        return cloudValue + localValue;
    }
}
