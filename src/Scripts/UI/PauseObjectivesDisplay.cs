/*
 * Each time it is enabled, fills the fixed set of objective UI slots with the current objectives,
 * passes null to any extra slots and ignores objectives beyond the slot count; with no objectives
 * the whole hierarchy moves to the Disabled layer.
 */
using UnityEngine;
using System.Collections.Generic;
    
public class PauseObjectivesDisplay : MonoBehaviour 
{
    public ObjectiveUIElement[] objectiveUIElements;

    int defaultLayer;

    void Awake()
    {
        // Remembers the starting layer so it can be restored after the object has been on the
        // Disabled layer.
        defaultLayer = gameObject.layer;
    }
    void OnEnable()
    {
        List<Objective> objs =  MissionObjectivesManager.GetCurrentObjectives();

        if (objs.Count > 0)
            gameObject.SetLayerRecursively(defaultLayer);
        else
            gameObject.SetLayerRecursively(LayerMask.NameToLayer("Disabled"));

        for (int i = 0; i < objectiveUIElements.Length; ++i)
        {
            if (i < objs.Count)
                objectiveUIElements[i].DisplayObjective(objs[i]);
            else
                objectiveUIElements[i].DisplayObjective(null);
        }
    }       
}
