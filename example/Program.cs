/*
 * Checks the two arguments and builds the scene with Scene.Build. It then turns each input line
 * into one Tap, Swipe or Wait on that scene, and prints the line followed by either an error or
 * the new screen state.
 */
using System;
using System.Globalization;
using System.Linq;

// Starts the level scene as a new player and plays it from commands typed on standard input:
//   dotnet run --project example -- color|fixed practise|arena
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || !new[] { "color", "fixed" }.Contains(args[0]) || !new[] { "practise", "arena" }.Contains(args[1]))
        {
            Console.WriteLine("usage: dotnet run --project example -- color|fixed practise|arena");
            return 1;
        }
        var scene = Scene.Build(args[0], args[1] == "practise");
        // One frame runs before the first printout, so that printout already shows the scene after
        // a Step.
        scene.Step();
        Console.WriteLine(scene.Buttons());
        Console.WriteLine(scene.Print());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting drops repeated spaces, and blank lines are skipped without an echo.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string error = null;
            if (words[0] == "tap" && words.Length == 2)
                error = scene.Tap(words[1]);
            else if (words[0] == "swipe" && (words.Length == 3 || words.Length == 4))
                error = scene.Swipe(words.Skip(1).ToArray());
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                scene.Wait(seconds);
            else
                error = "unknown command: " + line + " (tap NAME, swipe NAME NAME [NAME], wait SECONDS)";
            Console.WriteLine("> " + line);
            Console.WriteLine(error ?? scene.Print());
        }
        return 0;
    }
}
