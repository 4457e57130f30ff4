using System;
using System.Globalization;

/// <summary>
/// The host: builds the game scene (or, with "editor", the level editor's scene) and runs frames
/// from typed commands, one a line, until quit or the end of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool editor = Array.IndexOf(args, "editor") >= 0;
        int quality = Array.IndexOf(args, "--quality");
        if (quality >= 0 && quality + 1 < args.Length)
            UnityEngine.QualitySettings.SetQualityLevel(int.Parse(args[quality + 1], CultureInfo.InvariantCulture));

        // Seeded from the clock, as Unity does at each launch, unless --seed N asks for a repeatable run.
        int seed = Array.IndexOf(args, "--seed");
        seed = seed >= 0 && seed + 1 < args.Length ? int.Parse(args[seed + 1], CultureInfo.InvariantCulture) : Environment.TickCount;
        Commands commands = new Commands(Console.Out, editor, seed);
        string line;
        while (!UnityEngine.EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (!commands.Execute(line)) break;
        }
        return 0;
    }
}
