/*
 * Plays a started game through typed axis, mouse, press and hold commands and checks where the
 * player ends up, what it shoots and where it aims. Both tests start from PlayTests.StartedGame.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The player moves past the stick's dead zone until a wall stops it, shoots and dashes.
public class PlayerTests
{
    [Fact]
    public void PlayerMovesStopsAtWallsShootsAndDashes()
    {
        Commands game = PlayTests.StartedGame(new StringWriter());
        // No enemy shoots the player on its 20 s walk.
        foreach (ActorHealth enemy in GameManager.instance.CurrentEnemies) enemy.gameObject.Recycle();
        Transform player = PlayerController.Players[0].transform;

        Vector3 start = player.position;
        game.Execute("axis Horizontal 0.2");
        game.Execute("wait 1");
        // An axis of 0.2 falls inside the dead zone, so a second of it leaves the player exactly
        // in place.
        Assert.Equal(start, player.position);

        game.Execute("axis Horizontal 1");
        game.Execute("wait 0.5");
        // Full tilt for half a second moves 1.5 to 3 units, which is about 3 to 6 units a second.
        Assert.InRange(player.position.x - start.x, 1.5f, 3f);
        game.Execute("wait 20");
        float stopped = player.position.x;
        game.Execute("wait 1");
        // After 20 seconds the player has reached a wall: one more second changes nothing, and a
        // ray to the right finds the wall within 1 unit.
        Assert.Equal(stopped, player.position.x);
        Assert.True(Physics.Raycast(player.position + Vector3.up * 0.6f, Vector3.right, 1f, 1 << Scene.WallLayer));
        game.Execute("axis Horizontal 0");

        game.Execute("hold Attack 1");
        Assert.InRange((int)PlayerStats.myPlayerStats.shotsFired, 2, 5);
        game.Execute("wait 1");
        // With no enemies left, every shot fired has been counted as missed a second later.
        Assert.Equal((int)PlayerStats.myPlayerStats.shotsFired, (int)PlayerStats.myPlayerStats.shotsMissed);

        game.Execute("axis Horizontal -1");
        game.Execute("wait 0.1");
        Vector3 beforeDash = player.position;
        game.Execute("press Dash");
        game.Execute("wait 0.3");
        // A dash while moving left covers more than 2.5 units in 0.3 seconds.
        Assert.True(Vector3.Distance(beforeDash, player.position) > 2.5f);
    }

    [Fact]
    public void MovingTheMouseShowsTheReticleAndTheShotsAimAtIt()
    {
        Commands game = PlayTests.StartedGame(new StringWriter());
        PlayerInput input = (PlayerInput)PlayerController.Players[0].actorInput;
        game.Execute("mouse 900 500");
        game.Execute("wait 0.3");
        game.Execute("mouse 1500 300");
        game.Execute("wait 0.5");
        Assert.True(input.reticle.color.a > 0.1f);
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The reticle sits where the mouse ray meets the ground plane y = 0, at distance -origin.y
        // / direction.y along the ray.
        Assert.True(Vector3.Distance(ray.GetPoint(-ray.origin.y / ray.direction.y), input.reticle.transform.position) < 0.1f);

        game.Execute("hold Attack 0.5");
        Vector3 toReticle = input.reticle.transform.position - input.transform.position;
        toReticle.y = 0;
        // While attacking, the player turns to face the reticle within 5 degrees, compared on the
        // flat with heights ignored.
        Assert.True(Vector3.Angle(input.transform.forward, toReticle) < 5f);
    }
}
