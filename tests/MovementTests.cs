/*
 * Drives the player with typed move, pause and ability lines, and checks rigidbody velocity,
 * position and layer after simulated waits. Body gives the player's Rigidbody2D. The tests rely on
 * a top speed of 5, an acceleration reached within 0.2 s, and a dash speed of 15 with a cooldown.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The player moves through PlayerMovement and EntityMovement, and dashes.
/// </summary>
public class MovementTests
{
    private static Rigidbody2D Body() => Scenes.player.GetComponent<Rigidbody2D>();

    [Fact]
    public void PlayerMovesAtItsSpeedAndStandsStillWhileMovementIsOff()
    {
        Program.Boot(21);
        Vector3 start = Scenes.player.transform.position;
        Play.Lines("move 1 0", "wait 1");
        Assert.Equal(new Vector2(5, 0), Body().velocity);
        // The range allows for the time spent accelerating, so one second at speed 5 covers
        // slightly under 5 units.
        Assert.InRange(Scenes.player.transform.position.x - start.x, 4.3f, 5.1f);

        Play.Lines("move 1 1", "wait 1");
        // Diagonal input is normalised, so the speed stays 5 rather than about 7.07.
        Assert.Equal(5f, Body().velocity.magnitude, 3);

        Play.Lines("pause");
        Vector3 paused = Scenes.player.transform.position;
        Play.Lines("wait 0.5");
        Assert.Equal(Vector2.zero, Body().velocity);
        // While paused, the body neither moves nor keeps any velocity.
        Assert.Equal(paused, Scenes.player.transform.position);
    }

    [Fact]
    public void AccelerationAndDecelerationTakeTheirTimes()
    {
        Program.Boot(22);
        Play.Lines("move 1 0", "wait 0.1");
        // After 0.1 s the speed is still ramping up; by 0.2 s it has reached exactly 5.
        Assert.InRange(Body().velocity.x, 1f, 4f);
        Play.Lines("wait 0.1");
        Assert.Equal(5f, Body().velocity.x, 3);

        // Deceleration takes longer than acceleration, between 0.15 s and 0.3 s to reach a full
        // stop.
        Play.Lines("move 0 0", "wait 0.15");
        Assert.InRange(Body().velocity.x, 1f, 4f);
        Play.Lines("wait 0.15");
        Assert.Equal(Vector2.zero, Body().velocity);
    }

    [Fact]
    public void DashBoostsAlongTheInputThenWaitsOutItsCooldown()
    {
        Program.Boot(23);
        var dash = Scenes.player.GetComponent<Dash>();
        int starts = 0;
        int ends = 0;
        dash.events.OnStartDash.AddListener(() => starts++);
        dash.events.OnEndDash.AddListener(() => ends++);

        // The dash follows the held up input at speed 15 and blocks firing even though fire is
        // held.
        Play.Lines("move 0 1", "wait 0.3", "aim on", "ability", "fire on", "wait 0.1");
        Assert.Equal(1, starts);
        Assert.Equal(new Vector2(0, 15), Body().velocity);
        Assert.Equal(LayerMask.NameToLayer("Dashing"), Scenes.player.layer);
        Assert.Equal(0, Play.PlayerShots());

        Play.Lines("wait 0.15");
        Assert.Equal(1, ends);
        // After the dash, the player returns to the Entity layer and shots resume.
        Assert.Equal(LayerMask.NameToLayer("Entity"), Scenes.player.layer);
        Assert.True(Play.PlayerShots() > 0);

        // Pressing the ability again right after the dash is ignored during the cooldown, and it
        // works again after 0.5 s.
        Play.Lines("ability");
        Assert.Equal(1, starts);
        Play.Lines("wait 0.5", "ability");
        Assert.Equal(2, starts);
    }
}
