using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Tilemaps;

/* Using a modified form of the the Drunkard's Walk algorithm,
 * we create a level. Using templates for the TileSet and
 * Level Definition produces more interesting levels.
 */

[Serializable]
public class DrunkardsWalk
{
    /// <summary>
    /// Cell states of the blueprint grid. The default value, empty, is what a freshly allocated
    /// grid holds. bottomWall is never assigned or read in this class.
    /// </summary>
    public enum LevelTile
    {
        empty,
        floor,
        wall,
        bottomWall,
        playerStart
    }
    /// <summary>
    /// A struct, so every change must be written back into the list by index. Assigning to a
    /// foreach copy never reaches the list.
    /// </summary>
    private struct RandomWalker
    {
        public Vector2 dir;
        public Vector2 pos;
    }
    
    /// <summary>
    /// Ammo chest candidates are floor cells where a walker was destroyed. Weapon chest candidates
    /// are floor cells where a walker reversed direction.
    /// </summary>
    private List<Vector2> weaponChestSpawns = new List<Vector2>();
    private List<Vector2> ammoChestSpawns = new List<Vector2>();

    //The grid of "Tiles" our level is built on top of.
    public LevelTile[,] grid;

    //Stores the names of the enemies to spawn and dictate how many we should spawn.
    private Dictionary<string, float> enemyDictionary;

    //Stores the names of the chests to spawn and dictate how many we should spawn.
    private Dictionary<string, float> chestDictionary;

    //Stores the list of current walkers used in our level generation
    private List<RandomWalker> walkers;

    //Maps used to create the level
    private MapGenerationTileInfo tilesAndTileMaps;

    //Contains miscellaneous information about prefabs necessary from the map to create the level.
    private MiscMapInformation mapInfo;

    //Contains information about items to spawn, how many to spawn, and how our level will be built.
    private LevelDefinition levelDef;

    //Stores the position of where we will spawn the player.
    private Vector3 playerStartPoint;

    /// <summary>
    /// The walk loop stops after this many passes even if the fill target was never reached. Keep
    /// it above zero, or generation ends after one pass.
    /// </summary>
    [Tooltip("Max steps that can be taken. Essentially a failsafe if something goes wrong during floor gneeration.")]
    public int iterationSteps = 100000;

    /// <summary>
    /// The chest and enemy tallies are recreated here, because their Determine methods call Add for
    /// fixed keys. Adding the same key twice would throw. The spawn-candidate lists are cleared with
    /// them, so a second call on the same instance starts from its own positions.
    /// </summary>
    public void StartMapGeneration(
        MapGenerationTileInfo mapTilesAndTileMaps,
        MiscMapInformation miscMapInformation,
        LevelDefinition levelDefinition)
    {
        //Initialize starting values.
        enemyDictionary = new Dictionary<string, float>();
        chestDictionary = new Dictionary<string, float>();
        ammoChestSpawns.Clear();
        weaponChestSpawns.Clear();
        tilesAndTileMaps = mapTilesAndTileMaps;
        mapInfo = miscMapInformation;
        levelDef = levelDefinition;

        GenerateMapDrunkinly();
    }

    //Is the calling method for generating a map
    private void GenerateMapDrunkinly()
    {
        // The order matters. Walls can only be derived after floors are carved, and tiles are
        // painted before spawning. Enemy and chest placement read the final grid through
        // ValidPlacement.
        Setup();
        CreateFloors();
        CreateWalls();
        RemoveSingleWalls();
        SpawnLevel();
        SpawnPlayerStart();
        SpawnEnemy(levelDef);
        SpawnChests(levelDef);
    }

    //Initializes all our starter variables.
    private void Setup()
    {
        // A new array already holds empty (0) in every cell. The loop below stops one short on
        // each axis, so the last column and row rely on that default.
        grid = new LevelTile[mapInfo.levelWidth, mapInfo.levelHeight];

        for (int i = 0; i < mapInfo.levelWidth - 1; i++)
            for (int j = 0; j < mapInfo.levelHeight - 1; j++)
                grid[i, j] = LevelTile.empty;

        Vector2 pos = GetRandomCenterPosition();
        // Rounds each coordinate down to an even value for whole numbers. For example, 27 becomes
        // 26. The random offset is an int and the half size can be x.5, so x.5 values keep a
        // fraction. For example, 27.5 gives 27.5 - 1.5 = 26.
        pos.x = pos.x - pos.x % 2;
        pos.y = pos.y - pos.y % 2;
        playerStartPoint = pos;
        walkers = new List<RandomWalker>();
        RandomWalker thisWalker = new RandomWalker();
        thisWalker.dir = RandomDirection();
        thisWalker.pos = pos;
        // The first walker starts one cell above the start point, outside the 2x2 start block,
        // which covers y-1 to y.
        thisWalker.pos.y += 1;
        walkers.Add(thisWalker);
    }

