/*
 * Treats several SceneLists as one index space, where a scene's global index is its position in
 * its own list plus the counts of all lists before it. GetSceneIndex and GetSceneName are inverse
 * walks over that layout, and the scene getters concatenate each list's copies in list order,
 * skipping null lists. Awake logs an error on any instance that becomes active, so the component
 * only holds data at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour {
    public List<SceneList> scenesLists = new List<SceneList>();

    void Awake () {
        Debug.LogError( "SceneManager should never be instantiated. Scene references have to be removed from SceneInfo objects before this can be used at runtime.", this.gameObject );
    }

    public int GetSceneIndex ( string name ) {
        int indexOffset = 0;
        for ( int i = 0; i < scenesLists.Count; ++i ) {
            if( scenesLists[ i ] == null ) {
                continue;
            }

            // For example, with lists of 3 and 4 scenes, a name at position 1 of the second list
            // gives 1 + 3 = 4. A name found nowhere returns the total count of the non-null lists.
            if( scenesLists[ i ].Contains( name ) ) {
                return scenesLists[ i ].GetSceneIndex( name ) + indexOffset;
            } else {
                indexOffset += scenesLists[ i ].Count;
            }
        }
        return indexOffset;
    }

    public string GetSceneName ( int index ) {
        int totalCount = 0;

        // For example, with counts of 3 and 4 and index 5, the running total is 3 (not above 5)
        // and then 7, giving local index 5 - (7 - 4) = 2 in the second list.
        for ( int i = 0; i < scenesLists.Count; ++i ) {
            totalCount += scenesLists[ i ].Count;
            if( totalCount > index ) {
                return scenesLists[ i ].GetSceneName( index - ( totalCount - scenesLists[ i ].Count ) );
            }
        }
        return "";
    }

    public bool Contains ( string name ) {
        for ( int i = 0; i < scenesLists.Count; ++i ) {
            if( scenesLists[ i ].Contains( name ) ) {
                return true;
            }
        }
        return false;
    }

    public List<SceneInfo> GetAllScenes () {
        List<SceneInfo> scenesInfo = new List<SceneInfo>();
        for ( int i = 0; i < scenesLists.Count; ++i ) {
            if( scenesLists[ i ] == null ) {
                continue;
            }
            scenesInfo.AddRange( scenesLists[ i ].GetAllScenes() );
        }
        return scenesInfo;
    }

    public List<SceneInfo> GetActiveScenes () {
        List<SceneInfo> scenesInfo = new List<SceneInfo>();
        for ( int i = 0; i < scenesLists.Count; ++i ) {
            if( scenesLists[ i ] == null ) {
                continue;
            }
            scenesInfo.AddRange( scenesLists[ i ].GetActiveScenes() );
        }
        return scenesInfo;
    }
}
