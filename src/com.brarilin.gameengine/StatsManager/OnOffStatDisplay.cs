/*
 * Shows one of two GameObjects depending on whether a stat value is at or above a threshold. The
 * StatCounter overload forwards the counter's current FloatValue to the float overload.
 */
using UnityEngine;

public class OnOffStatDisplay : StatDisplayBase{
    public float threshold;
    public GameObject overThreshold;
    public GameObject underThreshold;

    public override void UpdateText ( float newValue, float previousValue, float targetValue ) {
        // A value exactly equal to the threshold counts as over. The activeSelf checks skip
        // SetActive calls that would change nothing.
        if( newValue >= threshold ) {
            if( overThreshold != null && !overThreshold.activeSelf ) {
                overThreshold.SetActive( true );
            }
            if( underThreshold != null && underThreshold.activeSelf ) {
                underThreshold.SetActive( false );
            }
        }

        if( newValue < threshold ) {
            if( overThreshold != null && overThreshold.activeSelf ) {
                overThreshold.SetActive( false );
            }
            if( underThreshold != null && !underThreshold.activeSelf ) {
                underThreshold.SetActive( true );
            }
        }
    }

    public override void UpdateText ( StatCounter statCounter, float oldValue, float newValue ) {
        // The float overload uses only its first argument, so the old and new values passed here
        // do not affect which object shows.
        this.UpdateText( statCounter.FloatValue, oldValue, newValue );
    }
}
