/*
 * Drives the main menu through Commands, where Typed.Run feeds typed lines such as wait, press,
 * hover and click and returns the printed screen. The tests search that text for the selected
 * button, labels and state. Each test first waits 4 seconds so the menu has finished gliding in,
 * and one StringWriter collects the output of every run in a test. Quitting is tested in a
 * separate process that runs Start.dll.
 */
using System.Diagnostics;
using System.IO;
using FMODUnity;
using GameJolt.API;
using Xunit;

// The main menu, its panels and the way out, through the scene the start builds.
public class MainMenuTests
{
    readonly StringWriter output = new StringWriter();


    [Fact]
    public void MenuGlidesInWithMusicScoresAndMovesItsSelection()
    {
        Scores.Clear();
        // The leaderboard line shows this entry's name and its score string in colour.
        Scores.Add(120, "120", "Ana", 290481);
        Commands game = new Commands(output, false);
        string screen = Typed.Run(game, output, "wait 4", "show");
        Assert.Contains("PlayButton: Play", screen);
        Assert.Contains("Leaderboards: Ana - <color=#DD900A>120</color>", screen);
        Assert.Contains("menu MainMenu > PlayButton", screen);
        Assert.Contains("state MenuScreen", screen);
        Assert.Contains(RuntimeManager.Instances, sound => sound.Path == "event:/Music/Menu" && sound.Playing);

        Assert.Contains("menu MainMenu > OptionsButton", Typed.Run(game, output, "press DownButton", "show"));
        Assert.Contains("menu MainMenu > CreditsButton", Typed.Run(game, output, "hover CreditsButton", "show"));
        // Pressing Attack on the selected CreditsButton opens the credits panel.
        Assert.Contains("CreditsText: Made with", Typed.Run(game, output, "wait 0.3", "press Attack", "wait 0.5", "show"));

        // A menu with no button to move to stays where it is.
        new UnityEngine.GameObject("EmptyMenu").AddComponent<MenuController>().active = true;
        Assert.DoesNotContain("Exception", Typed.Run(game, output, "wait 0.3", "press UpButton", "wait 0.3", "press DownButton"));
    }

    [Fact]
    public void EachPanelOpensFromItsButtonAndBackReturnsToTheMenu()
    {
        Commands game = new Commands(output, false);
        Typed.Run(game, output, "wait 4");
        foreach (string panel in new[] { "Credits", "Options", "Customize" })
        {
            Assert.Contains("menu " + panel + "Menu > " + panel + "MenuBackButton", Typed.Run(game, output, "click " + panel + "Button", "wait 1", "show"));
            // Back is given 1.5 seconds to close the panel and bring the main menu back.
            string back = Typed.Run(game, output, "press Back", "wait 1.5", "show");
            Assert.Contains("menu MainMenu >", back);
            Assert.DoesNotContain(panel + "MenuBackButton: Back", back);
        }
    }

    [Fact]
    public void QuitButtonEndsTheProgram()
    {
        // Quitting ends the whole program, so it runs in a child process rather than in the test
        // host.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "Start.dll") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = System.AppContext.BaseDirectory };
        using (Process program = Process.Start(start))
        {
            program.StandardInput.Write("wait 4\nclick QuitButton\nshow\n");
            // Closing input ends the command stream, so the program is not left waiting for more
            // lines.
            program.StandardInput.Close();
            // Output is read to the end before waiting for exit, so a full output pipe cannot
            // block the child.
            string printed = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(30000));
            Assert.Equal(0, program.ExitCode);
            // No state line means the show after QuitButton never ran.
            Assert.DoesNotContain("state ", printed);
        }
    }
}
