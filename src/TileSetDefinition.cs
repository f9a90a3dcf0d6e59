/*
 * An asset holding the tiles one tile set uses for floors, walls, wall shadows and details.
 * Explode places its underWallTile where a wall is destroyed.
 */
using UnityEngine;

using UnityEngine.Tilemaps;

[CreateAssetMenu]
public class TileSetDefinition : ScriptableObject
{
    public TileMapping tileMapper;

    [System.Serializable]
    public struct TileMapping
    {
        public Tile[] floors;
        public Tile[] wallShadows;
        public Tile[] details;
        public Tile basicWall;
        public Tile underWallTile;
        public RandomTile basicRandomWall;
    }
}
