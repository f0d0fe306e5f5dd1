/*
 * Component holding an ordered list of scene entries that answers name and index lookups over
 * them. The list-wide enableList flag is folded into the copies it hands out and is never written
 * back into stored entries. SceneManager chains several of these into one continuous index space.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneList : MonoBehaviour {
    public bool enableList = true;
    public List<SceneInfo> scenes = new List<SceneInfo>();

    public int GetSceneIndex ( string name ) {
        for ( int i = 0; i < scenes.Count; ++i ) {
            if( scenes[ i ].scene == null ) {
                continue;
            }
            if( scenes[ i ].scene.name == name ) {
                return i;
            }
        }
        // A missing name yields Count, one past the last valid index, rather than -1.
        return scenes.Count;
    }

    public int Count {
        get {
            if(scenes == null) {
                return 0;
            }
            return scenes.Count;
        }
    }

    public bool Contains ( string name ) {
        for ( int i = 0; i < scenes.Count; ++i ) {
            if( scenes[ i ].scene == null ) {
                continue;
            }
            if( scenes[ i ].scene.name == name ) {
                return true;
            }
        }
        return false;
    }

    public string GetSceneName ( int index ) {
        // An index past the end, or an entry with no scene assigned, gives an empty string.
        if( scenes.Count <= index ) {
            return "";
        }
        if( scenes[ index ].scene == null ) {
            return "";
        }

        return scenes[ index ].scene.name;
    }

    public List<SceneInfo> GetAllScenes () {
        List<SceneInfo> result = new List<SceneInfo>();
        for ( int i = 0; i < scenes.Count; ++i ) {
            SceneInfo info = new SceneInfo( scenes[ i ] );
            // Copies are returned so callers cannot alter stored entries. When the list is
            // disabled, every copy is marked disabled but still included.
            info.enabled = info.enabled && enableList;
            result.Add( info );
        }
        return result;
    }

    public List<SceneInfo> GetActiveScenes () {
        List<SceneInfo> result = new List<SceneInfo>();
        for ( int i = 0; i < scenes.Count; ++i ) {
            // Unlike GetAllScenes, this skips null entries and leaves out disabled ones entirely.
            if( scenes[ i ] != null && scenes[ i ].enabled && enableList ) {
                SceneInfo info = new SceneInfo( scenes[ i ] );
                result.Add( info );
            }
        }
        return result;
    }

    public void Clear () {
        scenes.Clear();
    }

    public void AddRange ( List<Object> newScenes ) {
        for ( int i = 0; i < newScenes.Count; ++i ) {
            SceneInfo newSceneInfo = new SceneInfo();
            newSceneInfo.scene = newScenes[ i ];
            newSceneInfo.enabled = true;
            scenes.Add( newSceneInfo );
        }
    }
}
