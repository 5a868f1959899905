// The start, standing in for the game's part: it loads the lobby (a small input for the engine stand-in, not the
// game's scenario format), takes Name=Value arguments as map variables, runs RMScript.Main() and prints what it built.
using System;
using System.IO;
using System.Linq;

public static class Program
{
    public static void Main(string[] args)
    {
        string szLobby = args.FirstOrDefault(a => !a.Contains('=')) ?? Path.Combine(AppContext.BaseDirectory, "stubs", "Tigris.lobby");
        var map = new RMScript();
        map.LoadLobby(File.ReadAllLines(szLobby));
        foreach (string szArg in args.Where(a => a.Contains('=')))
        {
            map.Variables[szArg.Substring(0, szArg.IndexOf('='))] = szArg.Substring(szArg.IndexOf('=') + 1);
        }

        map.Main();

        map.Calls.ForEach(c => Console.WriteLine("Engine: " + c));
        map.InfoLines.ForEach(i => Console.WriteLine("Info: " + i));
        map.Armies.ForEach(a => Console.WriteLine("Army " + a.Name + " of player " + a.Player + (a.Units.Count > 0 ? ", units " + string.Join(", ", a.Units) : "")));
        foreach (var trigger in map.Triggers)
        {
            Console.WriteLine("Trigger " + trigger.Name + (trigger.Active ? " active" : " inactive") + (trigger.RunImmediately ? ", run immediately" : "")
                + (trigger.Loop ? ", loop" : "") + ", priority " + trigger.Priority);
            trigger.Conditions.ForEach(c => Console.WriteLine("    if " + c));
            trigger.Effects.ForEach(e => Console.WriteLine("    do " + e));
        }
        Console.WriteLine("Status: " + map.StatusText);
    }
}