    //Creates the layout of our level by creating "floors" for our tile set.
    private void CreateFloors()
    {
        int iterations = 0;
        int floorTileCount = 0;
        bool exitLoop = false;
        // Stamps the start block before walking, so CreateWalls keeps it open. Those 4 cells count
        // toward the fill target.
        PlacePlayerStart(ref floorTileCount);
        
        do
        {
            //Create floor at position of every walker.
            foreach (RandomWalker thisWalker in walkers)
            {
                // With chanceToSpawnRoom at 0.5, about half of all walker steps carve a
                // roomDimension square with its lower-left corner at the walker.
                if (UnityEngine.Random.value < levelDef.chanceToSpawnRoom)
                {
                    //Spawn room
                    SpawnRoom((int) thisWalker.pos.x, (int) thisWalker.pos.y, ref floorTileCount);
                }
                else
                {
                    //Spawn Standard floor.
                    PlaceFloor((int) thisWalker.pos.x, (int) thisWalker.pos.y, ref floorTileCount);
                }
            }

            //Chance: destroy walker
            for (int i = 0; i < walkers.Count; i++)
            {
                // The last remaining walker is never destroyed, so carving can always continue.
                // The break limits removal to one walker per pass and avoids index skipping after
                // RemoveAt.
                if (UnityEngine.Random.value < levelDef.chanceWalkerDestroy && walkers.Count > 1)
                {
                    // A radius of 0 only tests the cell itself. The death spot becomes a candidate
                    // only if it is floor. playerStart cells do not count.
                    if (ValidPlacement(walkers[i].pos, 0, LevelTile.floor))
                        ammoChestSpawns.Add(walkers[i].pos);
                    walkers.RemoveAt(i);
                    break; //Only destroy 1 per iteration.
                }
            }

            //Chance: walker changes direction
            for (int i = 0; i < walkers.Count; i++)
            {
                // RandomDirection can return the same direction, so the real turn rate is about
                // three quarters of chanceWalkerChangeDir.
                if (UnityEngine.Random.value < levelDef.chanceWalkerChangeDir)
                {
                    RandomWalker thisWalker = walkers[i];
                    Vector2 previousDirection = thisWalker.dir;
                    thisWalker.dir = RandomDirection();

                    // Check if the walker is changing from up to down (or vice versa)
                    if (previousDirection == Vector2.down && thisWalker.dir == Vector2.up) AddWeaponChestSpawn(thisWalker);
                    else if (previousDirection == Vector2.up && thisWalker.dir == Vector2.down) AddWeaponChestSpawn(thisWalker);
                    // Check if the walker is changing from right to left (or vice versa)
                    else if (previousDirection == Vector2.right && thisWalker.dir == Vector2.left) AddWeaponChestSpawn(thisWalker);
                    else if (previousDirection == Vector2.left && thisWalker.dir == Vector2.right) AddWeaponChestSpawn(thisWalker);

                    // Writes the modified copy back into the list.
                    walkers[i] = thisWalker;
                }
            }

            //Chance: spawn new walker
            for (int i = 0; i < walkers.Count; i++)
            {
                // The Count check sees walkers added earlier in this pass, so the cap holds. New
                // walkers can themselves spawn within the same pass.
                if (UnityEngine.Random.value < levelDef.chanceWalkerSpawn && walkers.Count < levelDef.maxWalkers)
                {
                    RandomWalker newWalker = new RandomWalker();
                    newWalker.dir = RandomDirection();
                    newWalker.pos = walkers[i].pos;
                    walkers.Add(newWalker);
                }
            }

            // Keep walkers out of the player start block; the border check runs last and wins.
            WalkerAvoidPlayerStartPoint();

            // Prevent walkers from moving too close to the map border
            WalkerAvoidGridBorder();

            //Move walkers
            for (int i = 0; i < walkers.Count; i++)
            {
                RandomWalker thisWalker = walkers[i];
                thisWalker.pos += thisWalker.dir;
                walkers[i] = thisWalker;
            }

            //Exit loop when level placement matches number of floors to appear.
            switch (levelDef.floorPlacementCounterType)
            {
                case LevelDefinition.FloorPlacementCounterType.BY_PERCENT:
                    // grid.Length is width times height, border included. With percentToFill at
                    // 0.8 on a 100x100 grid, the loop ends after more than 8000 floor cells, start
                    // cells included. If the border makes that target unreachable, only
                    // iterationSteps ends the loop.
                    if (((float) floorTileCount / grid.Length) > levelDef.percentToFill)
                    {
                        exitLoop = true;
                    }

                    break;
                case LevelDefinition.FloorPlacementCounterType.BY_FLOORCOUNT:
                    // This is a strict comparison, so the count ends at least one above
                    // numFloorsToPlace.
                    if (floorTileCount > levelDef.numFloorsToPlace)
                    {
                        exitLoop = true;
                    }

                    break;
            }

            //Also exit loop if number of steps exceed steps failsafe
            if (++iterations > iterationSteps)
            {
                exitLoop = true;
            }
        } while (exitLoop == false);
    }

