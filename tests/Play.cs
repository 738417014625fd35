using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene on fresh preferences, built and run by the start's own builder and driver, with
/// everything it prints captured.
/// </summary>
public sealed class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    int read;

    public Driver Driver { get; }
    public Scene Scene { get { return Driver.Scene; } }

    /// <param name="prefsJson">Preferences the player already has, as the prefs file holds them.</param>
    public Play(string prefsJson = null, string link = null, int seed = 1)
    {
        if (prefsJson != null)
        {
            File.WriteAllText(prefs, prefsJson);
        }
        Console.SetOut(output);
        Driver = Program.Start(prefs, seed, link, output);
    }

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    public string Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Driver.Run(command);
        }
        return Fresh();
    }

    /// <summary>
    /// Everything printed since the last call.
    /// </summary>
    public string Fresh()
    {
        string all = output.ToString();
        string fresh = all.Substring(read);
        read = all.Length;
        return fresh;
    }

    public string All { get { return output.ToString(); } }

    public string PrefsFile { get { return File.Exists(prefs) ? File.ReadAllText(prefs) : string.Empty; } }

    public void Dispose()
    {
        Console.SetOut(console);
        UnityEngine.PlayerPrefs.FilePath = null;
        File.Delete(prefs);
    }
}
