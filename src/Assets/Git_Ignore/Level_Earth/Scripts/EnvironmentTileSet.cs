/*
 * Builds a tile list of a requested length: the start tile first if set, random picks from tiles
 * in the middle, and the end tile last if set.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentTileSet : MonoBehaviour
{
    public List<EnvironmentTile> tiles = new List<EnvironmentTile>();
    public EnvironmentTile startTile;
    public EnvironmentTile endTile;

    /// <summary>
    /// Reused by every call, so a returned list is overwritten by the next GetTileSequence.
    /// </summary>
    List<EnvironmentTile> sequence = new List<EnvironmentTile>(10);
    public List<EnvironmentTile> GetTileSequence(int count)
    {
        sequence.Clear();

        if (startTile != null)
        {
            count--;
            sequence.Add(startTile);
        }
        if (endTile != null)
            count--;

        // Example: count 5 with both ends set leaves 3 random tiles. Set ends are added even when
        // count is smaller, so count 1 still gives 2 tiles.
        while (count > 0)
        {
            count--;
            sequence.Add(tiles.GetRandomElement());
        }

        if (endTile != null)
        {
            sequence.Add(endTile);
        }

        return sequence;
    }
}
