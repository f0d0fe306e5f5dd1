/*
 * Serializable pair of a scene asset reference and an enabled flag, with a copy constructor.
 */
using UnityEngine;

[System.Serializable]
public class SceneInfo {
    public Object scene = null;
    public bool enabled = true;

    public SceneInfo () {}
    public SceneInfo ( SceneInfo other ) {
        this.scene = other.scene;
        this.enabled = other.enabled;
    }
}
