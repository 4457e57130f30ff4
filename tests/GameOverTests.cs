/*
 * Plays a started game into game over, the pause and the GameJolt sign-in through text commands.
 * It checks the printed screens, the guest leaderboard kept by Scores, the time scale and pad
 * vibration, and the score formula. KillPlayer deals 1000 damage, far more than the 100 health a
 * player starts with. Scores.Clear runs first in the tests that read the leaderboard, so earlier
 * entries cannot show up.
 */
using System.IO;
using System.Linq;
using GameJolt.API;
using GameJolt.API.Objects;
using UnityEngine;
using Xunit;

// Game over with the score and the guest leaderboard, the pause, and GameJolt.
public class GameOverTests
{
    readonly StringWriter output = new StringWriter();


    static void KillPlayer()
    {
        PlayerController.Players[0].actorHealth.TakeDamage(1000, GameManager.instance.transform);
    }

    [Fact]
    public void DeathShowsStatsAndScoreAndTheGuestScoreReachesTheLeaderboard()
    {
        Scores.Clear();
        Commands game = PlayTests.StartedGame(output);
        // A second of fire gives shots to count. The stats line then shows that count, 0%, and
        // zero in the fields that follow.
        Typed.Run(game, output, "hold Attack 1", "wait 1");
        KillPlayer();
        string screen = Typed.Run(game, output, "wait 3", "show");
        Assert.Contains("StatsText: " + PlayerStats.myPlayerStats.shotsFired + " | 0<size=-5>%</size> | 0 | 0 |", screen);
        // The score is 0 because no damage was dealt.
        Assert.Contains("ScoreText: <size=-6>Score:</size> <color=#FFB74B>0</color>", screen);
        Assert.Contains("menu GameOverMenu > SubmitScoreButton", screen);

        // Submitting a guest name stores exactly one score under that name.
        Typed.Run(game, output, "press Attack", "wait 0.5", "type GuestNameInput Ana", "click SubmitGuestButton");
        Score[] stored = null;
        // The assert reads stored right after the call, so the callback runs before Get returns.
        Scores.Get(scores => stored = scores, 0, 10, false);
        Assert.Equal("Ana", stored.Single().PlayerName);

        // Try Again restarts the game into the Running state.
        Assert.Contains("state Running", Typed.Run(game, output, "click TryAgainButton", "wait 6", "show"));
        KillPlayer();
        screen = Typed.Run(game, output, "wait 3", "click GameOverMenuButton", "wait 3", "show");
        // Back at the main menu, the leaderboard lists the guest entry with a score of 0.
        Assert.Contains("Leaderboards: Ana - <color=#DD900A>0</color>", screen);
        Assert.Contains("menu MainMenu > PlayButton", screen);
    }

    [Fact]
    public void StartPausesAndResumesAndThePauseMenuQuitsToTheMenu()
    {
        Commands game = PlayTests.StartedGame(output);
        Rewired.Joystick pad = Rewired.ReInput.players.GetPlayer(0).controllers.AddJoystick(true);
        // A virtual pad set to vibrate shows that pausing stops the motors.
        pad.SetVibration(1, 1);
        Assert.Contains("menu _PauseCamera > ResumeButton", Typed.Run(game, output, "press Start", "wait 0.5", "show"));
        // Pausing sets the time scale to 0 and the left motor to zero.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, pad.vibrationLeftMotor);
        Assert.Contains("state Running", Typed.Run(game, output, "press Start", "wait 1", "show"));
        // Pressing Start again resumes at a time scale of 1.
        Assert.Equal(1f, Time.timeScale);

        Typed.Run(game, output, "press Start", "wait 0.5", "click ResumeButton", "wait 1");
        Assert.Equal(GameState.Running, GameManager.instance.gameState);
        string menu = Typed.Run(game, output, "press Start", "wait 0.5", "click QuitToMenuButton", "wait 3", "show");
        Assert.Contains("menu MainMenu > PlayButton", menu);
        // Quitting to the menu empties the lists of players and projectiles.
        Assert.Empty(PlayerController.Players);
        Assert.Empty(ProjectileController.Projectiles);
    }

    [Fact]
    public void GameJoltSignInIsRefusedAndTheMenuComesBack()
    {
        Scores.Clear();
        Scores.Add(7, "7", "Bo", 290481);
        Commands game = new Commands(output, false);
        string screen = Typed.Run(game, output, "wait 4", "click GameJoltButton", "wait 0.5", "show");
        // The refused sign-in shows an error, keeps the main menu and leaves the button's text and
        // the current user unchanged.
        Assert.Contains("Sign-in failed", screen);
        Assert.Contains("menu MainMenu >", screen);
        Assert.Contains("GameJoltButton: GameJolt", screen);
        Assert.Null(GameJolt.API.Manager.Instance.CurrentUser);
        // After signing out, the leaderboard still lists the stored entry.
        Assert.Contains("Bo - 7", Typed.Run(game, output, "click SignOutButton", "wait 0.3", "click LeaderboardsButton"));
    }

    [Fact]
    public void ScoreIsDamageBalanceTimesAccuracyFlooredAtHalfAndNeverNegative()
    {
        PlayerStats stats = new GameObject("Stats").AddComponent<PlayerStats>();
        stats.damageDealt = 200;
        stats.damageTakenEnemiesOnly = 50;
        stats.shotsFired = 10;
        stats.shotsMissed = 3;
        // The damage balance is 200 - 50 = 150 and the accuracy is 7 / 10 = 0.7, so 150 × 0.7 =
        // 105.
        Assert.Equal(105, stats.score);
        stats.shotsMissed = 7;
        // The accuracy of 3 / 10 = 0.3 is raised to the floor of 0.5, so 150 × 0.5 = 75.
        Assert.Equal(75, stats.score);
        stats.damageTakenEnemiesOnly = 300;
        // A balance of 200 - 300 is negative, so the score becomes 0.
        Assert.Equal(0, stats.score);
    }

    [Fact]
    public void PauseIsRefusedWithoutALivePlayerWhileFadingOrTransitioning()
    {
        PlayTests.StartedGame(output);
        GameManager.instance.gameState = GameState.Transitioning;
        // Each refused pause leaves the state as it was: while transitioning, while fading, and
        // with a dead player.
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
