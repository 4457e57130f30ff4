/*
 * Drives a started game through text commands and checks combat results against the player's stats
 * and health. The first test removes every spawned enemy and places one enemy five units away
 * along a wall-free direction, facing the player. It lets that enemy shoot, then aims and fires
 * back, and finally walks the player. The other tests check that a recycled enemy is reused, that
 * the camera shakes for one frame, that teammates are immune and that dashes wait for their
 * cooldown.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Hits, deaths, kills, misses, damage taken and distance are counted for the player's stats.
public class CombatTests
{
    /// <summary>
    /// This is the first enemy type of the current room style's spawner, so the enemy spawned by
    /// hand matches those the game spawns.
    /// </summary>
    static Transform EnemyPrefab
    {
        get { return MenuManager.get.roomTileSystems.style.EnemySpawner.GetComponent<EnemySpawner>().enemies[0]; }
    }

    [Fact]
    public void ShotsThatHitDamageAndKillEnemiesAndTheStatsCountThem()
    {
        Commands game = PlayTests.StartedGame(new StringWriter());
        // With every existing enemy gone, damage taken and kills can come only from the single
        // enemy spawned below. ToArray copies the list first, so recycling cannot change the list
        // the loop is walking.
        foreach (ActorHealth other in GameManager.instance.CurrentEnemies.ToArray()) other.gameObject.Recycle();
        PlayerController player = PlayerController.Players[0];
        // Picks the first of the four axis directions with no wall within six units at the lifted
        // height, so an enemy five units out has a clear line to the player.
        Vector3 side = new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back }
            .First(d => Get.ClearViewTo(player.transform.position.Above(0.55f), player.transform.position.Above(0.55f) + d * 6, 1 << Scene.WallLayer));
        ActorHealth enemy = GameManager.instance.SpawnEnemy(EnemyPrefab, player.transform.position + side * 5).GetComponent<ActorHealth>();
        // Looking along -side turns the enemy towards the player.
        enemy.transform.rotation = Quaternion.LookRotation(-side);
        // Setting the foe directly removes any wait for the enemy to notice the player.
        enemy.GetComponent<ActorAIHelper>().myEnemy = player;
        PlayerStats stats = PlayerStats.myPlayerStats;

        game.Execute("wait 3");
        Assert.True(stats.damageTakenEnemiesOnly > 0);
        // Health starts at 100, so the current health must equal 100 minus all the damage counted.
        Assert.Equal(100 - stats.damageTaken, player.actorHealth.CurrentHealth);

        // The aim axes take the direction's x and z, so the player aims straight at the enemy.
        game.Execute("axis AimHorizontal " + side.x);
        game.Execute("axis AimVertical " + side.z);
        game.Execute("hold Attack 2");
        // Two seconds of fire must kill the enemy, and the damage counted equals exactly its
        // maximum health.
        Assert.Equal(1, (int)stats.enemiesKilled);
        Assert.Equal(enemy.MaxHealth, (int)stats.damageDealt);
        // At least one shot hit, so shots fired exceed shots missed.
        Assert.True(stats.shotsFired > stats.shotsMissed);

        game.Execute("axis AimHorizontal 0");
        game.Execute("axis AimVertical 0");
        // With the aim at rest, the movement axes walk the player along the cleared direction for
        // one second.
        game.Execute("axis Horizontal " + side.x);
        game.Execute("axis Vertical " + side.z);
        game.Execute("wait 1");
        Assert.True(stats.distanceTravelled > 1f);
    }

    [Fact]
    public void AnEnemySpawnedAgainTakesItsShooterAsItsFoe()
    {
        PlayTests.StartedGame(new StringWriter());
        ActorHealth enemy = GameManager.instance.CurrentEnemies[0];
        enemy.gameObject.Recycle();
        // Spawning right after recycling returns the same transform, so the pool hands back the
        // recycled object.
        Assert.Same(enemy.transform, GameManager.instance.SpawnEnemy(EnemyPrefab, enemy.transform.position));
        ActorAIHelper ai = enemy.GetComponent<ActorAIHelper>();
        // Clearing the foe first shows that the assignment below comes from the damage itself.
        ai.myEnemy = null;
        enemy.TakeDamage(10, PlayerController.Players[0].transform);
        // Damage from the player's transform makes the player's controller the enemy's foe.
        Assert.Same(PlayerController.Players[0], ai.myEnemy);
    }

    [Fact]
    public void AHitOnThePlayerShakesTheCameraForAFrameOnlyWithScreenShakeOn()
    {
        PlayTests.StartedGame(new StringWriter());
        CameraManager.instance.screenshakeenabled = true;
        Transform camera = CameraManager.instance.shakeTransform;
        Transform enemy = GameManager.instance.CurrentEnemies[0].transform;
        PlayerController.Players[0].actorHealth.TakeDamage(5, enemy);
        // The first frame after a hit moves the shake transform, and the next frame returns it to
        // zero, so the shake lasts one frame.
        EngineHost.Frame();
        Assert.NotEqual(Vector3.zero, camera.localPosition);
        EngineHost.Frame();
        Assert.Equal(Vector3.zero, camera.localPosition);

        // With shake turned off, a hit leaves the camera at rest.
        CameraManager.instance.screenshakeenabled = false;
        PlayerController.Players[0].actorHealth.TakeDamage(5, enemy);
        EngineHost.Frame();
        Assert.Equal(Vector3.zero, camera.localPosition);
    }

    [Fact]
    public void TeammatesTakeNoDamageAndDashesWaitForTheirCooldown()
    {
        PlayTests.StartedGame(new StringWriter());
        ActorHealth[] enemies = GameManager.instance.CurrentEnemies.Take(2).ToArray();
        int health = enemies[0].CurrentHealth;
        // Damage from a teammate is refused and returns false, and the health check below shows
        // that only the player's 10 points landed.
        Assert.False(enemies[0].TakeDamage(10, enemies[1].transform));
        Assert.True(enemies[0].TakeDamage(10, PlayerController.Players[0].transform));
        Assert.Equal(health - 10, enemies[0].CurrentHealth);

        ActorMovement movement = PlayerController.Players[0].actorMovement;
        Assert.True(movement.TryDash());
        // A second dash is refused while the first is still running.
        Assert.False(movement.TryDash());
        while (movement.dashSet.dashSpeed > 0) EngineHost.Frame();
        // The dash having ended is not enough on its own, because the cooldown is still running.
        Assert.False(movement.TryDash());
        // Running for the full cooldown makes the dash available again.
        EngineHost.Run(movement.dashSet.cooldown);
        Assert.True(movement.TryDash());
    }
}
