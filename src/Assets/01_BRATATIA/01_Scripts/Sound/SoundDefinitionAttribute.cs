/*
 * Marker attribute with no data that tags a field for a property drawer.
 */
using UnityEngine;

public class SoundDefinitionAttribute : PropertyAttribute {}
