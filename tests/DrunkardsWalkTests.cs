using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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

    private static LevelDefinition ChestLevel()
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 300, 0);
        definition.chests.maxAmmoChestsToSpawn = 1;
        return definition;
    }

    private static List<Vector2> AmmoCandidates(DrunkardsWalk walk) => new List<Vector2>(Assets.Get<List<Vector2>>(walk, "ammoChestSpawns"));

    private static Vector2[] ChestCells(MiscMapInformation map) =>
        map.chestParent.transform.Cast<Transform>().Select(t => (Vector2)t.position - new Vector2(0.5f, 0.5f)).ToArray();

    /// <summary>
    /// The ammo chest candidates a seed gives: with no chest rolled, none is drawn or removed, and
    /// Random runs the same until chests are placed.
    /// </summary>
    private static List<Vector2> CandidatesOf(LevelDefinition definition, int seed)
    {
        definition.chestChances.ammoChestChance = 0;
        List<Vector2> candidates = AmmoCandidates(Generate(definition, seed));
        definition.chestChances.ammoChestChance = 1;
        return candidates;
    }

    [Fact]
    public void TheLastCandidateCanBePicked()
    {
        LevelDefinition definition = ChestLevel();
        bool lastPicked = false;
        for (int seed = 1; seed <= 40 && !lastPicked; seed++)
        {
            List<Vector2> candidates = CandidatesOf(definition, seed);
            MiscMapInformation map = Map();
            Generate(definition, seed, map);
            lastPicked = candidates.Count > 1 && ChestCells(map).Single() == candidates[candidates.Count - 1];
        }
        Assert.True(lastPicked);
    }

    [Fact]
    public async Task AsManyChestsAsCandidatesCompletesAndUsesThemUp()
    {
        LevelDefinition definition = ChestLevel();
        int seed = 1;
        List<Vector2> candidates = CandidatesOf(definition, seed);
        while (candidates.Count < 2 || candidates.Distinct().Count() != candidates.Count)
        {
            candidates = CandidatesOf(definition, ++seed);
        }
        definition.chests.maxAmmoChestsToSpawn = (uint)candidates.Count;
        MiscMapInformation map = Map();
        Task<DrunkardsWalk> run = Task.Run(() => Generate(definition, seed, map));
        Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
        Assert.Equal(candidates.OrderBy(c => c.x).ThenBy(c => c.y), ChestCells(map).OrderBy(c => c.x).ThenBy(c => c.y));
        Assert.Empty(AmmoCandidates(await run));
    }

    [Fact]
    public void SecondGenerationPlacesChestsOnItsOwnCandidatesOnly()
    {
        LevelDefinition definition = ChestLevel();
        definition.chests.maxAmmoChestsToSpawn = 2;
        definition.chestChances.ammoChestChance = 0;
        DrunkardsWalk walk = Generate(definition, 7);
        List<Vector2> second = CandidatesOf(definition, 8);
        MiscMapInformation map = Map();
        Generate(definition, 8, map, walk);
        Assert.All(ChestCells(map), cell => Assert.Contains(cell, second));
        Assert.Empty(AmmoCandidates(walk).Except(second));
    }

    [Fact]
    public void WalkersLeaveTheStartBlockWithoutRooms()
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 1000, 0);
        definition.chanceToSpawnRoom = 0;
        MiscMapInformation map = Map();
        DrunkardsWalk walk = Generate(definition, 9, map);
        Vector3 start = map.levelStart.transform.position - new Vector3(0.5f, 0.5f);
        for (int x = (int)start.x - 1; x <= (int)start.x; x++)
        {
            for (int y = (int)start.y - 1; y <= (int)start.y; y++)
            {
                Assert.Equal(DrunkardsWalk.LevelTile.playerStart, walk.grid[x, y]);
            }
        }
    }
}