    /// <summary>
    /// Records a reversal point as a weapon chest candidate, but only if that cell is already
    /// floor.
    /// </summary>
    private void AddWeaponChestSpawn(RandomWalker thisWalker)
    {
        if (ValidPlacement(thisWalker.pos, 0, LevelTile.floor))
            weaponChestSpawns.Add(thisWalker.pos);
    }

    //Create a room instead of a standard "floor" tile.
    private void SpawnRoom(int walkerX, int walkerY, ref int floorTileCount)
    {
        for (int i = 0; i < levelDef.roomDimension; i++)
        {
            for (int j = 0; j < levelDef.roomDimension; j++)
            {
                // Room cells that would fall outside the array are skipped. Cells up to
                // roomDimension-1 past the border limit can still be carved.
                if (PointWithinLevelBounds(walkerX + i, walkerY + j))
                {
                    PlaceFloor(walkerX + i, walkerY + j, ref floorTileCount);
                }
            }
        }
    }

    //Creates a standard floor on our map.
    private void PlaceFloor(int walkerX, int walkerY, ref int floorTileCount)
    {
        // Only newly converted cells are counted, so re-walking a floor cell does not advance the
        // fill target. playerStart cells, already counted, stay as they are.
        if (grid[walkerX, walkerY] == LevelTile.empty)
        {
            grid[walkerX, walkerY] = LevelTile.floor;
            floorTileCount += 1;
        }
    }

    //"Create" an outline for the player start, making sure it will be blank.
    private void PlacePlayerStart(ref int floorTileCount)
    {
        // i and j run from -1 to 0, giving a 2x2 block whose upper-right corner is the start
        // point.
        for (int i = -1; i < 1; i++)
        {
            for (int j = -1; j < 1; j++)
            {
                grid[(int) playerStartPoint.x + i, (int) playerStartPoint.y + j] = LevelTile.playerStart;
                floorTileCount += 1;
            }
        }
    }

    //Makes sure the walkers do not go outside of the border of the map and create floors within that border.
    private void WalkerAvoidGridBorder()
    {
        // Steering happens before the move. A walker within one cell of the border band is forced
        // inward. The x test runs last, so it wins at corners.
        for (int i = 0; i < walkers.Count; i++)
        {
            RandomWalker thisWalker = walkers[i];
            if (thisWalker.pos.y - 1 < mapInfo.mapBorderSize)
                thisWalker.dir = Vector2.up;
            else if (thisWalker.pos.y + 1 > mapInfo.levelHeight - mapInfo.mapBorderSize - 1)
                thisWalker.dir = Vector2.down;

            if (thisWalker.pos.x - 1 < mapInfo.mapBorderSize)
                thisWalker.dir = Vector2.right;
            else if (thisWalker.pos.x + 1 > mapInfo.levelWidth - mapInfo.mapBorderSize - 1)
                thisWalker.dir = Vector2.left;

            walkers[i] = thisWalker;
        }
    }

    // Attempts to avoid objects
    private void WalkerAvoidPlayerStartPoint()
    {
        // Looks two cells ahead and reverses the walker if that cell is part of the start block.
        // No bounds check is done on the probe cell.
        for (int i = 0; i < walkers.Count; i++)
        {
            RandomWalker thisWalker = walkers[i];
            Vector2 checkingPos = thisWalker.pos + thisWalker.dir * 2;

            if (grid[(int) checkingPos.x, (int) checkingPos.y] == LevelTile.playerStart)
            {
                TurnWalkerAround(ref thisWalker);
            }

            walkers[i] = thisWalker;
        }
    }

