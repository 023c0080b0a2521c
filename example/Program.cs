// The host: plays the engine player's part for the game. It sets the screen and the PlayerPrefs file, builds
// the scene, runs frames at 1/30 s and reads one command a line from standard input:
//   tap NAME | tap X Y | key escape | wait SECONDS | pause | resume | show | quit
// It prints what the game logs as it happens, and ends on quit, end of input or Application.Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string prefs = "game.prefs";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--prefs")
            {
                prefs = args[i + 1];
            }
        }

        Player.SetScreen(1280, 800, 160);
        PlayerPrefs.UseFile(prefs);
        SceneBuilder.Build();
        Player.Step();

        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "tap":
                    Tap(words.Skip(1).ToArray());
                    Player.Step();
                    break;
                case "key":
                    if (words.Length > 1 && words[1] == "escape")
                    {
                        Player.PressKey(KeyCode.Escape);
                        Player.Step();
                    }
                    else
                    {
                        Console.WriteLine("unknown key; try: key escape");
                    }
                    break;
                case "wait":
                    float seconds;
                    if (words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        for (int frame = 0; frame < Math.Round(seconds / Player.FrameTime) && !Player.QuitRequested; frame++)
                        {
                            Player.Step();
                        }
                    }
                    else
                    {
                        Console.WriteLine("usage: wait SECONDS");
                    }
                    break;
                case "pause":
                    Player.ApplicationPause(true);
                    Player.Step();
                    break;
                case "resume":
                    Player.ApplicationPause(false);
                    Player.Step();
                    break;
                case "show":
                    Console.Write(Player.Dump());
                    Console.WriteLine("ad banner: " + (AdMobAndroid.IsBannerShown ? "shown" : "none"));
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("commands: tap NAME | tap X Y | key escape | wait SECONDS | pause | resume | show | quit");
                    break;
            }
        }
        return 0;
    }

    /// <summary>Taps a screen point, or the first active tappable object on screen whose name starts with the words:
    /// a part of one that nothing covers where there is one, as a user taps what they can reach, else its centre.</summary>
    static void Tap(string[] words)
    {
        float x, y;
        if (words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            TapAt(x, y);
            return;
        }
        string name = string.Join(" ", words);
        GameObject[] targets = Player.Tappable().Where(g => g.name.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToArray();
        var points = targets.SelectMany(t => Parts(t).Where(p => HitAt(p) == t).Select(p => (t, p)))
            .Concat(targets.Select(t => (t, Camera.main.WorldToScreenPoint(t.transform.position))));
        foreach (var (target, point) in points)
        {
            if (point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "tap {0} at ({1:0}, {2:0})", target.name, point.x, point.y));
                TapAt(point.x, point.y);
                return;
            }
        }
        Console.WriteLine("nothing to tap: " + name);
    }

    /// <summary>The screen points of the object's centre and of four points near the corners of its box.</summary>
    static IEnumerable<Vector3> Parts(GameObject target)
    {
        Vector3 size = Vector3.Scale(target.transform.lossyScale, target.GetComponent<BoxCollider>().size) * 0.4f;
        foreach (Vector2 corner in new[] { Vector2.zero, new Vector2(-1, -1), new Vector2(1, -1), new Vector2(-1, 1), new Vector2(1, 1) })
        {
            yield return Camera.main.WorldToScreenPoint(target.transform.position + new Vector3(corner.x * size.x, corner.y * size.y, 0));
        }
    }

    static GameObject HitAt(Vector3 point)
    {
        RaycastHit hit;
        return Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit) ? hit.collider.gameObject : null;
    }

    /// <summary>As in the engine, an exception in the game's input handling is logged and play goes on.</summary>
    static void TapAt(float x, float y)
    {
        try
        {
            FingerGestures.Tap(new Vector2(x, y));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
}
