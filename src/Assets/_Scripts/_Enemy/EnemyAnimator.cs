/*
 * Relays shot preparation and foley and voice sound requests to the assigned Enemy, adding only a
 * null log for sounds; ExecuteInEditMode also runs it in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EnemyAnimator : MonoBehaviour
{
    /// <summary>
    /// Must be assigned: every method calls through it.
    /// </summary>
    public Enemy enemy;

    public void PrepareShot(int index)
    {        
        enemy.PrepareShot(index);
    }

    public void PlayFoleySound(SoundEffectDefinition soundDefinition)
    {
        // A null definition is only logged; the call below still passes it on.
        if (soundDefinition == null)
        {
            Debug.LogError("Not sound set");
        }

        enemy.PlayFoleySound(soundDefinition);
    }

    public void PlayVoiceSound(SoundEffectDefinition soundDefinition)
    {
        if (soundDefinition == null)
        {
            Debug.LogError("Not sound set");
        }

        enemy.PlayVoiceSound(soundDefinition);
    }
}
