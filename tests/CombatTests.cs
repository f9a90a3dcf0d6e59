/*
 * Combat runs in a booted arena picked by a seed number, driven by Play's text commands (look,
 * aim, fire, wait) and by direct calls, then checked through positions, ammo, health, event counts
 * and the text of Program.Status. player, walls, WallColumn, Enemy and Health all come from Play.
 * Some projectile tests fire through input; others spawn the projectile prefab themselves and send
 * OnCollisionEnter2D with a hand-made collision, so each bounce case can be tested on its own.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;
using static Play;

/// <summary>
/// Aiming, shooting, projectiles, health, knockback and explosions in the start's scene.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Aims by placing the reticle object directly instead of through look input, so the shots and
    /// the aim line head for that point.
    /// </summary>
    private static void AimAt(Vector3 point)
    {
        Scenes.reticle.transform.position = point;
    }

    [Fact]
    public void LookMovesTheReticleInViewAndTheWeaponFollowsAndFlips()
    {
        Arena(31);
        var aiming = Scenes.player.GetComponent<PlayerAimingAndShooting>();
        Transform reticle = Scenes.reticle.transform;
        GameObject weapon = Assets.Get<GameObject>(aiming, "currentWeapon");
        SpriteRenderer view = Assets.Get<SpriteRenderer>(aiming, "playerView");
        // look 0 0 first gives a still reference position to compare the move against.
        Play.Lines("look 0 0");
        Vector3 before = reticle.position;
        Play.Lines("look 3 6", "wait 0.5");
        Assert.True(reticle.position.y > before.y);
        // The status text reports the reticle with invariant formatting to two decimals, so it
        // must match the reticle's current position.
        Assert.Contains(System.FormattableString.Invariant($"reticle ({reticle.position.x:F2}, {reticle.position.y:F2})"), Program.Status());
        Play.Lines("look 600 0", "wait 1");
        // A very large look input leaves the reticle at 0.99 of the viewport width, not beyond it.
        Assert.Equal(0.99f, Camera.main.WorldToViewportPoint(reticle.position).x, 3);
        Vector3 aim = (reticle.position - player).normalized;
        // The weapon sits 0.25 units from the player along the aim direction. Aiming right keeps
        // its y scale at 1 and the view unflipped; aiming left below flips both.
        Assert.Equal(player + aim * 0.25f, weapon.transform.position);
        Assert.Equal(1, weapon.transform.localScale.y);
        Assert.False(view.flipX);

        Play.Lines("look -600 0", "wait 1");
        Assert.Equal(-1, weapon.transform.localScale.y);
        Assert.True(view.flipX);
    }

    [Fact]
    public void AimLineReachesTheFirstWallWhileAimIsHeld()
    {
        Arena(32);
        WallColumn(24, 20);
        var aiming = Scenes.player.GetComponent<PlayerAimingAndShooting>();
        int started = 0;
        int stopped = 0;
        aiming.events.OnStartAiming.AddListener(() => started++);
        aiming.events.OnStopAiming.AddListener(() => stopped++);
        LineRenderer line = Scenes.aimLine;
        AimAt(player + new Vector3(6, 0));
        Play.Lines("aim on", "wait 0.1");
        Assert.Equal(1, started);
        // With aim held, OnStartAiming fires once, and the line runs from 0.35 units ahead of the
        // player to the wall face at x 24, at the player's height of 20.5.
        Assert.Equal(new Vector3(24, 20.5f), line.GetPosition(1));
        Assert.Equal(player + new Vector3(0.35f, 0), line.GetPosition(0));
        Assert.Contains("aim line to (24.00, 20.50)", Program.Status());

        Play.Lines("aim off");
        Assert.Equal(1, stopped);
        Assert.Contains("aim line off", Program.Status());
    }

    [Fact]
    public void ShotsSpendAmmoAndHitAnEnemyOfAnotherTag()
    {
        Arena(33);
        GameObject enemy = Enemy(player + new Vector3(3, 0));
        var inventory = Scenes.player.GetComponent<PlayerInventory>();
        int knocked = 0;
        enemy.GetComponent<EntityKnockback>().events.OnKnockBack.AddListener(() => knocked++);
        AimAt(enemy.transform.position);
        // Fire without aim spends nothing, so ammo stays at 100 until aim is also held.
        Play.Lines("fire on", "wait 0.2");
        Assert.Equal(100u, inventory.assaultAmmo);
        Play.Lines("aim on", "wait 0.2", "fire off", "wait 0.3");
        // One shot spends one round, leaves the enemy at health 2 and knocks it back once.
        Assert.Equal(99u, inventory.assaultAmmo);
        Assert.Equal(2, Health(enemy));
        Assert.Equal(1, knocked);
        // The player's projectile must not outlive the hit.
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Projectile"), p => p.name.StartsWith("Player"));

        inventory.assaultAmmo = 0;
        // With zero ammo, holding fire creates no projectile at all.
        Play.Lines("fire on", "wait 0.5", "fire off");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));
        // Restock of 30 assault rounds from 0 gives exactly 30.
        inventory.Restock(30, AmmoDefinition.AmmoType.Assault);
        Assert.Equal(30u, inventory.assaultAmmo);
    }

    [Fact]
    public void ProjectileBouncesOffAWallAtAnAngleAndDecays()
    {
        Arena(34);
        WallColumn(23, 20);
        int bounces = 0;
        int decays = 0;
        var prefab = Scenes.assets.playerWeapon.projectile.GetComponent<Projectile>();
        prefab.events.OnProjectileBounce.AddListener(() => bounces++);
        prefab.events.OnProjectileDecay.AddListener(() => decays++);
        // Aimed up and right at 45°, the shot meets the column at x 23 and bounces once. It must
        // then move left and up at the same speed of 3.
        AimAt(player + new Vector3(3, 3));
        Play.Lines("aim on", "fire on", "fire off", "wait 0.4");
        Projectile shot = Play.Component<Projectile>();
        Assert.Equal(1, bounces);
        Assert.True(shot.velocity.x < 0 && shot.velocity.y > 0);
        Assert.Equal(3f, shot.velocity.magnitude, 2);
        // The wall cell above is still there, so the bounce removed no wall.
        Assert.True(walls.HasTile(new Vector3Int(23, 22, 0)));

        // After 1.5 more seconds the projectile decays once and is destroyed.
        Play.Lines("wait 1.5");
        Assert.Equal(1, decays);
        Assert.Null(Play.Component<Projectile>());
    }

    [Fact]
    public void ProjectileEndsOutsideTheBounceLimitsOrAfterItsBounces()
    {
        Arena(35);
        // A collision with the walls and a left-facing normal, as from a wall to the projectile's
        // right.
        var collision = new Collision2D { transform = walls.transform, contacts = new[] { new ContactPoint2D { normal = Vector2.left } } };
        // Spawns a player projectile at the player with the given velocity and parent, without
        // going through the firing code.
        GameObject Shot(Vector2 velocity)
        {
            GameObject shot = Object.Instantiate(Scenes.assets.playerWeapon.projectile, player, Quaternion.identity);
            shot.GetComponent<Projectile>().velocity = velocity;
            shot.GetComponent<Projectile>().parent = Scenes.player.transform;
            return shot;
        }
        GameObject headOn = Shot(new Vector2(10, 0));
        GameObject grazing = Shot(new Vector2(10, 100));
        GameObject angled = Shot(new Vector2(10, 10));
        Play.Lines("wait 0.02");
        // headOn meets the normal straight on and grazing runs nearly along the wall; angled meets
        // it at 45° twice in a row.
        headOn.SendMessage("OnCollisionEnter2D", collision);
        grazing.SendMessage("OnCollisionEnter2D", collision);
        angled.SendMessage("OnCollisionEnter2D", collision);
        angled.GetComponent<Projectile>().velocity = new Vector2(10, 10);
        angled.SendMessage("OnCollisionEnter2D", collision);
        Play.Lines("wait 0.02");
        // Head-on and grazing hits destroy the shot; a destroyed Unity object compares equal to
        // null.
        Assert.True(headOn == null && grazing == null);
        Assert.True(angled != null);
        // After two bounces from (10, 10), the angled shot moves at (-2.5, 2.5): x reversed by the
        // left normal and a quarter of the length.
        Assert.Equal(new Vector2(-2.5f, 2.5f), angled.GetComponent<Projectile>().velocity);

        angled.GetComponent<Projectile>().velocity = new Vector2(10, 10);
        // A third bounce ends the angled shot.
        angled.SendMessage("OnCollisionEnter2D", collision);
        Play.Lines("wait 0.02");
        Assert.True(angled == null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HeadOnShotExplodesAndClearsTheBasicWallsInItsRadius(bool withDetails)
    {
        Arena(36);
        WallColumn(24, 20);
        Tilemap ground = Scenes.levelGenerator.GrabGroundTilemap();
        Tilemap details = Scenes.levelGenerator.GrabDetailTilemap();
        // A detail tile just below the wall cell to be cleared shows whether the explosion also
        // removes details.
        details.SetTile(new Vector3Int(24, 19, 0), Scenes.levelGenerator.levelDefinition.tileSetDefinition.tileMapper.details[0]);
        if (!withDetails)
        {
            // A level with no detail tilemap.
            Assets.Get<MapGenerationTileInfo>(Scenes.levelGenerator, "mapTilesAndTileMaps").detailTileMap = null;
        }
        AimAt(player + new Vector3(6, 0));
        // A head-on shot at the column at x 24 explodes. The wall at (24, 20) goes, and the ground
        // there gets the under-wall tile.
        Play.Lines("aim on", "fire on", "fire off", "wait 0.5");
        var cleared = new Vector3Int(24, 20, 0);
        Assert.False(walls.HasTile(cleared));
        Assert.Equal(Scenes.levelGenerator.levelDefinition.tileSetDefinition.tileMapper.underWallTile, ground.GetTile(cleared));
        // The detail tile is cleared only when a detail tilemap exists; with none, the explosion
        // still runs to the end.
        Assert.Equal(withDetails, details.GetTile(new Vector3Int(24, 19, 0)) == null);
        // (24, 23) is outside the blast and keeps its wall.
        Assert.True(walls.HasTile(new Vector3Int(24, 23, 0)));
        Assert.Equal(4, walls.transform.childCount);
    }

    [Fact]
    public void KnockbackStopsShortOfAWallAndWaitsItsInterval()
    {
        Arena(37);
        WallColumn(22, 20);
        var knockback = Scenes.player.GetComponent<EntityKnockback>();
        int knocked = 0;
        knockback.events.OnKnockBack.AddListener(() => knocked++);
        Play.Lines("wait 0.5");
        // Knocked right by 3, the player stops at x 21.75, 0.25 short of the column's face at x
        // 22, instead of going through it.
        knockback.ApplyKnockback(Vector2.right, 3);
        Assert.Equal(new Vector3(21.75f, 20.5f), Scenes.player.transform.position);
        // A second knockback at once is ignored, so the event has still fired only once.
        knockback.ApplyKnockback(Vector2.left, 1);
        Assert.Equal(1, knocked);
        Play.Lines("wait 0.25");
        // After 0.25 s a knockback is taken again: 1 to the left moves the player from 21.75 to
        // 20.75.
        knockback.ApplyKnockback(Vector2.left, 1);
        Assert.Equal(new Vector3(20.75f, 20.5f), Scenes.player.transform.position);
    }

    [Fact]
    public void HealthTakesHitsOutsideIframesAndThePlayersDeathReturnsToTheMenu()
    {
        Arena(38);
        var health = Scenes.player.GetComponent<EntityHealth>();
        Transform cameraTransform = Camera.main.transform;
        Vector3 rest = cameraTransform.localPosition;
        int damaged = 0;
        health.events.OnDamage.AddListener(() => damaged++);
        // Waiting 1.1 s first puts the first hit outside any invincibility frames.
        Play.Lines("wait 1.1");
        // The second hit falls in the first hit's iframes, so health drops by one only, to 4, and
        // OnDamage fires once.
        health.DealDamage(1);
        health.DealDamage(1);
        Assert.Equal(4, Health(Scenes.player));
        Assert.Equal(1, damaged);
        Play.Lines("wait 0.1");
        // The hit shakes the camera, and a second later it is back at its rest position.
        Assert.NotEqual(rest, cameraTransform.localPosition);
        Play.Lines("wait 1");
        Assert.Equal(rest, cameraTransform.localPosition);

        // Heal(10) stops at the maximum of 5.
        health.Heal(10);
        Assert.Equal(5, Health(Scenes.player));
        // isInvincible blocks damage whatever the iframe timer.
        health.isInvincible = true;
        health.DealDamage(10);
        Assert.Equal(5, Health(Scenes.player));
        health.isInvincible = false;
        Play.Lines("wait 1.1");
        // A 10 damage hit kills the player; half a second later MainMenu is active and no
        // PlayerCharacter is left.
        health.DealDamage(10);
        Play.Lines("wait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Null(Play.Component<PlayerCharacter>());
    }

    [Fact]
    public void OverlappingFreezesHoldTimeUntilTheLastEnds()
    {
        Arena(39);
        // At scale 0.5, a 0.3 s freeze is followed 0.1 s later by a 0.05 s one. At 0.2 s time is
        // still frozen, although the short freeze ended at 0.15 s. By 0.35 s the scale is back to
        // 0.5, not 1.
        Time.timeScale = 0.5f;
        FreezeFrame.EnableFreezeFrame(0.3f);
        Play.Lines("wait 0.1");
        FreezeFrame.EnableFreezeFrame(0.05f);
        Play.Lines("wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Play.Lines("wait 0.15");
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void MathLibraryMeasuresAnglesAndReflects()
    {
        // Angles come out in degrees: (2, 2) and (0, 3) are 45° apart. Reflecting (1, -1) across
        // the up normal flips y, giving (1, 1).
        Assert.Equal(90f, MathLibrary.AngleBetweenVectors(new Vector2(1, 0), new Vector2(0, 1)), 3);
        Assert.Equal(45f, MathLibrary.AngleBetweenVectors(new Vector2(2, 2), new Vector2(0, 3)), 3);
        Assert.Equal(new Vector2(1, 1), MathLibrary.ReflectVectorAcrossNormal(new Vector2(1, -1), new Vector2(0, 1)));
    }
}
