using UnityEngine;

/// <summary>
/// Simple class that collects a bunch of helper methods for dealing with GameObject in hierarchies.
/// </summary>
public static class TransformExtensions
{
    public static Transform FindChildRecursive(this Transform transform, string searchName)
    {
        for (int ch = 0; ch < transform.childCount; ch++)
        {
            // Get the child in this index.
            Transform child = transform.GetChild(ch);

            // Got a match,
            if (child.gameObject.name == searchName)
                return child;

            // If I get here then I don't have a match so lets search down the hierarchy.
            Transform retVal = FindChildRecursive(child, searchName);
            if (retVal != null)
                return retVal;
        }

        // Fall through so we return null;
        return null;
    }
}
