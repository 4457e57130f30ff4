using System.IO;
using System.Linq;
using GameJolt.API;
using GameJolt.API.Objects;
using UnityEngine;
using Xunit;

// Jobs 8, 9 and 13: game over with the score and the guest leaderboard, the pause, and GameJolt.
public class GameOverTests
{
    readonly StringWriter output = new StringWriter();

    string Run(Commands game, params string[] lines)
    {
        output.GetStringBuilder().Clear();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        foreach (string line in lines) game.Execute(line);
        System.Console.SetOut(console);
        return output.ToString();
    }

    static void KillPlayer()
    {
        PlayerController.Players[0].actorHealth.TakeDamage(1000, GameManager.instance.transform);
    }

    [Fact]
    public void DeathShowsStatsAndScoreAndTheGuestScoreReachesTheLeaderboard()
    {
        Scores.Clear();
        Commands game = PlayTests.StartedGame(output);
        Run(game, "hold Attack 1", "wait 1");
        KillPlayer();
        string screen = Run(game, "wait 3", "show");
        Assert.Contains("StatsText: " + (int)PlayerStats.myPlayerStats.shotsFired + " | 0<size=-5>%</size> | 0 | 0 |", screen);
        Assert.Contains("ScoreText: <size=-6>Score:</size> <color=#FFB74B>0</color>", screen);
        Assert.Contains("menu GameOverMenu > SubmitScoreButton", screen);

        Run(game, "press Attack", "wait 0.5", "type GuestNameInput Ana", "click SubmitGuestButton");
        Score[] stored = null;
        Scores.Get(scores => stored = scores, 0, 10, false);
        Assert.Equal("Ana", stored.Single().PlayerName);

        Assert.Contains("state Running", Run(game, "click TryAgainButton", "wait 6", "show"));
        KillPlayer();
        screen = Run(game, "wait 3", "click GameOverMenuButton", "wait 3", "show");
        Assert.Contains("Leaderboards: Ana - <color=#DD900A>0</color>", screen);
        Assert.Contains("menu MainMenu > PlayButton", screen);
    }

    [Fact]
    public void StartPausesAndResumesAndThePauseMenuQuitsToTheMenu()
    {
        Commands game = PlayTests.StartedGame(output);
        Rewired.Joystick pad = Rewired.ReInput.players.GetPlayer(0).controllers.AddJoystick(true);
        pad.SetVibration(1, 1);
        Assert.Contains("menu _PauseCamera > ResumeButton", Run(game, "press Start", "wait 0.5", "show"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, pad.vibrationLeftMotor);
        Assert.Contains("state Running", Run(game, "press Start", "wait 1", "show"));
        Assert.Equal(1f, Time.timeScale);

        Run(game, "press Start", "wait 0.5", "click ResumeButton", "wait 1");
        Assert.Equal(GameState.Running, GameManager.instance.gameState);
        string menu = Run(game, "press Start", "wait 0.5", "click QuitToMenuButton", "wait 3", "show");
        Assert.Contains("menu MainMenu > PlayButton", menu);
        Assert.Empty(PlayerController.Players);
        Assert.Empty(ProjectileController.Projectiles);
    }

    [Fact]
    public void GameJoltSignInIsRefusedAndTheMenuComesBack()
    {
        Scores.Clear();
        Scores.Add(7, "7", "Bo", 290481);
        Commands game = new Commands(output, false);
        string screen = Run(game, "wait 4", "click GameJoltButton", "wait 0.5", "show");
        Assert.Contains("Sign-in failed", screen);
        Assert.Contains("menu MainMenu >", screen);
        Assert.Null(GameJolt.API.Manager.Instance.CurrentUser);
        Assert.Contains("Bo - 7", Run(game, "click SignOutButton", "wait 0.3", "click LeaderboardsButton"));
    }

    [Fact]
    public void ScoreIsDamageBalanceTimesAccuracyFlooredAtHalfAndNeverNegative()
    {
        PlayerStats stats = new GameObject("Stats").AddComponent<PlayerStats>();
        stats.damageDealt = 200;
        stats.damageTakenEnemiesOnly = 50;
        stats.shotsFired = 10;
        stats.shotsMissed = 3;
        Assert.Equal(105, stats.score);
        stats.shotsMissed = 7;
        Assert.Equal(75, stats.score);
        stats.damageTakenEnemiesOnly = 300;
        Assert.Equal(0, stats.score);
    }

    [Fact]
    public void PauseIsRefusedWithoutALivePlayerWhileFadingOrTransitioning()
    {
        Commands game = PlayTests.StartedGame(output);
        GameManager.instance.gameState = GameState.Transitioning;
        GameManager.instance.Pause();
        Assert.Equal(GameState.Transitioning, GameManager.instance.gameState);

        GameManager.instance.gameState = GameState.Running;
        FaderManager.isFading = true;
        GameManager.instance.Pause();
        Assert.Equal(GameState.Running, GameManager.instance.gameState);
        FaderManager.isFading = false;

        PlayerController.Players[0].actorState = ActorState.Dead;
        GameManager.instance.Pause();
        Assert.Equal(GameState.Running, GameManager.instance.gameState);
    }
}
