// The start: the host's part that Unity would do. It builds the scene asked for, then reads typed lines,
// each turned into the device's input or a UI action and followed by one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each command runs, then exactly one frame follows, so a script sees every input change in the
/// frame right after it is typed.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame is a sixtieth of a second, so "wait 2" runs 2 / (1/60) = 120 frames.
    /// </summary>
    const float Frame = 1 / 60f;

    public static void Main(string[] args)
    {
        int scene = 0;
        var servers = new List<string>();
        // Options come in name and value pairs; the i + 1 < args.Length test skips a last name
        // that has no value instead of reading past the end.
        for (int i = 0; i + 1 < args.Length; i += 2)
            switch (args[i])
            {
                case "--scene": scene = int.Parse(args[i + 1]); break;
                case "--server": servers.Add(args[i + 1]); break;
                case "--assets": Application.streamingAssetsPath = args[i + 1]; break;
                case "--length": Scenes.length = Number(args[i + 1]); break;
                default: throw new ArgumentException("Unknown option " + args[i]);
            }
        // Without any --server option the default list in Scenes stays as it is.
        if (servers.Count > 0)
            Scenes.servers = servers.ToArray();
        // Files extracted from the OBB are written under this folder, so it must exist before any
        // scene runs.
        Directory.CreateDirectory(Application.persistentDataPath);
        Scenes.Register();
        // Load only builds the objects; the Step after it sends their Awake, OnEnable and Start,
        // so the scene is live before the first line is read.
        EngineLoop.Load(scene);
        EngineLoop.Step(Frame);
        string line;
        // The loop, and with it the program, ends when the input ends.
        while ((line = Console.ReadLine()) != null)
            Type(line);
    }

    /// <summary>Does what a typed line says, then runs one frame; a tap lasts that frame.</summary>
    public static void Type(string line)
    {
        try
        {
            // Runs of spaces give no empty words, so a blank line yields an empty array.
            Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e)
        {
            // The "click" command calls through reflection, which wraps an error in a
            // TargetInvocationException, so the inner message is the one printed.
            Console.WriteLine("Can't do \"" + line + "\": " + (e.InnerException ?? e).Message);
        }
        // The frame runs even after a failed command; the tap input is cleared only after this
        // frame, so scripts see a tap for exactly one frame.
        EngineLoop.Step(Frame);
        Input.touches = new Touch[0];
        Input.buttons.Clear();
        OVRInput.down.Clear();
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Command(string[] words)
    {
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // The frame count is truncated: "wait 1" gives 60 frames, "wait 0.01" none. The 16
                // ms sleep keeps real time, which network requests and realtimeSinceStartup
                // follow, close to the frames' time.
                for (int frames = (int)(Number(words[1]) / Frame); frames > 0; frames--)
                {
                    EngineLoop.Step(Frame);
                    Thread.Sleep(16);
                }
                break;
            case "orientation":
                // The word must match an enum member, such as LandscapeLeft, with its case.
                Input.deviceOrientation = Enum.Parse<DeviceOrientation>(words[1]);
                break;
            case "tap":
                Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
                Input.buttons.UnionWith(new[] { "Fire1", "GearVR_Tap" });
                OVRInput.down.Add(OVRInput.Button.One);
                break;
            case "gyro":
                // The four numbers are x, y, z and w, in that order.
                Input.gyro.attitude = new Quaternion(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "look":
                // The angles are Euler angles in degrees, relative to the camera's parent.
                Camera.main.transform.localRotation = Quaternion.Euler(Number(words[1]), Number(words[2]), Number(words[3]));
                break;
            case "drag":
                // With no active timeline this is null, and the next line throws; Type reports the
                // error.
                var timeline = UnityEngine.Object.FindObjectOfType<MediaPlayerTimeline>();
                // Grab, set and release come in the order a finger gives them, so the timeline
                // sees a finished drag.
                timeline.sliderGrabbed();
                timeline.videoPosition.value = Number(words[1]);
                timeline.sliderReleased();
                break;
            case "click":
                var name = words[1].Split('.');
                // The word is written as Class.Method; the class is looked up in the scripts'
                // assembly, and a name that is not found throws.
                var type = typeof(MenuFlowHandler).Assembly.GetType(name[0], true);
                var method = type.GetMethod(name[1]);
                // Each word after the name becomes one argument converted to the type of the
                // method's first parameter, so "click Class.Method 3" passes 3; a method with no
                // parameters is called with no extra words.
                var argument = words.Skip(2).Select(w => Convert.ChangeType(w, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture));
                // The target is the first component of that type on an active object.
                method.Invoke(UnityEngine.Object.FindObjectOfType(type), argument.ToArray());
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("no such command");
        }
    }

    static void Show()
    {
        // Inactive objects, such as hidden panels, are left out.
        foreach (var o in EngineLoop.objects.Where(o => o.activeSelf))
        {
            var angles = o.transform.rotation.eulerAngles;
            var line = string.Format(CultureInfo.InvariantCulture, "{0}: rotation ({1:0.#}, {2:0.#}, {3:0.#})", o.name, angles.x, angles.y, angles.z);
            var text = o.GetComponent<Text>();
            if (text != null)
                line += ", text \"" + text.text + "\"";
            var player = o.GetComponent<MediaPlayer>();
            if (player != null)
                line += string.Format(CultureInfo.InvariantCulture, ", {0} at {1:0.00}s",
                    player.IsPlaying() ? "playing" : player.IsBuffering() ? "buffering" : player.IsPaused() ? "paused" : "not ready", player.GetCurrentTimeMs() / 1000);
            Console.WriteLine(line);
        }
    }
}
