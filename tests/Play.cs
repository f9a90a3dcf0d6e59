using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// Typed lines through the start, as a player gives them.
/// </summary>
public static class Play
{
    /// <summary>
    /// Runs the lines and returns what the game logged meanwhile.
    /// </summary>
    public static string Lines(params string[] lines) => Log(() =>
    {
        foreach (string line in lines)
        {
            Assert.Null(Program.Handle(line));
        }
    });

    /// <summary>
    /// What the game logged while the action ran; no script may have thrown.
    /// </summary>
    public static string Log(Action action)
    {
        TextWriter screen = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(screen);
        }
        Assert.Empty(FrameLoop.Errors);
        return log.ToString();
    }

    /// <summary>
    /// The player's projectiles in flight.
    /// </summary>
    public static int PlayerShots() => UnityEngine.Object.FindObjectsOfType<Projectile>().Count(p => p.parent == Scenes.player.transform);

    /// <summary>
    /// The wall tilemap, and where the player stands, in the arena.
    /// </summary>
    public static Tilemap walls;
    public static Vector3 player;

    /// <summary>
    /// The start's scene with the level's walls, enemies and chests taken away and the player on a
    /// whole cell; walls are then set where a test needs them.
    /// </summary>
    public static void Arena(int seed)
    {
        Program.Boot(seed);
        MiscMapInformation map = Scenes.levelGenerator.miscMapInformation;
        walls = Scenes.levelGenerator.GrabWallTilemap();
        walls.ClearAllTiles();
        foreach (Transform t in new[] { walls.transform, map.enemyParent.transform, map.chestParent.transform })
        {
            foreach (Transform child in t)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
        }
        Scenes.player.transform.position = player = new Vector3(20.5f, 20.5f);
    }

    /// <summary>
    /// A column of walls at x from y-3 to y+3, each with a basic wall object as generation places
    /// them.
    /// </summary>
    public static void WallColumn(int x, int y)
    {
        for (int cell = y - 3; cell <= y + 3; cell++)
        {
            walls.SetTile(new Vector3Int(x, cell, 0), Scenes.levelGenerator.levelDefinition.tileSetDefinition.tileMapper.basicWall);
            UnityEngine.Object.Instantiate(Scenes.assets.basicWall, walls.transform).transform.position = new Vector3(x + 0.5f, cell + 0.5f);
        }
    }

    public static GameObject Enemy(Vector3 position)
    {
        GameObject enemy = UnityEngine.Object.Instantiate(Scenes.levelGenerator.levelDefinition.enemyPrefabs.mediumEnemy,
            Scenes.levelGenerator.miscMapInformation.enemyParent.transform);
        enemy.transform.position = position;
        return enemy;
    }

    public static float Health(GameObject entity) => Assets.Get<float>(entity.GetComponent<EntityHealth>(), "currentHealth");

    public static T Component<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
