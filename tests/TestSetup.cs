using System;
using System.IO;
using Xunit;

// The game keeps its state in statics, as Unity scripts do, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Types command lines into the game and returns what it printed, its log included.
/// </summary>
static class Typed
{
    public static string Run(Commands game, StringWriter output, params string[] lines)
    {
        output.GetStringBuilder().Clear();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (string line in lines) game.Execute(line);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
