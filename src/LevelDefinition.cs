using UnityEngine;

//This definition is used in the level generation process and provides what items to spawn, assets used for the TileMaps, and tweaks commonly associated with Random Walk algorithims.
[CreateAssetMenu]
[System.Serializable]
public class LevelDefinition : ScriptableObject
{
    //Assets Used
    public TileSetDefinition tileSetDefinition;

    /// <summary>
    /// Each chest type is built from its prefab here, and the instance is activated after it
    /// spawns.
    /// </summary>
    public ChestPrefabs chestPrefabs;

    /// <summary>
    /// Each max value is the number of chance rolls for that chest type, not a guaranteed count.
    /// </summary>
    public ChestsToSpawn chests;

    public ChestChances chestChances;

    public EnemyPrefabs enemyPrefabs;

    public EnemiesToSpawn enemies;
    
    public EnemyChances enemyChances;

    [Header("Boss")] public GameObject bossPrefab;

    /// <summary>
    /// Selects which stopping rule ends floor carving. The other target field is ignored.
    /// </summary>
    public enum FloorPlacementCounterType
    {
        BY_PERCENT,
        BY_FLOORCOUNT
    }

    public FloorPlacementCounterType floorPlacementCounterType;

    /// <summary>
    /// Each floor cell rolls independently against this value to get a detail tile. The check uses
    /// &lt;=, so 0 can still pass when the roll is exactly 0.
    /// </summary>
    [Tooltip("Percentage of the level to fill with details.")]
    [Range(0f, 1f)]
    public float detailTilePercentToFill;

    [Header("Level Generation")]
    [Tooltip("Max amount of walkers that can be spawned")]
    [Range(1, 10)]
    public int maxWalkers = 10;

    /// <summary>
    /// The minimum is 0.1, so walkers always keep some chance to turn.
    /// </summary>
    [Range(0.1f, 1f)] public float chanceWalkerChangeDir = 0.33f; //Chance walker changes current direction

    [Range(0f, 1f)] public float chanceWalkerSpawn = 0.025f;

    /// <summary>
    /// This chance applies to at most one walker per pass. A walker that dies on floor becomes an
    /// ammo chest candidate.
    /// </summary>
    [Range(0f, 1f)] public float chanceWalkerDestroy = 0.05f;

    /// <summary>
    /// Start cells and room cells count toward this fill ratio, which is measured over the whole
    /// grid including the border.
    /// </summary>
    [Tooltip("Percentage of the level to fill. ex. 0.2 == 20%. FloorPlacementCounterType must be set to BY_PERCENT")]
    [Range(0.1f, 1f)]
    public float percentToFill = 0.8f;

    [Tooltip("The number of floors to place. FloorPlacementCounterType must be set to BY_FLOORCOUNT")]
    public int numFloorsToPlace = 100;

    [Range(0f, 1f)] public float chanceToSpawnRoom = 0.5f;

    /// <summary>
    /// Rooms extend right and up from the walker, so a value of 5 can reach into the border band.
    /// </summary>
    [Range(2, 5)] public int roomDimension = 2;

    /// <summary>
    /// Walls within this many cells of open ground become random walls. The next ring out gets
    /// out-of-bounds wall objects.
    /// </summary>
    [Tooltip("The floors of our level are surrounded by destructible randomBasicWalls (the blocks that are ALMOST completely purple). This integer determines the amount of those walls that surround or floor tiles")]
    [Range(1, 2)]
    public int basicRandomWallDepth = 1;

    // This structure keeps the spawn settings for chests and enemies grouped and segmented,
    // making it easier to add further item types later on.

    // Definitions for generating chests.
    [System.Serializable]
    public struct ChestChances
    {
        public float ammoChestChance;
        public float XPCanisterChance;
        public float weaponChestChance;
        public float largeWeaponChestChance;
    }

    // Chest prefabs
    [System.Serializable]
    public struct ChestPrefabs
    {
        public GameObject ammoChest;
        public GameObject XPCanister;
        public GameObject weaponChest;
        public GameObject largeWeaponChest;
    }

    // Chests to spawn variables
    [System.Serializable]
    public struct ChestsToSpawn
    {
        /// <summary>
        /// This is the minimum Euclidean distance, in cells, from the player start.
        /// </summary>
        public float chestDistanceFromPlayer;
        public uint maxAmmoChestsToSpawn;
        public uint maxXPCanistersToSpawn;
        public uint maxWeaponChestsToSpawn;
        public uint maxLargeWeaponChestsToSpawn;
    }

    // Definitions for generating enemies.
    [System.Serializable]
    public struct EnemiesToSpawn
    {
        /// <summary>
        /// The distance is checked against the raw cell, not the centred position.
        /// </summary>
        public float enemySpawnDistanceFromPlayer;
        public uint maxSmallEnemiesToSpawn;
        public uint maxMediumEnemiesToSpawn;
        public uint maxLargeEnemiesToSpawn;
    }
    [System.Serializable]
    public struct EnemyChances
    {
        public float sEnemyChance;
        public float mEnemyChance;
        public float lEnemyChance;
    }
    [System.Serializable]
    public struct EnemyPrefabs
    {
        public GameObject smallEnemy;
        public GameObject mediumEnemy;
        public GameObject largeEnemy;
    }
}
