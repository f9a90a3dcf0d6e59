using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// The generation rules, through StartMapGeneration on a small map with a seeded Random.
/// </summary>
public class DrunkardsWalkTests
{
    private const int Size = 48;
    private const int Border = 6;

    private static LevelDefinition Definition(LevelDefinition.FloorPlacementCounterType type, int floors, float percent)
    {
        Program.Boot(1);
        LevelDefinition definition = ScriptableObject.CreateInstance<LevelDefinition>();
        definition.tileSetDefinition = Scenes.assets.levelSet[0].tileSetDefinition;
        definition.chestPrefabs = Scenes.assets.levelSet[0].chestPrefabs;
        definition.floorPlacementCounterType = type;
        definition.numFloorsToPlace = floors;
        definition.percentToFill = percent;
        return definition;
    }

    private static MiscMapInformation Map() => new MiscMapInformation
    {
        levelStart = new GameObject("Start"),
        enemyParent = new GameObject("Enemies"),
        chestParent = new GameObject("Chests"),
        levelWidth = Size,
        levelHeight = Size,
        mapBorderSize = Border
    };

    private static DrunkardsWalk Generate(LevelDefinition definition, int seed, MiscMapInformation map = null, DrunkardsWalk walk = null)
    {
        Random.InitState(seed);
        var tiles = new MapGenerationTileInfo
        {
            basicWallPrefab = Scenes.assets.basicWall,
            oobWallPrefab = Scenes.assets.oobWall,
            groundTileMap = new GameObject("Ground").AddComponent<Tilemap>(),
            wallTileMap = new GameObject("Walls").AddComponent<Tilemap>(),
            detailTileMap = new GameObject("Details").AddComponent<Tilemap>()
        };
        walk = walk ?? new DrunkardsWalk();
        walk.StartMapGeneration(tiles, map ?? Map(), definition);
        return walk;
    }

    private static int Floors(DrunkardsWalk walk) =>
        walk.grid.Cast<DrunkardsWalk.LevelTile>().Count(t => t == DrunkardsWalk.LevelTile.floor || t == DrunkardsWalk.LevelTile.playerStart);

    [Fact]
    public void BorderBandStaysWall()
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 900, 0);
        DrunkardsWalk walk = Generate(definition, 3);
        int far = Size - Border - 1 + definition.roomDimension - 1;
        for (int x = 0; x < Size; x++)
        {
            for (int y = 0; y < Size; y++)
            {
                if (x < Border || y < Border || x > far || y > far)
                {
                    Assert.Equal(DrunkardsWalk.LevelTile.wall, walk.grid[x, y]);
                }
            }
        }
    }

    [Theory]
    [InlineData(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 150)]
    [InlineData(LevelDefinition.FloorPlacementCounterType.BY_PERCENT, Size * Size / 10)]
    public void EachStoppingRuleEndsTheCarving(LevelDefinition.FloorPlacementCounterType type, int target)
    {
        DrunkardsWalk walk = Generate(Definition(type, 150, 0.1f), 5);
        Assert.InRange(Floors(walk), target, target * 3 / 2);
    }
}
