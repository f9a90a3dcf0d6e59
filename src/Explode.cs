/*
 * Clears wall tiles and wall objects within a radius when Explosion is called. The tilemaps come
 * from the scene's LevelGenerator in Start, so Explosion depends on Start having run.
 */
using System;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.Tilemaps;

public class Explode : MonoBehaviour
{
    [SerializeField] private float explosionRadius;
    [SerializeField] private MapGenerationTileInfo tilesAndTileMaps;
    private LevelGenerator levelgen;
    Collider2D[] wallColliders;

    public ExplosionEvents events;

    [System.Serializable]
    public struct ExplosionEvents
    {
        public UnityEvent onExplosion;
    }

    // Start is called before the first frame update
    void Start()
    {
        levelgen = FindObjectOfType<LevelGenerator>();
        tilesAndTileMaps.groundTileMap = levelgen.GrabGroundTilemap();
        tilesAndTileMaps.wallTileMap = levelgen.GrabWallTilemap();
        tilesAndTileMaps.detailTileMap = levelgen.GrabDetailTilemap();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //Performs the explosion, usually called on projectile death
    public void Explosion()
    {
        // The hit colliders only serve to find objects tagged Wall; what gets removed are their
        // child transforms that lie inside the radius.
        wallColliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

        // Listeners run before any wall is removed.
        events.onExplosion.Invoke();

        foreach (Collider2D col in wallColliders)
        {
            if (col.gameObject.tag == "Wall")
            {
                foreach (Transform t in col.gameObject.transform)
                {
                    if (Vector2.Distance(t.position, transform.position) <= explosionRadius &&
                        t.gameObject.tag == "Wall")
                    {
                        // The cast drops the fractional part, so a wall at (3.7, 5.2) clears cell
                        // (3, 5).
                        Vector3Int tTileVec = new Vector3Int((int)t.position.x, (int)t.position.y, 0);
                        tilesAndTileMaps.wallTileMap.SetTile(tTileVec, null);
                        // The emptied cell gets the current tile set's under-wall tile on the
                        // ground layer.
                        tilesAndTileMaps.groundTileMap.SetTile(tTileVec, levelgen.levelDefinition.tileSetDefinition.tileMapper.underWallTile);

                        // The detail tile one cell below the destroyed wall is cleared too, where
                        // the level has a detail tilemap.
                        if (tilesAndTileMaps.detailTileMap != null && tilesAndTileMaps.detailTileMap.GetTile(tTileVec - Vector3Int.up) != null)
                        {
                            tilesAndTileMaps.detailTileMap.SetTile(tTileVec - Vector3Int.up, null);
                        }

                        // Destroy takes effect at the end of the frame, so removing the child here
                        // does not disturb the loop over the children.
                        Destroy(t.gameObject);
                    }
                }
            }
        }
    }
}
