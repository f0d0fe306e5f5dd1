/*
 * Keeps a row of tile instances, `width` units wide, centred on the main camera's x, and scrolls
 * it by the camera's motion plus the global movement. Forced start and end tiles waiting in a
 * queue are handed out first; otherwise tiles are picked at random from the active set. Instances
 * are pooled by prefab and reactivated rather than created again. `ResetTiles` lays out a fresh
 * row, and `MoveTiles` shifts every tile, adds tiles at the edge moving inward and recycles those
 * past the far edge.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvironmentTileController : MonoBehaviour 
{
	// This is how wide the environment tiles should be in total.
	public float width = 500f;

    /// <summary>
    /// Random gap between neighbouring tiles; it is drawn after each placement and stored in
    /// `nextSpace` for the next tile placed.
    /// </summary>
    public MinMaxValue spacing = new MinMaxValue(0, 0);
    float nextSpace = 0f;

    public EnvironmentTileSet tileSet;
    public EnvironmentTileSet levelStartTileSetChange;
    /// <summary>
    /// The set last applied through `ChangeTileSet`; `UpdatePosition` compares it with `tileSet` to
    /// notice when `tileSet` was reassigned.
    /// </summary>
    public EnvironmentTileSet currentTileSet;
    public List<EnvironmentTile> tileQueue = new List<EnvironmentTile>(10);

    /// <summary>
    /// Active tiles ordered left to right, so `MoveTiles` treats index 0 as the leftmost tile and
    /// the last index as the rightmost.
    /// </summary>
    public List<EnvironmentTile> tileInstances = new List<EnvironmentTile>(10);
    public List<EnvironmentTile> recycledTiles = new List<EnvironmentTile>(10);

    Vector3 lastPosition = Vector3.zero;
    Camera cam;

    bool changedLevelStartSet;

    /// <summary>
    /// Queues the outgoing set's end tile before the incoming set's start tile, so `GetTile` hands
    /// both out before any random tile of the new set.
    /// </summary>
    public void ChangeTileSet(EnvironmentTileSet newSet)
    {
        if (newSet == null)
            return;

        if (currentTileSet != null && currentTileSet.endTile != null)
            tileQueue.Add(currentTileSet.endTile);
        
        if (newSet.startTile != null)
            tileQueue.Add(newSet.startTile);

        tileSet = currentTileSet = newSet;
    }

    EnvironmentTile GetTile()
    {
        // The queue is served first in, first out; only when it is empty is a random tile taken
        // from `tileSet`, which must then be non-null.
        if (tileQueue.Count == 0)
            return tileSet.tiles.GetRandomElement();
        else
        {
            EnvironmentTile tile = tileQueue[0];
            tileQueue.RemoveAt(0);
            return tile;
        }
    }

    EnvironmentTile GetTileInstance(EnvironmentTile prefab)
    {
        // Pooled instances are matched by the `prefab` reference that was stamped on them when
        // they were first created.
        for (int i = 0; i < recycledTiles.Count; i++)
        {
            if (recycledTiles[i].prefab == prefab)
            {
                var instance = recycledTiles[i];
                recycledTiles.RemoveAt(i);
                instance.gameObject.SetActive(true);
                return instance;
            }
        }

        var tileInstance = ObjectPoolManager.InstantiateChild(prefab, transform, true);
        tileInstance.prefab = prefab;
        return tileInstance;
    }

    void RecycleTile(EnvironmentTile tile)
    {
        tile.gameObject.SetActive(false);
        recycledTiles.Add(tile);
    }

    public void ResetTiles()
    {
        tileQueue.Clear();

        for (int i = 0; i < tileInstances.Count; i++)
            RecycleTile(tileInstances[i]);
        tileInstances.Clear();
        // Clearing `currentTileSet` stops the old set's end tile from being queued, so a reset row
        // begins with the start tile alone.
        currentTileSet = null;
        ChangeTileSet(tileSet);

        if (cam == null) cam = Camera.main;
        if (cam == null) return;
        lastPosition = cam.transform.position;
        lastPosition.y = transform.position.y;
        lastPosition.z = transform.position.z;

        float coverDist = width;
        // With width 500, 100-wide tiles and no spacing, `pos` starts at -250 and tiles are
        // centred at -200, -150 and so on up to 200, leaving `coverDist` at 0.
        Vector3 pos = new Vector3(-width * 0.5f, 0, 0);
        while (coverDist > 0)
        {
            var chunk = GetTileInstance(GetTile());
            var tileWidth = chunk.width * 0.5f;

            pos.x += tileWidth + nextSpace;
            chunk.transform.localPosition = pos;
            pos.x += tileWidth;

            // The loop stops only once `coverDist` reaches zero or less, so the last tile may
            // stick out past the right edge.
            coverDist -= tileWidth + tileWidth + nextSpace;
            tileInstances.Add(chunk);

            nextSpace = spacing.RandomRange();
        }
    }

    void OnDrawGizmos()
    {
        // Lets the row follow the camera in edit mode whenever gizmos are drawn.
        if (!Application.isPlaying)
            Update();
    }

    void Awake()
    {
        ChangeTileSet(tileSet);
        cam = Camera.main;
        ResetTiles();
    }

    void UpdatePosition()
    {
        if (cam == null) cam = Camera.main;
        if (cam == null) return;
        Vector3 newPos = cam.transform.position;
        newPos.y = transform.position.y;
        newPos.z = transform.position.z;
        transform.position = newPos;

        // Tiles are shifted by the negative of the controller's own x step, so they hold their
        // world position while the controller tracks the camera.
        Vector3 move = newPos - lastPosition;
        move.z = 0;
        move.y = 0;
        if(currentTileSet != tileSet)
        {
            // Outside play mode a set change rebuilds the row at once; in play mode it blends in
            // through the queued end and start tiles.
            if(!Application.isPlaying)
            {
                currentTileSet = tileSet;
                ResetTiles();
            }
            else
            {
                ChangeTileSet(tileSet);
            }
        }
        MoveTiles(-move);

        lastPosition = newPos;
    }

	void Update () 
	{
        if (cam == null) return;
        UpdatePosition();

        // The level-start set is applied only once, on the first Update in play mode.
        if(!changedLevelStartSet && Application.isPlaying && levelStartTileSetChange != null)
        {
            changedLevelStartSet = true;
            ChangeTileSet(levelStartTileSetChange);
        }		
	}

	public void MoveTiles(Vector3 move)
	{
        if (Application.isPlaying)
        {
            move += GlobalSettings.GlobalMovement * Time.deltaTime;
        }

        for (int i = tileInstances.Count - 1; i >= 0; i--)
        {
            if (tileInstances[i] == null)
            {
                tileInstances.RemoveAt(i);
                continue;
            }
            tileInstances[i].transform.Translate(move);
        }

        // When tiles scroll left, gaps open on the right. Each pass adds half the last tile's
        // width to `totalMove` and, if that tile's right edge lies inside the border, appends a
        // tile after it, until the added widths exceed the distance moved.
        if (move.x < 0)
        {
            float totalMove = move.x;
            while (totalMove < 0)
            {
                int lastIndex = tileInstances.Count - 1;

                if (lastIndex >= 0)
                {
                    Vector3 pos = tileInstances[lastIndex].transform.localPosition;
                    pos.x += tileInstances[lastIndex].width * 0.5f;
                    totalMove += tileInstances[lastIndex].width * 0.5f;

                    // Example: width 500 and a 100-wide last tile centred at 200 give a right edge
                    // of 250, which is not below 250, so no tile is added.
                    if (pos.x < width * 0.5f)
                    {
                        var chunk = GetTileInstance(GetTile());
                        var tileWidth = chunk.width * 0.5f;

                        pos.x += tileWidth + nextSpace;
                        totalMove += tileWidth + nextSpace;
                        chunk.transform.localPosition = pos;
                        tileInstances.Add(chunk);

                        nextSpace = spacing.RandomRange();
                    }
                }
            }
        }
        else
        {
            // Mirror of the branch above for rightward or zero motion, which prepends tiles at
            // index 0 while the left edge of the first tile is inside the border.
            float totalMove = move.x;
            while (totalMove > 0)
            {
                if (tileInstances.Count > 0)
                {
                    Vector3 firstChunkPos = tileInstances[0].transform.localPosition;
                    firstChunkPos.x -= tileInstances[0].width * 0.5f;
                    totalMove -= tileInstances[0].width * 0.5f;

                    if (firstChunkPos.x > width * -0.5f)
                    {
                        var chunk = GetTileInstance(GetTile());
                        var tileWidth = chunk.width * 0.5f;

                        firstChunkPos.x -= tileWidth + nextSpace;
                        totalMove -= tileWidth + nextSpace;
                        chunk.transform.localPosition = firstChunkPos;
                        tileInstances.Insert(0, chunk);
                        nextSpace = spacing.RandomRange();
                    }
                }
            }
        }

        // Walks backwards so `RemoveAt` does not skip entries. The `Count > 1` check always leaves
        // one tile for the spawning loops to measure from.
        for (int i = tileInstances.Count - 1; i >= 0; i--)
		{
			float xBorder = tileInstances[i].width * 0.5f;
			Vector3 pos = tileInstances[i].transform.localPosition;
			if (move.x < 0)
			{
				if (pos.x + xBorder < width * -0.5f && tileInstances.Count > 1)
				{
                    RecycleTile(tileInstances[i]);
					tileInstances.RemoveAt (i);
				}
			}
			else if (pos.x - xBorder > width * 0.5f && tileInstances.Count > 1)
			{
                RecycleTile(tileInstances[i]);
                tileInstances.RemoveAt (i);
			}
		}
	}
}
