using System;
using System.IO;

/// <summary>
/// The start: builds the scenes, loads "Intro" and runs an input script.
/// Usage: play SCRIPT [SEED] (SCRIPT "-" reads standard input).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: play SCRIPT [SEED]   (SCRIPT - reads standard input)");
            return 2;
        }
        var text = args[0] == "-" ? Console.In.ReadToEnd() : File.ReadAllText(args[0]);
        if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
        Scenes.Start();
        new Script(Console.Out).Run(text);
        return 0;
    }
}
