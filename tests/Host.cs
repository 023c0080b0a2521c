using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example host as a user would: a child process fed a script, with its own PlayerPrefs file.</summary>
static class Host
{
    public static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
    }

    public static string Run(string prefs, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        start.ArgumentList.Add("--prefs");
        start.ArgumentList.Add(prefs);
        using (Process process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            try
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
            }
            catch (IOException)
            {
                // the game quit before reading all of the script
            }
            Assert.True(process.WaitForExit(120000), "the host did not end");
            return output.Result;
        }
    }

    /// <summary>The Settings XML that the game saved in the PlayerPrefs file.</summary>
    public static XElement Settings(string prefs)
    {
        var values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(prefs));
        return XDocument.Parse(values["Settings"]).Root;
    }

    public static void WriteSettings(string prefs, XElement settings)
    {
        File.WriteAllText(prefs, JsonSerializer.Serialize(new Dictionary<string, string> { { "Settings", settings.ToString() } }));
    }

    /// <summary>What each `show` in the output printed, in order.</summary>
    public static List<string[]> Shows(string output)
    {
        string[] lines = output.Split('\n');
        var shows = new List<string[]>();
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].StartsWith("> show"))
            {
                shows.Add(lines.Skip(i + 1).TakeWhile(l => !l.StartsWith("> ")).ToArray());
            }
        }
        return shows;
    }

    public static bool Has(string[] show, string start, string part = "")
    {
        return show.Any(l => l.TrimStart().StartsWith(start) && l.Contains(part));
    }

    /// <summary>Taps every kind of insect again and again, so a stage is won or the endless timer runs.</summary>
    public static IEnumerable<string> SwatFor(float seconds, params string[] kinds)
    {
        for (int i = 0; i < seconds / 0.2f; i++)
        {
            foreach (string kind in kinds)
            {
                yield return "tap " + kind;
            }
            yield return "wait 0.2";
        }
    }
}

/// <summary>One scene for the in-process tests: the engine stand-in holds one world per process.</summary>
static class Scene
{
    static SceneReferences scene;

    public static SceneReferences Get()
    {
        if (scene == null)
        {
            Player.Log = TextWriter.Null;
            Player.SetScreen(1280, 800, 160);
            scene = SceneBuilder.Build();
            Player.Step();
        }
        return scene;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Player.FrameTime); i++)
        {
            Player.Step();
        }
    }
}
