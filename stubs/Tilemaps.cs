// Stand-in for UnityEngine.Tilemaps: Tilemap cells of unit size from the tilemap's position,
// TileBase, Tile and the 2D extras' RandomTile, and TilemapCollider2D over the filled cells.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    /// <summary>
    /// Unlike the 2D extras' RandomTile, this one holds no sprite list and picks nothing at random;
    /// it is only a Tile.
    /// </summary>
    public class RandomTile : Tile
    {
    }

    public class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        /// <summary>
        /// Cells that have held a tile since the last clear lie within these; the physics stand-in
        /// searches no further.
        /// </summary>
        internal Vector3Int low;
        internal Vector3Int high;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            // A null tile removes the cell as in Unity, but low and high do not shrink, so removed
            // cells still count toward the bounds.
            if (tile == null)
            {
                tiles.Remove(position);
                return;
            }
            if (tiles.Count == 0)
            {
                low = high = position;
            }
            low = new Vector3Int(Math.Min(low.x, position.x), Math.Min(low.y, position.y), 0);
            high = new Vector3Int(Math.Max(high.x, position.x), Math.Max(high.y, position.y), 0);
            tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);

        public void ClearAllTiles()
        {
            tiles.Clear();
        }
    }

    public class TilemapCollider2D : Collider2D
    {
        private Tilemap tilemap => GetComponent<Tilemap>();

        private Bounds Cell(int x, int y) => new Bounds(transform.position + new Vector3(x + 0.5f, y + 0.5f), new Vector3(1, 1));

        /// <summary>
        /// Unity's collider bounds cover the current shapes. Here they cover every cell filled
        /// since the tilemap was last empty, one cell past high.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 origin = transform.position;
                var low = origin + (Vector3)tilemap.low;
                var high = origin + (Vector3)tilemap.high + new Vector3(1, 1);
                return new Bounds((low + high) / 2, high - low);
            }
        }

        internal override IEnumerable<Bounds> ShapesIn(Bounds area)
        {
            Vector3 origin = transform.position;
            for (int x = Mathf.FloorToInt(area.min.x - origin.x); x <= Mathf.FloorToInt(area.max.x - origin.x); x++)
            {
                for (int y = Mathf.FloorToInt(area.min.y - origin.y); y <= Mathf.FloorToInt(area.max.y - origin.y); y++)
                {
                    if (tilemap.HasTile(new Vector3Int(x, y, 0)) && Cell(x, y).Overlaps(area))
                    {
                        yield return Cell(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the cells along the ray, one grid line at a time, up to where it leaves the filled
        /// area or reaches maxDistance.
        /// </summary>
        internal override bool Cast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0;
            normal = Vector2.zero;
            Bounds area = bounds;
            float limit = maxDistance;
            if (!area.Holds(origin))
            {
                if (!area.Cast(origin, direction, maxDistance, out float entry, out _))
                {
                    return false;
                }
                limit = Math.Min(limit, entry + (area.extents * 4).magnitude);
            }
            else
            {
                limit = Math.Min(limit, (area.extents * 4).magnitude);
            }
            Vector2 local = origin - (Vector2)transform.position;
            int x = Mathf.FloorToInt(local.x);
            int y = Mathf.FloorToInt(local.y);
            int stepX = Math.Sign(direction.x);
            int stepY = Math.Sign(direction.y);
            float deltaX = stepX == 0 ? float.PositiveInfinity : 1 / Math.Abs(direction.x);
            float deltaY = stepY == 0 ? float.PositiveInfinity : 1 / Math.Abs(direction.y);
            float nextX = stepX == 0 ? float.PositiveInfinity : (stepX > 0 ? x + 1 - local.x : local.x - x) * deltaX;
            float nextY = stepY == 0 ? float.PositiveInfinity : (stepY > 0 ? y + 1 - local.y : local.y - y) * deltaY;
            while (true)
            {
                if (nextX < nextY)
                {
                    distance = nextX;
                    nextX += deltaX;
                    x += stepX;
                    normal = new Vector2(-stepX, 0);
                }
                else
                {
                    distance = nextY;
                    nextY += deltaY;
                    y += stepY;
                    normal = new Vector2(0, -stepY);
                }
                if (distance > limit)
                {
                    return false;
                }
                if (tilemap.HasTile(new Vector3Int(x, y, 0)))
                {
                    return true;
                }
            }
        }
    }
}
