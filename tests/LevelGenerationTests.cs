/*
 * Checks that booting builds Level 1 to match the DrunkardsWalk grid. Every grid cell is painted
 * on the wall or ground tilemap, and wall objects exist. The player stands on the start cell, and
 * each enemy is on floor at the required distance. The assembly attribute turns off parallel test
 * runs, because tests share static state such as Scenes, Console.Out and Play's arena fields.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Level 1 generated when the start boots the GameScene.
/// </summary>
public class LevelGenerationTests
{
    [Fact]
    public void StartGeneratesLevelOneAndStandsThePlayerOnItsStart()
    {
        Program.Boot(7);
        LevelGenerator generator = Scenes.levelGenerator;
        // The generator's private tile info and walk are read through Assets.Get so the painted
        // tilemaps can be compared with the grid.
        var tiles = Assets.Get<MapGenerationTileInfo>(generator, "mapTilesAndTileMaps");
        DrunkardsWalk walk = Assets.Get<DrunkardsWalk>(generator, "drunkardsWalk");
        MiscMapInformation map = generator.miscMapInformation;
        Assert.Equal("Level 1", generator.levelDefinition.name);
        for (int x = 0; x < map.levelWidth; x++)
        {
            for (int y = 0; y < map.levelHeight; y++)
            {
                // Wall cells must be painted on the wall tilemap, and every other tile kind on the
                // ground tilemap.
                Tilemap painted = walk.grid[x, y] == DrunkardsWalk.LevelTile.wall ? tiles.wallTileMap : tiles.groundTileMap;
                Assert.True(painted.HasTile(new Vector3Int(x, y, 0)));
            }
        }
        Assert.True(tiles.wallTileMap.transform.childCount > 0);

        Vector3 start = map.levelStart.transform.position;
        // Objects sit at cell centres, so subtracting 0.5 gives the cell index; for example, a
        // start at (12.5, 7.5) maps to grid cell (12, 7).
        Vector3 startCell = start - new Vector3(0.5f, 0.5f);
        Assert.Equal(DrunkardsWalk.LevelTile.playerStart, walk.grid[(int)startCell.x, (int)startCell.y]);
        Assert.Equal(start, Scenes.player.transform.position);
        Assert.True(map.enemyParent.transform.childCount > 0);
        Assert.True(map.chestParent.transform.childCount > 0);
        foreach (Transform enemy in map.enemyParent.transform)
        {
            Vector3 cell = enemy.position - new Vector3(0.5f, 0.5f);
            Assert.Equal(DrunkardsWalk.LevelTile.floor, walk.grid[(int)cell.x, (int)cell.y]);
            // The spawn distance is measured in cells between the start cell and the enemy cell.
            Assert.True((startCell - cell).magnitude >= generator.levelDefinition.enemies.enemySpawnDistanceFromPlayer);
        }
    }
}