    //Creates the level walls based off of the floors created in CreateFloors()
    private void CreateWalls()
    {
        //Create
        for (int x = 0; x < mapInfo.levelWidth; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight; y++)
            {
                // Every cell that is neither floor nor playerStart becomes wall, including the
                // never-reached border. Nothing stays empty after this.
                if (grid[x, y] != LevelTile.floor && grid[x, y] != LevelTile.playerStart)
                {
                    grid[x, y] = LevelTile.wall;
                }
            }
        }
    }

    //Checks around each "Wall" tile on the map and turns it into a "floor" if need be.
    private void RemoveSingleWalls()
    {
        //Remove singles
        for (int x = 0; x < mapInfo.levelWidth - 1; x++)
        {
            // The loops stop one short of the last column and row, so walls there are never
            // tested.
            for (int y = 0; y < mapInfo.levelHeight - 1; y++)
            {
                if (grid[x, y] == LevelTile.wall)
                {
                    bool isolated = true;

                    for (int adjX = -1; adjX <= 1; adjX++)
                    {
                        for (int adjY = -1; adjY <= 1; adjY++)
                        {
                            if (x + adjX >= 0 && x + adjX <= mapInfo.levelWidth - 1 && y + adjY >= 0 &&
                                y + adjY <= mapInfo.levelHeight - 1)
                            {
                                // Only the four edge-adjacent neighbours count, not diagonals or
                                // the cell itself. Neighbours outside the grid are ignored.
                                if ((adjX == 0 || adjY == 0) && (adjX != 0 || adjY != 0))
                                {
                                    if (grid[x + adjX, y + adjY] != LevelTile.floor && grid[x + adjX, y + adjY] != LevelTile.playerStart)
                                    {
                                        isolated = false;
                                    }
                                }
                            }
                        }
                    }

                    // A wall with no wall on any of its four sides becomes floor. Scanning runs in
                    // place, so earlier removals affect later checks.
                    if (isolated == true)
                    {
                        grid[x, y] = LevelTile.floor;
                    }
                }
            }
        }
    }

    //Once we have determined our "level blueprint" we create the level with our defined TileSet.
    private void SpawnLevel()
    {
        for (int x = 0; x < mapInfo.levelWidth; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight; y++)
            {
                Vector3Int thisPlacement = new Vector3Int(x, y, 0);
                switch (grid[x, y])
                {
                    case LevelTile.empty:
                        break;
                    case LevelTile.floor:
                        // Picks a random tile from floors. An empty floors array makes
                        // Random.Range return 0 and the index throws.
                        tilesAndTileMaps.groundTileMap.SetTile(thisPlacement,
                            levelDef.tileSetDefinition.tileMapper.floors[
                                UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.floors.Length)]);
                        if (tilesAndTileMaps.detailTileMap != null &&
                            UnityEngine.Random.value <= levelDef.detailTilePercentToFill)
                        {
                            tilesAndTileMaps.detailTileMap.SetTile(thisPlacement,
                                levelDef.tileSetDefinition.tileMapper.details[
                                    UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.details.Length)]);
                        }

                        break;
                    case LevelTile.playerStart:
                        // Start cells are painted the same way as floor cells.
                        tilesAndTileMaps.groundTileMap.SetTile(thisPlacement,
                            levelDef.tileSetDefinition.tileMapper.floors[
                                UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.floors.Length)]);
                        if (tilesAndTileMaps.detailTileMap != null &&
                            UnityEngine.Random.value <= levelDef.detailTilePercentToFill)
                        {
                            tilesAndTileMaps.detailTileMap.SetTile(thisPlacement,
                                levelDef.tileSetDefinition.tileMapper.details[
                                    UnityEngine.Random.Range(0, levelDef.tileSetDefinition.tileMapper.details.Length)]);
                        }

                        break;
                    case LevelTile.wall:
                        // The first branch is taken when a non-wall cell lies within
                        // basicRandomWallDepth of this cell.
                        if (!ValidPlacement(thisPlacement, levelDef.basicRandomWallDepth, LevelTile.wall))
                        {
                            //A non-wall tile lies within reach, so a free-standing random wall goes here.
                            GameObject wall = tilesAndTileMaps.basicWallPrefab;
                            // The +0.5 offset centres the object on the tile cell.
                            Vector3 newWallPosition = new Vector3(x+.5f, y+.5f, 0);
                            // The sprite is set on the placed instance, so the shared prefab asset
                            // keeps its own.
                            PlaceWall(wall, newWallPosition).GetComponent<SpriteRenderer>().sprite = levelDef.tileSetDefinition.tileMapper.underWallTile.sprite;
                            tilesAndTileMaps.wallTileMap.SetTile(thisPlacement, levelDef.tileSetDefinition.tileMapper.basicRandomWall);
                            if (PointWithinLevelBounds(x, y - 1))
                            {
                                if (tilesAndTileMaps.detailTileMap != null && grid[x, y - 1] != LevelTile.wall)
                                {
                                    // Draws a shadow on the cell directly below the wall when that
                                    // cell is not wall and the level has a detail tilemap.
                                    tilesAndTileMaps.detailTileMap.SetTile(new Vector3Int(x, y - 1, 0), levelDef.tileSetDefinition.tileMapper.wallShadows[0]);
                                }
                            }
                        }
                        else if (!ValidPlacement(thisPlacement, levelDef.basicRandomWallDepth + 1,LevelTile.wall))
                        {
                            // The second band covers walls exactly one ring farther out than the
                            // random walls. They get the oobWallPrefab object and the plain wall
                            // tile.
                            GameObject wall = tilesAndTileMaps.oobWallPrefab;
                            Vector3 newWallPosition = new Vector3(x+.5f, y+.5f, 0);
                            PlaceWall(wall, newWallPosition);
                            tilesAndTileMaps.wallTileMap.SetTile(thisPlacement, levelDef.tileSetDefinition.tileMapper.basicWall);
                        }
                        else
                        {
                            // Walls deeper than that get only a tile, with no spawned object.
                            tilesAndTileMaps.wallTileMap.SetTile(thisPlacement, levelDef.tileSetDefinition.tileMapper.basicWall);
                        }
                        


                        break;
                }
            }
        }
    }

    private GameObject PlaceWall(GameObject wallPrefab, Vector3 position)
    {
        // Instances are parented under the wall tilemap's transform, then moved to their world
        // position.
        var thisWall = UnityEngine.Object.Instantiate(wallPrefab, tilesAndTileMaps.wallTileMap.transform);
        thisWall.name = "Wall " + position;
        thisWall.transform.position = position;
        return thisWall;
    }

    //Creates a random U, D, R, or L vector2 to manipulate a walker.
    private Vector2 RandomDirection()
    {
        // Scaling by 3.99 keeps Random.value = 1 from giving 4, so choice stays within 0..3. Right
        // is about 0.25% less likely than the others.
        int choice = Mathf.FloorToInt(UnityEngine.Random.value * 3.99f);
        switch (choice)
        {
            case 0:
                return Vector2.down;
            case 1:
                return Vector2.left;
            case 2:
                return Vector2.up;
            default:
                return Vector2.right;
        }
    }

    //Turns a walker around.
    private void TurnWalkerAround(ref RandomWalker walker)
    {
        walker.dir *= -1;
    }

    //Spawns the player at level start within the marked playerStartPoint
    private void SpawnPlayerStart()
    {
        // Centres the start marker on the start cell, which is the upper-right cell of the 2x2
        // block.
        mapInfo.levelStart.transform.position = new Vector3(playerStartPoint.x + .5f, playerStartPoint.y + .5f, 0);
    }

    //Spawns a prefab
    private void Spawn(float x, float y, GameObject toSpawn)
    {
        UnityEngine.Object.Instantiate(toSpawn, new Vector3(x, y, 0.0f), Quaternion.identity);
    }

    //Helps determine if a placement on the map is valid. 
    private bool ValidPlacement(Vector3 placementToCheck, int checkRadius, LevelTile tileType)
    {
        // The cast truncates, so a +0.5 centred position maps back to its cell.
        int checkingX = (int) placementToCheck.x;
        int checkingY = (int) placementToCheck.y;
        // Checks the (2r+1)x(2r+1) square around the cell. Cells outside the grid are skipped, not
        // failed. A radius of 0 checks only the cell.
        for (int xCheckOffset = checkingX - checkRadius; xCheckOffset <= checkingX + checkRadius; xCheckOffset++)
        {
            for (int yCheckOffset = checkingY - checkRadius; yCheckOffset <= checkingY + checkRadius; yCheckOffset++)
            {
                if (PointWithinLevelBounds(xCheckOffset, yCheckOffset) && grid[xCheckOffset, yCheckOffset] != tileType)
                    return false;
            }
        }

        return true;
    }

    private bool ValidEnemyPlacementFromPlayer(Vector3 placementToCheck, float checkRadius)
    {
        // Uses Euclidean distance in cell units. A placement exactly at the radius passes.
        if ((playerStartPoint - placementToCheck).magnitude >= checkRadius)
            return true;
        else
            return false;
    }

    //Helps not throw an OOB error.
    private bool PointWithinLevelBounds(float x, float y)
    {
        if ((x >= 0) && (x < mapInfo.levelWidth) &&
            (y >= 0) && (y < mapInfo.levelHeight))
        {
            return true;
        }

        return false;
    }

    //Finds a position close to center within the level.
    private Vector2 GetRandomCenterPosition()
    {
        Vector2 randomPos;
        // Random.Range with ints excludes the upper bound, so the offset is -5..4.
        randomPos.x = mapInfo.levelWidth / 2f + UnityEngine.Random.Range(-5, 5);
        randomPos.y = mapInfo.levelHeight / 2f + UnityEngine.Random.Range(-5, 5);
        return randomPos;
    }

    #region SpawningChestsEnemies

    // Spawns all the chests into the map
    public void SpawnChests(LevelDefinition level)
    {
        // Holds both the +0.5 centred positions and the raw XP canister cells, which keeps chests
        // from stacking on the same spot.
        List<Vector2> chestSpawnsSpawned = new List<Vector2>();
        // Create a dictionary of chests to spawn and fill it in based off of the chance in the level definition
        DetermineChestSpawns(level);
        // Loop and spawn in our ammo chests
        bool validPlacement = false;
        Vector2 randomPos;
        int attempts = 0;
        // Each outer pass retries until one chest is placed. A rejected or already used candidate
        // leaves its list, and a list that runs out ends that kind's chests.
        while (chestDictionary["Ammo Chest"] > 0 && ammoChestSpawns.Count > 0)
        {
            validPlacement = false;
            do
            {
                var toSpawn = level.chestPrefabs.ammoChest;
                // The int Range upper bound is exclusive, so every list entry can be picked.
                Vector2 spawnPoint = ammoChestSpawns[UnityEngine.Random.Range(0, ammoChestSpawns.Count)];
                var checkedVector3 = new Vector3(spawnPoint.x + 0.5f, spawnPoint.y + 0.5f, 0);
                if (ValidPlacement(checkedVector3, 0, LevelTile.floor) &&
                    ValidChestPlacementFromPlayer(checkedVector3))
                {
                    if (!chestSpawnsSpawned.Contains(checkedVector3))
                    {
                        validPlacement = true;
                        SpawnAChest(checkedVector3, toSpawn);
                        chestDictionary["Ammo Chest"]--;
                        // Candidates are stored uncentred, so the drawn cell itself is removed.
                        ammoChestSpawns.Remove(spawnPoint);
                        chestSpawnsSpawned.Add(checkedVector3);
                    }
                    else
                    {
                        ammoChestSpawns.Remove(spawnPoint);
                    }
                }
                else
                {
                    ammoChestSpawns.Remove(spawnPoint);
                }
            } while (validPlacement == false && ammoChestSpawns.Count > 0);
        }

        // Loop and spawn in our weapon chests
        while (chestDictionary["Weapon Chest"] > 0 && weaponChestSpawns.Count > 0)
        {
            validPlacement = false;
            do
            {
                var toSpawn = level.chestPrefabs.weaponChest;
                Vector2 spawnPoint = weaponChestSpawns[UnityEngine.Random.Range(0, weaponChestSpawns.Count)];
                var checkedVector3 = new Vector3(spawnPoint.x + 0.5f, spawnPoint.y + 0.5f, 0);
                if (ValidPlacement(checkedVector3, 0, LevelTile.floor) &&
                    ValidChestPlacementFromPlayer(checkedVector3))
                {
                    if (!chestSpawnsSpawned.Contains(checkedVector3))
                    {
                        validPlacement = true;
                        SpawnAChest(checkedVector3, toSpawn);
                        chestDictionary["Weapon Chest"]--;
                        weaponChestSpawns.Remove(spawnPoint);
                        chestSpawnsSpawned.Add(checkedVector3);
                    }
                    else
                    {
                        weaponChestSpawns.Remove(spawnPoint);
                    }
                }
                else
                {
                    weaponChestSpawns.Remove(spawnPoint);
                }
            } while (validPlacement == false && weaponChestSpawns.Count > 0);
        }

        // Loop and spawn in our large weapon chests
        while (chestDictionary["Large Weapon Chest"] > 0 && weaponChestSpawns.Count > 0)
        {
            validPlacement = false;
            do
            {
                var toSpawn = level.chestPrefabs.largeWeaponChest;
                // Large weapon chests draw from the same candidate list as weapon chests.
                Vector2 spawnPoint = weaponChestSpawns[UnityEngine.Random.Range(0, weaponChestSpawns.Count)];
                var checkedVector3 = new Vector3(spawnPoint.x + 0.5f, spawnPoint.y + 0.5f, 0);
                if (ValidPlacement(checkedVector3, 0, LevelTile.floor) &&
                    ValidChestPlacementFromPlayer(checkedVector3))
                {
                    if (!chestSpawnsSpawned.Contains(checkedVector3))
                    {
                        validPlacement = true;
                        SpawnAChest(checkedVector3, toSpawn);
                        chestDictionary["Large Weapon Chest"]--;
                        weaponChestSpawns.Remove(spawnPoint);
                        chestSpawnsSpawned.Add(checkedVector3);
                    }
                    else
                    {
                        weaponChestSpawns.Remove(spawnPoint);
                    }
                }
                else
                {
                    weaponChestSpawns.Remove(spawnPoint);
                }
            } while (validPlacement == false && weaponChestSpawns.Count > 0);
        }

        // Loop and spawn in our XPCanisters
        while (chestDictionary["XP Canister"] > 0)
        {
            validPlacement = false;
            attempts = 0;
            do
            {
                // The float Range includes both ends. After rounding, cells run from mapBorderSize
                // to the far limit minus 1.
                randomPos = new Vector2(Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize,
                        mapInfo.levelWidth - mapInfo.mapBorderSize - 1)),
                    Mathf.RoundToInt(UnityEngine.Random.Range(mapInfo.mapBorderSize,
                        mapInfo.levelHeight - mapInfo.mapBorderSize - 1)));
                if (ValidPlacement(randomPos, 0, LevelTile.floor) &&
                    ValidChestPlacementFromPlayer(randomPos) && !chestSpawnsSpawned.Contains(randomPos))
                {
                    validPlacement = true;
                    chestSpawnsSpawned.Add(randomPos);
                }
                attempts++;
            } while (validPlacement == false && attempts < 1000);

            var checkedVector3 = new Vector3(randomPos.x + 0.5f, randomPos.y + 0.5f, 0);
            // The raw cell was stored on success, and this tests the centred position, so each
            // spawn spot is used once in that form.
            if (!chestSpawnsSpawned.Contains(checkedVector3))
            {
                var toSpawn = level.chestPrefabs.XPCanister;
                // A canister whose 1000 attempts all failed is not placed.
                if (validPlacement)
                {
                    SpawnAChest(checkedVector3, toSpawn);
                }
                chestDictionary["XP Canister"]--;
                chestSpawnsSpawned.Add(checkedVector3);
            }
        }
    }

    // Checks that a chest is far enough away from the player start.
    private bool ValidChestPlacementFromPlayer(Vector3 placementToCheck)
    {
        // Distance is measured from the start cell to the +0.5 centred chest position.
        if ((playerStartPoint - placementToCheck).magnitude >= levelDef.chests.chestDistanceFromPlayer)
            return true;
        else
            return false;
    }

    //This does the actual spawning of chests.
    private void SpawnAChest(Vector3 chestPosition, GameObject chest)
    {
        // The chests are spawned in and a reference to them is passed to us from the level template.
        var thisChest = UnityEngine.Object.Instantiate(chest, mapInfo.chestParent.transform);
        // The prefab asset may be inactive, so each instance is switched on explicitly.
        thisChest.SetActive(true);
        thisChest.transform.position = chestPosition;
    }

    // Reads in the level def data and gets ready to spawn in chests.
    private void DetermineChestSpawns(LevelDefinition l)
    {
        // Get ammo chest def
        float ammoChest = l.chestChances.ammoChestChance;

        // Get XP Canister def
        float xpCanister = l.chestChances.XPCanisterChance;

        // Get weapon chest def
        float weaponChest = l.chestChances.weaponChestChance; 

        // Get large weapon chest def
        float largeWeaponChest = l.chestChances.largeWeaponChestChance; 

        // Get max spawns for Ammo Chest
        uint maxAmmoChestsToSpawn = l.chests.maxAmmoChestsToSpawn;

        // Get max spawns for XP Canister
        uint maxXPCanistersToSpawn = l.chests.maxXPCanistersToSpawn;

        // Get max spawns for Weapon Chests
        uint maxWeaponChestsToSpawn = l.chests.maxWeaponChestsToSpawn;

        // Get max spawns for Large Weapon Chests
        uint maxLargeWeaponChestsToSpawn = l.chests.maxLargeWeaponChestsToSpawn; 

        // Lets create dictionaries for our chests
        chestDictionary.Add("Ammo Chest", 0);
        // These four keys are read by SpawnChests. A missing key there throws, and a duplicate Add
        // here throws.
        chestDictionary.Add("XP Canister", 0);
        chestDictionary.Add("Weapon Chest", 0);
        chestDictionary.Add("Large Weapon Chest", 0);

        // Combine the sum of spawns into one overall spawn number to check agaisnt.
        uint totalSpawns = maxAmmoChestsToSpawn + maxXPCanistersToSpawn + maxWeaponChestsToSpawn +
                           maxLargeWeaponChestsToSpawn;

        // Each per-type loop runs to zero on the first outer pass, so later outer passes do
        // nothing. The result is one roll per allowed slot. For example, 4 slots at 0.5 chance
        // give about 2 chests on average.
        while (totalSpawns > 0)
        {
            while (maxAmmoChestsToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < ammoChest)
                {
                    // Create spot in dictionary
                    chestDictionary["Ammo Chest"] = chestDictionary["Ammo Chest"] + 1;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxAmmoChestsToSpawn--;
            }

            while (maxXPCanistersToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < xpCanister)
                {
                    // Create spot in dictionary
                    chestDictionary["XP Canister"] = chestDictionary["XP Canister"] + 1;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxXPCanistersToSpawn--;
            }

            while (maxWeaponChestsToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < weaponChest)
                {
                    // Create spot in dictionary
                    chestDictionary["Weapon Chest"] = chestDictionary["Weapon Chest"] + 1;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxWeaponChestsToSpawn--;
            }

            while (maxLargeWeaponChestsToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < largeWeaponChest)
                {
                    // Create spot in dictionary
                    chestDictionary["Large Weapon Chest"] = chestDictionary["Large Weapon Chest"] + 1;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxLargeWeaponChestsToSpawn--;
            }

            // Decrement to avoid getting stuck
            totalSpawns--;
        }
    }

    // Spawns all the enemies in
    public void SpawnEnemy(LevelDefinition level)
    {
        // Holds raw cells that have been used, so two successful searches never pick the same
        // cell.
        List<Vector2> enemySpawnsSpawned = new List<Vector2>();
        // Create a dictionary of enemies to spawn and fill it in based off of the chance in the level definition
        uint numEnemiestoSpawn = DetermineEnemySpawns(level);
        // Loop and spawn in our enemies
        for (int i = 0; i < numEnemiestoSpawn; i++)
        {
            bool validPlacement = false;
            Vector2 randomPos;
            int attempts = 0;
            do
            {
                randomPos = new Vector2(
                    Mathf.RoundToInt(
                        UnityEngine.Random.Range(mapInfo.mapBorderSize,
                            mapInfo.levelWidth - mapInfo.mapBorderSize - 1)),
                    Mathf.RoundToInt(
                        UnityEngine.Random.Range(mapInfo.mapBorderSize,
                            mapInfo.levelHeight - mapInfo.mapBorderSize - 1)));
                if (ValidPlacement(randomPos, 0, LevelTile.floor) &&
                    ValidEnemyPlacementFromPlayer(randomPos, level.enemies.enemySpawnDistanceFromPlayer) &&
                    !enemySpawnsSpawned.Contains(randomPos))
                {
                    validPlacement = true;
                    enemySpawnsSpawned.Add(randomPos);
                }

                attempts++;
            } while (validPlacement == false && attempts < 500);
            // An enemy whose 500 attempts all failed is not placed.
            if (!validPlacement)
            {
                continue;
            }

            var checkedVector3 = new Vector3(randomPos.x + 0.5f, randomPos.y + 0.5f, 0);
            // Small enemies are placed first, then medium, then large. The dictionary totals add
            // up to the loop count, so exactly one branch runs for each iteration.
            if (enemyDictionary["Small Enemy"] > 0)
            {
                var toSpawn = level.enemyPrefabs.smallEnemy;
                SpawnAnEnemy(checkedVector3, toSpawn);
                enemyDictionary["Small Enemy"]--;
            }
            else if (enemyDictionary["Medium Enemy"] > 0)
            {
                var toSpawn = level.enemyPrefabs.mediumEnemy;
                SpawnAnEnemy(checkedVector3, toSpawn);
                enemyDictionary["Medium Enemy"]--;
            }
            else if (enemyDictionary["Large Enemy"] > 0)
            {
                var toSpawn = level.enemyPrefabs.largeEnemy;
                SpawnAnEnemy(checkedVector3, toSpawn);
                enemyDictionary["Large Enemy"]--;
            }
        }
    }
    
    // Spawns a specific enemy
    private void SpawnAnEnemy(Vector3 enemyPosition, GameObject enemy)
    {
        // The enemies are spawned in and a reference to them is passed to us from the level template.
        var thisEnemy = UnityEngine.Object.Instantiate(enemy, mapInfo.enemyParent.transform);
        // Activated explicitly in case the source object is inactive.
        thisEnemy.SetActive(true);
        thisEnemy.transform.position = enemyPosition;
    }

    // Reads in the level def data and gets ready to spawn in enemies
    private uint DetermineEnemySpawns(LevelDefinition l)
    {
        // Get sEnemy def
        var sEnemy = l.enemyChances.sEnemyChance;

        // Get mEnemy def
        float mEnemy = l.enemyChances.mEnemyChance; 

        // Get lEnemy def
        float lEnemy = l.enemyChances.lEnemyChance;

        // Get max small enemies to spawn
        uint maxSmallEnemiesToSpawn = l.enemies.maxSmallEnemiesToSpawn;

        // Get max medium enemies to spawn
        uint maxMediumEnemiesToSpawn = l.enemies.maxMediumEnemiesToSpawn;

        // Get max large enemies to spawn
        uint maxLargeEnemiesToSpawn = l.enemies.maxLargeEnemiesToSpawn; 

        // Lets create dictionaries for our enemies
        enemyDictionary.Add("Small Enemy", 0);
        // SpawnEnemy reads these three keys. Calling this twice on one dictionary throws on Add.
        enemyDictionary.Add("Medium Enemy", 0);
        enemyDictionary.Add("Large Enemy", 0);

        uint enemiesToSpawn = 0;
        // Combine the sum of spawns into one overall spawn number to check agaisnt.
        uint totalSpawns = maxSmallEnemiesToSpawn + maxMediumEnemiesToSpawn + maxLargeEnemiesToSpawn;

        // Only the first outer pass does any work. Each allowed slot gets one roll against its
        // chance.
        while (totalSpawns > 0)
        {
            while (maxSmallEnemiesToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < sEnemy)
                {
                    // Create spot in dictionary
                    enemyDictionary["Small Enemy"] = enemyDictionary["Small Enemy"] + 1;
                    enemiesToSpawn++;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxSmallEnemiesToSpawn--;
            }

            while (maxMediumEnemiesToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < mEnemy)
                {
                    // Create spot in dictionary
                    enemyDictionary["Medium Enemy"] = enemyDictionary["Medium Enemy"] + 1;
                    enemiesToSpawn++;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxMediumEnemiesToSpawn--;
            }

            while (maxLargeEnemiesToSpawn > 0)
            {
                // Get random value against our percentage to spawn
                if (UnityEngine.Random.Range(0.0f, 1.0f) < lEnemy)
                {
                    // Create spot in dictionary
                    enemyDictionary["Large Enemy"] = enemyDictionary["Large Enemy"] + 1;
                    enemiesToSpawn++;
                }

                // Loop back and decrement our counter so we do not get stuck.
                maxLargeEnemiesToSpawn--;
            }

            // Decrement to avoid getting stuck
            totalSpawns--;
        }

        // The total equals the sum of the three tallies, so SpawnEnemy's loop consumes them
        // exactly.
        return enemiesToSpawn;
    }
    #endregion
}
