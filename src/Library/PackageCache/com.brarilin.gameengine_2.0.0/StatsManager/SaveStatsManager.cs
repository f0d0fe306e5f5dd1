/*
 * Keeps a static registry of which stat ids get saved and how each one merges, as a list plus a
 * dictionary that register and unregister keep in step; clearing is handed to StatCounter, which
 * resets every counter.
 */
using System.Collections.Generic;

public class SaveStatsManager {
    private static List<string> saveStatIds = new List<string>();
    public static Dictionary<string, MergeMethod> saveStatMergeMethods = new Dictionary<string, MergeMethod>();

    public static List<string> SaveStatIds {
        get {
            return saveStatIds;
        }
    }

    /// <summary>
    /// Registering an id that is already present does nothing, so the first merge method given for
    /// an id wins.
    /// </summary>
    public static void RegisterSaveStat ( string statId, MergeMethod mergeMethod = MergeMethod.AddChange ) {
        if( !saveStatIds.Contains( statId ) ) {
            saveStatIds.Add( statId );
            saveStatMergeMethods.Add( statId, mergeMethod );
        }
    }

    public static void UnregisterSaveStat ( string statId ) {
        if( saveStatIds.Contains( statId ) ) {
            saveStatIds.Remove( statId );
            saveStatMergeMethods.Remove( statId );
        }
    }

    public static void ClearAllStatsData () {
        StatCounter.ClearAllStatData();
    }
}
