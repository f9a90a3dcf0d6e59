/*
 * Groups scene references and sizes used for map generation. They are edited as nested fields on
 * LevelGenerator and passed together to DrunkardsWalk. The defaults describe a 128 by 128 level
 * with a 20-cell border.
 */
using UnityEngine;

using UnityEngine.Tilemaps;


[System.Serializable]
public class MapGenerationTileInfo
{
    public GameObject basicWallPrefab;
    public GameObject oobWallPrefab;

    [Header("Tilemaps")]
    public Tilemap groundTileMap;
    public Tilemap wallTileMap;
    public Tilemap detailTileMap;
}

[System.Serializable]
public class MiscMapInformation
{
    [Header("Level Settings")]
    public GameObject levelStart;
    public GameObject levelExit;

    [Header("Enemies")]
    public GameObject enemyParent;

    [Header("Chests")]
    public GameObject chestParent;

    [Header("Pathfinding")]
    public AstarPath aStarPath;

    public int levelWidth = 128;
    public int levelHeight = 128;
    public int mapBorderSize = 20;
}
