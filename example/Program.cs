using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then reads commands from standard input until it ends.
/// Options: --prefs FILE (default prefs.json), --seed N, --link URL.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string prefs = "prefs.json";
        int seed = 1;
        string link = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--prefs": prefs = args[i + 1]; break;
                case "--seed": seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                case "--link": link = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }

        Driver driver = Start(prefs, seed, link, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            driver.Run(line);
        }
    }

    /// <summary>
    /// A fresh engine with the given preferences file, seed and app link, the scene built on it,
    /// and its first frame run.
    /// </summary>
    public static Driver Start(string prefs, int seed, string link, System.IO.TextWriter output)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = System.IO.Path.GetFullPath(prefs);
        UnityEngine.Random.InitState(seed);
        Facebook.Unity.FB.LinkUrl = link;
        var driver = new Driver(Scene.Build(), output);
        driver.Frame();
        return driver;
    }
}
