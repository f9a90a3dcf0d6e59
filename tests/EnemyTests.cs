/*
 * Drives enemies and chests through the booted game and checks the result in counted events,
 * rigidbody velocities, projectiles and the captured log. The enemy tests use Play.Arena for an
 * empty floor with the player at (20.5, 20.5), and place medium enemies relative to that point.
 * The level and chest tests boot a generated level and use its enemy and chest parents. Each test
 * advances the game only through Play.Lines waits, so each assertion reads the state after that
 * much simulated time.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Enemies agro, chase, shoot and die; chests open.
/// </summary>
public class EnemyTests
{
    [Fact]
    public void EnemyInSightAgroesChasesAndShootsUntilThePlayerLeaves()
    {
        Arena(41);
        // Walls fill cells x = 18 for y = 17 to 23, with centres at x = 18.5. That column lies
        // between the player at x = 20.5 and the hidden enemy at 16.5, which blocks its sight,
        // while the seen enemy at 23.5 has a clear line.
        WallColumn(18, 20);
        GameObject seen = Enemy(player + new Vector3(3, 0));
        GameObject hidden = Enemy(player + new Vector3(-4, 0));
        var agro = seen.GetComponentsInChildren<AgroTrigger>()[0];
        int entered = 0;
        int exited = 0;
        agro.events.OnPlayerAgroEnter.AddListener(() => entered++);
        agro.events.OnPlayerAgroExit.AddListener(() => exited++);

        // Within 0.2 s the seen enemy has both agroed and fired a projectile parented to its own
        // transform.
        Lines("wait 0.2");
        Assert.Equal(1, entered);
        Assert.Contains(Object.FindObjectsOfType<Projectile>(), p => p.parent == seen.transform);
        Lines("wait 0.3");
        // The seen enemy is to the player's right, so chasing gives a negative x velocity.
        Assert.True(seen.GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.Equal(Vector2.zero, hidden.GetComponent<Rigidbody2D>().velocity);
        Assert.DoesNotContain(Object.FindObjectsOfType<Projectile>(), p => p.parent == hidden.transform);

        // Thirty units away is enough to leave the agro trigger, which fires the exit event once
        // and stops the chase.
        Scenes.player.transform.position = player + new Vector3(30, 0);
        Lines("wait 0.5");
        Assert.Equal(1, exited);
        Assert.Equal(Vector2.zero, seen.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void EnemyThatDiesWhenItsWeaponIsReadyFiresNoMore()
    {
        Arena(44);
        GameObject enemy = Enemy(player + new Vector3(3, 0));
        Lines("wait 0.2");
        Projectile[] before = Object.FindObjectsOfType<Projectile>();
        // A lastShotTime of negative infinity makes the weapon ready to fire, so the death races a
        // shot that would otherwise be due.
        Assets.Set(enemy.GetComponentsInChildren<WeaponInterface>()[0], "lastShotTime", float.NegativeInfinity);
        Log(() => enemy.GetComponent<EntityHealth>().DealDamage(100));
        Lines("wait 0.02");
        // A destroyed Unity object compares equal to null, which shows that the 100 damage killed
        // it.
        Assert.True(enemy == null);
        // Only projectiles created after the snapshot count, so shots fired before the kill do not
        // fail the test.
        Assert.Empty(Object.FindObjectsOfType<Projectile>().Except(before));
    }

    [Fact]
    public void LastEnemysDeathClearsTheLevelAndStartsTheNext()
    {
        Program.Boot(42);
        Transform enemies = Scenes.levelGenerator.miscMapInformation.enemyParent.transform;
        string log = "";
        // The cap of 20 hits ends the loop even if enemies never die. Each pass kills the current
        // first child and appends its log and a 0.3 s wait.
        for (int hits = 0; hits < 20 && enemies.childCount > 0; hits++)
        {
            EntityHealth health = enemies.GetChild(0).GetComponent<EntityHealth>();
            log += Log(() => health.DealDamage(100)) + Lines("wait 0.3");
        }
        Assert.Equal(0, enemies.childCount);
        Assert.Contains("One Enemy Remains", log);
        Assert.Contains("Wwise event Play_OneEnemyLeft posted on Header", log);
        Assert.Contains("Level Cleared", log);
        // The next level loads 2 s after the clear, with a new set of enemies under the same
        // parent.
        log = Lines("wait 2");
        Assert.Contains("Loaded: Level 2", log);
        Assert.Equal(2, GameManager.instance.currentMapLevel);
        Assert.True(enemies.childCount > 0);
    }

    [Fact]
    public void ChestOpensOnceWhenThePlayerTouchesIt()
    {
        Program.Boot(43);
        Transform chest = Scenes.levelGenerator.miscMapInformation.chestParent.transform.GetChild(0);
        var interactions = chest.GetComponent<ChestInteractions>();
        int opened = 0;
        interactions.onOpenEvent.AddListener(() => opened++);
        // The spot is saved first because the chest is destroyed when it opens.
        Vector3 spot = chest.position;
        Scenes.player.transform.position = spot;
        string log = Lines("wait 0.5");
        Assert.Equal(1, opened);
        Assert.True(chest == null);
        Assert.Contains("Wwise event Play_ChestOpen posted on " + chest.gameObject.name, log);
        // Single also asserts that opening spawned exactly one clone of the item.
        GameObject item = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Single(o => o.name == interactions.itemToSpawn.name + "(Clone)");
        Assert.Equal(spot, item.transform.position);
    }
}
