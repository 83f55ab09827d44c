// The example host: plays the game on the stand-in engine as Unity's player would, feeds it the
// input read from standard input a line at a time and prints what is on screen after each line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    static void Main(string[] args)
    {
        // Numbers are parsed and printed with a dot whatever the machine's locale, so input such
        // as tilt=0.5 reads the same everywhere.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        // The first argument not starting with -- names the scene to start in, else Main; the
        // platform is set only after Play, because Play resets it to LinuxPlayer.
        Host.Play(args.FirstOrDefault(arg => !arg.StartsWith("--")) ?? Scenes.First);
        if (args.Contains("--android")) { Host.platform = RuntimePlatform.Android; }

        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            // [frames] then keys pressed in the first frame, axes held through the line, tilt, the pedals and Quit.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A leading all-digit word is a frame count, so "50 Gas=1" runs 50 frames; empty words
            // were already dropped by the split.
            bool counted = words.Length > 0 && words[0].All(char.IsDigit);
            // Looked up anew each line because a scene load replaces the kart; where there is
            // none, the pedal and Quit words do nothing.
            KartController player = GameObject.FindGameObjectWithTag("PlayerKart")?.GetComponent<KartController>();
            // Axes go back to 0 on each line, so an axis is held only for lines that name it.
            foreach (string axis in new[] { "Horizontal", "Fire1", "Jump" })
            {
                Host.SetAxis(axis, 0f);
            }
            foreach (string word in words.Skip(counted ? 1 : 0))
            {
                string[] pair = word.Split('=');
                float value = pair.Length > 1 ? float.Parse(pair[1]) : 0f;
                switch (pair[0])
                {
                    case "Quit": player?.QuitGame(); break;
                    case "tilt": Host.tilt = new Vector3(value, 0f, 0f); break;
                    case "Gas": if (value > 0f) { player?.SetGas(); } else { player?.ReleaseGas(); } break;
                    case "Brake": if (value > 0f) { player?.SetBrake(); } else { player?.ReleaseBrake(); } break;
                    default:
                        // Any other name=value sets an axis, such as Horizontal=-1; a bare word
                        // must name a KeyCode, such as Return, or Enum.Parse throws.
                        if (pair.Length > 1) { Host.SetAxis(pair[0], value); }
                        else { Host.PressKey(Enum.Parse<KeyCode>(word)); }
                        break;
                }
            }
            for (int i = 0, frames = counted ? int.Parse(words[0]) : 1; i < frames && !Host.HasQuit; i++)
            {
                Host.Frame();
            }
            Show();
        }
    }

    static void Show()
    {
        string texts = string.Join(" ", Object.FindObjectsOfType(typeof(Text)).Select(item => "\"" + ((Text)item).text + "\""));
        Console.WriteLine($"{Application.loadedLevelName} at {Time.time:F2} s: text {texts}, camera at {Camera.main?.transform.position}");
        // Each kart is read for its Rigidbody and TransmissionController, which Scenes.Vehicle
        // adds to every kart.
        Console.WriteLine(string.Join(" | ", Object.FindObjectsOfType(typeof(KartController)).Cast<KartController>().Select(kart =>
            $"{kart.name} at {kart.transform.position} speed {kart.GetComponent<Rigidbody>().velocity.magnitude:F1}"
            + $" gear {kart.GetComponent<TransmissionController>().Gear} waypoint {kart.CurrentWaypointId}"
            + (kart.InWater ? " InWater" : "") + (kart.InGravel ? " InGravel" : "") + (kart.Spinning ? " Spinning" : ""))));
    }
}
