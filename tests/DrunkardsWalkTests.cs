/*
 * Each test generates a 48 by 48 map with a 6-cell border into fresh tilemaps. Random is seeded
 * right before each run, so the same seed replays the same map, and the walk's grid, its private
 * chest candidate lists and the placed chest objects are read afterwards. Chest tests first
 * generate a seed with all chest chances at zero to see its candidates, then generate it again
 * with chests on and compare. ChestsOf gives a run 5 seconds, so a draw loop that never ends fails
 * the test instead of hanging it.
 */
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
    private const float Distance = 8;

    /// <summary>
    /// Boots the game so that the level set exists, then takes the first level's tile set and
    /// chests and sets the stopping rule, floor count and fill fraction.
    /// </summary>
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

    /// <summary>
    /// New parent objects each time, so child counts reflect this generation only.
    /// </summary>
    private static MiscMapInformation Map() => new MiscMapInformation
    {
        levelStart = new GameObject("Start"),
        enemyParent = new GameObject("Enemies"),
        chestParent = new GameObject("Chests"),
        levelWidth = Size,
        levelHeight = Size,
        mapBorderSize = Border
    };

    /// <summary>
    /// Passing walk reuses a generator that has already run; details false leaves detailTileMap
    /// null.
    /// </summary>
    private static DrunkardsWalk Generate(LevelDefinition definition, int seed, MiscMapInformation map = null, DrunkardsWalk walk = null, bool details = true)
    {
        Random.InitState(seed);
        var tiles = new MapGenerationTileInfo
        {
            basicWallPrefab = Scenes.assets.basicWall,
            oobWallPrefab = Scenes.assets.oobWall,
            groundTileMap = new GameObject("Ground").AddComponent<Tilemap>(),
            wallTileMap = new GameObject("Walls").AddComponent<Tilemap>(),
            detailTileMap = details ? new GameObject("Details").AddComponent<Tilemap>() : null
        };
        walk = walk ?? new DrunkardsWalk();
        walk.StartMapGeneration(tiles, map ?? Map(), definition);
        return walk;
    }

    /// <summary>
    /// Counts the carved cells: floor and player start.
    /// </summary>
    private static int Floors(DrunkardsWalk walk) =>
        walk.grid.Cast<DrunkardsWalk.LevelTile>().Count(t => t == DrunkardsWalk.LevelTile.floor || t == DrunkardsWalk.LevelTile.playerStart);

    [Fact]
    public void BorderBandStaysWall()
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 900, 0);
        DrunkardsWalk walk = Generate(definition, 3);
        // The last inner index. With Size 48, Border 6 and room size r, 48 - 6 - 1 + r - 1 = 40 +
        // r; every cell past it or below 6 on either axis must be wall.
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

    [Fact]
    public void ALevelWithoutADetailTilemapIsBuiltToTheEnd()
    {
        MiscMapInformation map = Map();
        Generate(ChestLevel(1, 0, 0), 3, map, details: false);
        // With one ammo chest and no detail tilemap, generation still reaches chest placement and
        // places it.
        Assert.Equal(1, map.chestParent.transform.childCount);
    }

    [Theory]
    [InlineData(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 150)]
    [InlineData(LevelDefinition.FloorPlacementCounterType.BY_PERCENT, Size * Size / 10)]
    public void EachStoppingRuleEndsTheCarving(LevelDefinition.FloorPlacementCounterType type, int target)
    {
        DrunkardsWalk walk = Generate(Definition(type, 150, 0.1f), 5);
        // The count must land between the target and 1.5 times it: 150 to 225 by count, and 230 to
        // 345 for 10% of 2304 cells.
        Assert.InRange(Floors(walk), target, target * 3 / 2);
    }

    /// <summary>
    /// A level that rolls each chest kind for every slot it has, with chests kept Distance cells from
    /// the start, so candidates near it are rejected.
    /// </summary>
    private static LevelDefinition ChestLevel(uint ammo, uint weapon, uint large)
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 300, 0);
        definition.chests.chestDistanceFromPlayer = Distance;
        definition.chests.maxAmmoChestsToSpawn = ammo;
        definition.chests.maxWeaponChestsToSpawn = weapon;
        definition.chests.maxLargeWeaponChestsToSpawn = large;
        definition.chestChances = new LevelDefinition.ChestChances { ammoChestChance = 1, weaponChestChance = 1, largeWeaponChestChance = 1 };
        return definition;
    }

    /// <summary>
    /// Copies the named candidate list, so a later run on the same walk does not change what the
    /// test holds.
    /// </summary>
    private static List<Vector2> Candidates(DrunkardsWalk walk, string list) => new List<Vector2>(Assets.Get<List<Vector2>>(walk, list));

    /// <summary>
    /// Distance from the player start point to the cell's centre, the cell plus (0.5, 0.5); 8 or
    /// more counts as far.
    /// </summary>
    private static bool Far(DrunkardsWalk walk, Vector2 cell) =>
        ((Vector2)Assets.Get<Vector3>(walk, "playerStartPoint") - cell - new Vector2(0.5f, 0.5f)).magnitude >= Distance;

    /// <summary>
    /// Turns each chest back into its cell by taking off the half-cell offset, sorted by x then y
    /// so the result can be compared with far.
    /// </summary>
    private static Vector2[] ChestCells(MiscMapInformation map) =>
        map.chestParent.transform.Cast<Transform>().Select(t => (Vector2)t.position - new Vector2(0.5f, 0.5f)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();

    /// <summary>
    /// The generation a seed gives with no chest rolled: no candidate is drawn or removed, and
    /// Random runs the same until chests are placed.
    /// </summary>
    private static DrunkardsWalk CandidatesOf(LevelDefinition definition, int seed)
    {
        // The chances are put back because the same definition is used again for the run with
        // chests.
        LevelDefinition.ChestChances chances = definition.chestChances;
        definition.chestChances = new LevelDefinition.ChestChances();
        DrunkardsWalk walk = Generate(definition, seed);
        definition.chestChances = chances;
        return walk;
    }

    [Theory]
    [InlineData(1u, 0u, 0u, "ammoChestSpawns")]
    [InlineData(0u, 1u, 0u, "weaponChestSpawns")]
    [InlineData(0u, 0u, 1u, "weaponChestSpawns")]
    public void TheLastCandidateCanBePicked(uint ammo, uint weapon, uint large, string list)
    {
        LevelDefinition definition = ChestLevel(ammo, weapon, large);
        bool lastPicked = false;
        // Tries seeds 1 to 40 until one puts its chest on the last candidate.
        for (int seed = 1; seed <= 40 && !lastPicked; seed++)
        {
            DrunkardsWalk walk = CandidatesOf(definition, seed);
            List<Vector2> candidates = Candidates(walk, list);
            // Another far candidate could take the chest first, and the last cell is listed once,
            // so only a draw of the last index places it there.
            Vector2 last = candidates.LastOrDefault();
            if (candidates.Count(c => Far(walk, c)) > 1 && Far(walk, last) && candidates.IndexOf(last) == candidates.Count - 1)
            {
                // The same seed with chests on replays the same map, so the single chest's cell
                // shows which candidate was drawn.
                MiscMapInformation map = Map();
                Generate(definition, seed, map);
                lastPicked = ChestCells(map).Single() == last;
            }
        }
        Assert.True(lastPicked);
    }

    /// <summary>
    /// The first seed whose candidate list has near and far cells and passes the check, with its
    /// candidates and their far cells, each once.
    /// </summary>
    private static (int seed, List<Vector2> candidates, Vector2[] far) Seed(string list, System.Func<List<Vector2>, List<Vector2>, bool> wanted)
    {
        int seed = 0;
        DrunkardsWalk walk;
        List<Vector2> candidates;
        List<Vector2> far;
        do
        {
            // Counts up from seed 1 with no upper bound until the far cells are neither none nor
            // all of the candidates and the check passes.
            walk = CandidatesOf(ChestLevel(0, 0, 0), ++seed);
            candidates = Candidates(walk, list);
            far = candidates.Where(c => Far(walk, c)).ToList();
        }
        while (far.Count == 0 || far.Count == candidates.Count || !wanted(candidates, far));
        // far can hold a cell twice; it is deduplicated and sorted to match ChestCells.
        return (seed, candidates, far.Distinct().OrderBy(c => c.x).ThenBy(c => c.y).ToArray());
    }

    /// <summary>
    /// Generates the seed with count chests of the kind; generation must end within 5 seconds.
    /// </summary>
    private static async Task<(DrunkardsWalk walk, MiscMapInformation map)> ChestsOf(uint ammo, uint weapon, uint large, uint count, int seed)
    {
        // count chests for each kind flagged 1; ammo 1 with count 3 asks for three ammo chests and
        // no others.
        LevelDefinition definition = ChestLevel(ammo * count, weapon * count, large * count);
        MiscMapInformation map = Map();
        // Generation runs on the thread pool. If the 5000 ms delay finishes first, Assert.Same
        // fails, although the run itself keeps going.
        Task<DrunkardsWalk> run = Task.Run(() => Generate(definition, seed, map));
        Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
        return (await run, map);
    }

    [Theory]
    [InlineData(1u, 0u, 0u, "ammoChestSpawns")]
    [InlineData(0u, 1u, 0u, "weaponChestSpawns")]
    [InlineData(0u, 0u, 1u, "weaponChestSpawns")]
    public async Task AsManyChestsAsFarCandidatesUsesThemUpAndDropsTheNearOnesDrawn(uint ammo, uint weapon, uint large, string list)
    {
        (int seed, List<Vector2> candidates, Vector2[] far) = Seed(list, (all, far) => all.Distinct().Count() == all.Count);
        (DrunkardsWalk walk, MiscMapInformation map) = await ChestsOf(ammo, weapon, large, (uint)far.Length, seed);
        // One chest per far cell fills every far cell exactly once.
        Assert.Equal(far, ChestCells(map));
        List<Vector2> left = Candidates(walk, list);
        // The far candidates were used up, so only near ones remain.
        Assert.All(left, c => Assert.False(Far(walk, c)));
        // Some near candidates were drawn, rejected and left the list.
        Assert.True(left.Count < candidates.Count - far.Length);
    }

    [Theory]
    [InlineData(1u, 0u, 0u, "ammoChestSpawns")]
    [InlineData(0u, 1u, 0u, "weaponChestSpawns")]
    [InlineData(0u, 0u, 1u, "weaponChestSpawns")]
    public async Task MoreChestsThanFarCellsEndsWhenTheCandidatesRunOut(uint ammo, uint weapon, uint large, string list)
    {
        // A far cell listed twice is drawn again after its chest is placed.
        (int seed, _, Vector2[] far) = Seed(list, (all, farCells) => farCells.Distinct().Count() < farCells.Count);
        (DrunkardsWalk walk, MiscMapInformation map) = await ChestsOf(ammo, weapon, large, (uint)far.Length + 1, seed);
        // Each far cell still holds one chest, and the list ends empty instead of drawing forever.
        Assert.Equal(far, ChestCells(map));
        Assert.Empty(Candidates(walk, list));
    }

    [Fact]
    public void SecondGenerationPlacesChestsOnItsOwnCandidatesOnly()
    {
        LevelDefinition definition = ChestLevel(2, 0, 0);
        DrunkardsWalk walk = CandidatesOf(definition, 7);
        DrunkardsWalk second = CandidatesOf(definition, 8);
        MiscMapInformation map = Map();
        // The generator that ran seed 7 is run again on seed 8. Its chests must sit on seed 8's
        // candidates, and neither of its lists may keep a seed 7 cell.
        Generate(definition, 8, map, walk);
        Assert.All(ChestCells(map), cell => Assert.Contains(cell, Candidates(second, "ammoChestSpawns")));
        Assert.Empty(Candidates(walk, "ammoChestSpawns").Except(Candidates(second, "ammoChestSpawns")));
        Assert.Empty(Candidates(walk, "weaponChestSpawns").Except(Candidates(second, "weaponChestSpawns")));
    }

    [Fact]
    public void WalkersLeaveTheStartBlockWithoutRooms()
    {
        LevelDefinition definition = Definition(LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT, 1000, 0);
        // With no rooms, only the walkers carve.
        definition.chanceToSpawnRoom = 0;
        MiscMapInformation map = Map();
        DrunkardsWalk walk = Generate(definition, 9, map);
        // The start sits half a cell past a cell corner; at (20.5, 20.5), cells 19 and 20 on each
        // axis must all stay playerStart.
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
