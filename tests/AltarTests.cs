/*
 * Each test starts a game through PlayTests.StartedGame, arranges enemies, altars and the player
 * directly through the game objects, and then advances time with "wait" commands. KillEnemyAt
 * stands in for combat: it spawns an enemy from the current style's spawner and damages it on
 * behalf of the first player. Results are read back from the game objects or from the text that
 * Typed.Run returns for the "show" command. Each xUnit test runs on a fresh instance, so every
 * test has its own output writer.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Altars take the souls of enemies killed near them; once all are complete, the goal door takes the
// player to a harder, new level.
public class AltarTests
{
    readonly StringWriter output = new StringWriter();

    static Transform EnemyPrefab
    {
        // The first enemy type of the spawner in the current room style, so the spawned enemies
        // match the level's normal ones.
        get { return MenuManager.get.roomTileSystems.style.EnemySpawner.GetComponent<EnemySpawner>().enemies[0]; }
    }

    static void KillEnemyAt(Vector3 position)
    {
        Transform enemy = GameManager.instance.SpawnEnemy(EnemyPrefab, position);
        // 1000 damage is far above what these tests expect an enemy to survive, and crediting the
        // first player makes it count as a player kill.
        enemy.GetComponent<ActorHealth>().TakeDamage(1000, PlayerController.Players[0].transform);
    }


    [Fact]
    public void KillsNearAnAltarTakeSoulsUntilItIsCompleteAndItSpawnsWhenNoEnemyIsNear()
    {
        Commands game = PlayTests.StartedGame(output);
        AltarController altar = AltarController.Altars.Single();
        // Clearing the starting enemies means any enemy near the altar after the wait must have
        // been spawned during it.
        foreach (ActorHealth enemy in GameManager.instance.CurrentEnemies.ToArray()) enemy.gameObject.Recycle();
        game.Execute("wait 5.1");
        Assert.Contains(GameManager.instance.CurrentEnemies, enemy => Vector3.Distance(enemy.transform.position, altar.transform.position) < 8);

        // The first kill is one unit past RangeToCount, so only the second, one unit away, should
        // be counted by the text check that follows.
        KillEnemyAt(altar.transform.position + Vector3.right * (altar.RangeToCount + 1));
        KillEnemyAt(altar.transform.position + Vector3.right);
        game.Execute("wait 0.1");
        Assert.Contains("AltarText: Sacrifice 2 souls", Typed.Run(game, output, "show"));
        KillEnemyAt(altar.transform.position + Vector3.right);
        KillEnemyAt(altar.transform.position + Vector3.left);
        game.Execute("wait 1.5");
        Assert.Contains("AltarText: Altar completed", Typed.Run(game, output, "show"));
        Assert.Contains("altars 1/1 complete", Typed.Run(game, output, "show"));
        // A completed altar turns its child light fully off.
        Assert.Equal(0f, altar.GetComponentInChildren<Light>().intensity);
    }

    [Fact]
    public void SoulsRiseIntoTheAltarAndADisabledAltarTakesNone()
    {
        Commands game = PlayTests.StartedGame(output);
        AltarController altar = AltarController.Altars.Single();
        KillEnemyAt(altar.transform.position + Vector3.right);
        game.Execute("wait 1.2");
        Transform soul = Object.FindObjectOfType<VisualAbsorbParticle>().transform;
        Assert.InRange(Vector3.Distance(soul.position, altar.transform.position.Above(0.5f)), 0f, 0.01f);

        // With the altar inactive, this second kill must leave the count at the single soul from
        // the first kill.
        altar.gameObject.SetActive(false);
        KillEnemyAt(altar.transform.position + Vector3.right);
        Assert.Equal(1, altar.currentSouls);
    }

    [Fact]
    public void TheGoalDoorWaitsForTheAltarsThenBuildsTheNextLevel()
    {
        Commands game = PlayTests.StartedGame(output);
        GoalDoor door = Object.FindObjectOfType<GoalDoor>();
        Transform player = PlayerController.Players[0].transform;
        // The player stands in the door before any altar is complete, so levelsPassed must stay 0.
        player.position = door.transform.position;
        game.Execute("wait 1");
        Assert.Equal(0, GameManager.instance.levelsPassed);

        AltarController altar = AltarController.Altars.Single();
        for (int i = 0; i < altar.SoulsToComplete; i++) KillEnemyAt(altar.transform.position);
        foreach (ActorHealth enemy in GameManager.instance.CurrentEnemies.ToArray()) enemy.gameObject.Recycle();
        // Map is cloned because the array itself would be replaced or rewritten by the new level;
        // xUnit then compares the two element by element.
        TileTypes[,] oldMap = (TileTypes[,])GameManager.instance.celularAutomata.Map.Clone();
        game.Execute("wait 6");

        Assert.Equal(1, GameManager.instance.levelsPassed);
        Assert.Equal(GameState.Running, GameManager.instance.gameState);
        Assert.NotEqual(oldMap, GameManager.instance.celularAutomata.Map);
        Assert.Contains(SpawnPoint.get, point => Vector3.Distance(point.transform.position, PlayerController.Players[0].transform.position) < 0.01f);
        Assert.False(AltarController.Altars.Single().IsCompleted);
    }

    [Fact]
    public void LevelsBeyondTheSettingsListKeepTheHardestSettings()
    {
        PlayTests.StartedGame(output);
        GameManager manager = GameManager.instance;
        // 10 is past the end of the settings list, so the last and hardest settings must apply.
        manager.levelsPassed = 10;
        manager.SetCelularAutomataSettings(manager.currentDifficulty);
        CelularAutomataSettings hardest = manager.celularAutomataSettings.Last();
        Assert.Equal(hardest.MaxWidth, manager.celularAutomata.MAP_WIDTH);
        Assert.Equal(hardest.MaxAltars, manager.celularAutomata.maxAltars);
    }
}
