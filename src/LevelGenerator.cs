/*
 * Builds levels by cycling through levelSet. Each build wipes the tilemaps and the wall, enemy and
 * chest objects, picks a definition, runs DrunkardsWalk to fill the map, and rescans the A* graph
 * so pathfinding matches the new layout. level is a 1-based index into levelSet: CreateNewMap
 * moves to the next level and wraps around, while SetLevel(int) jumps to a given level and also
 * moves the player.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Tilemaps;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField] public List<LevelDefinition> levelSet = new List<LevelDefinition>();

    [HideInInspector]
    public LevelDefinition levelDefinition;

    [Space]
    [SerializeField] MapGenerationTileInfo mapTilesAndTileMaps;

    [Space]
    public MiscMapInformation miscMapInformation;

    [Space]
    [SerializeField] DrunkardsWalk drunkardsWalk;

    private int level = 1;

    void Start()
    {
        // Starting at 0 makes the first SetLevel pick levelSet[0].
        level = 0;
        CreateNewMap();
        FindObjectOfType<MovePlayerOnAwake>().Move();
    }

    public void CreateNewMap()
    {
        ClearTileMaps();
        SetLevel();

        Debug.LogWarning("Loaded: " + levelDefinition.name);

        drunkardsWalk.StartMapGeneration(mapTilesAndTileMaps, miscMapInformation, levelDefinition);
        // The scan runs after generation so the pathfinding graph sees the new walls.
        miscMapInformation.aStarPath.Scan();
    }

    public void ClearTileMaps()
    {
        if (mapTilesAndTileMaps.groundTileMap != null)
        {
            mapTilesAndTileMaps.groundTileMap.ClearAllTiles();
        }

        if (mapTilesAndTileMaps.wallTileMap != null)
        {
            mapTilesAndTileMaps.wallTileMap.ClearAllTiles();
        }

        if (mapTilesAndTileMaps.detailTileMap != null)
        {
            mapTilesAndTileMaps.detailTileMap.ClearAllTiles();
        }


        // Wall objects sit under the wall tilemap's transform, and enemies and chests under their
        // own parents, so deleting these children removes what the previous level spawned.
        Transform wallParent = mapTilesAndTileMaps.wallTileMap.transform;
        DeleteChildren(wallParent);

        Transform enemyParent = miscMapInformation.enemyParent.transform;
        DeleteChildren(enemyParent);

        Transform chestParent = miscMapInformation.chestParent.transform;
        DeleteChildren(chestParent);
    }

    private void DeleteChildren(Transform parent)
    {
        // Runs from the last child down. DestroyImmediate removes a child at once and shifts the
        // ones after it, and going backwards leaves the indices still to visit unchanged.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            // Application.isEditor is also true in play mode inside the editor, so there objects
            // vanish immediately rather than at the end of the frame.
            if (Application.isEditor)
            {
                DestroyImmediate(parent.GetChild(i).gameObject);
            }
            else
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }

    private void SetLevel()
    {
        level++;
        // With three levels, level goes 1, 2, 3 and then back to 1.
        if (level > levelSet.Count)
        {
            level = 1;
        }
        levelDefinition = levelSet[level - 1];
    }

    //This one is used by the GameManager to set goto the level we need
    public void SetLevel(int levelNum)
    {
        // Values outside 1..levelSet.Count are ignored, and the current map stays in place.
        if (levelNum <= levelSet.Count && levelNum > 0)
        {
            level = levelNum;

            ClearTileMaps();
            levelDefinition = levelSet[level - 1];
            Debug.LogWarning("Loaded: " + levelDefinition.name);
            drunkardsWalk.StartMapGeneration(mapTilesAndTileMaps, miscMapInformation, levelDefinition);
            miscMapInformation.aStarPath.Scan();
            FindObjectOfType<MovePlayerOnAwake>().Move();
        }
    }
    public void ResetLevel()
    {
        SetLevel(1);
    }

    public Tilemap GrabGroundTilemap()
    {
        return mapTilesAndTileMaps.groundTileMap;
    }

    public Tilemap GrabWallTilemap()
    {
        return mapTilesAndTileMaps.wallTileMap;
    }

    public Tilemap GrabDetailTilemap()
    {
        return mapTilesAndTileMaps.detailTileMap;
    }
}
