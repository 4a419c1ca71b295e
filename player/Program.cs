/*
 * Starts either a ServiceStandIn on --port (port 0 unless given) or uses the address from --url.
 * It then builds and activates the app's scene and runs a loop until standard input closes. A
 * background task only reads console lines into a BlockingCollection. The main thread takes at
 * most one line per pass, runs it as a command and then advances one paced frame, so every scene
 * and engine call stays on the main thread. Commands find live scene objects by name, through Find
 * for inputs, dropdowns and toggles and through Press for buttons and handlers. Show prints the
 * active tree. A service started here is stopped after the last line has run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ArduinoBluetoothAPI;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using WebService;

/// <summary>
/// Does the engine's part: builds the app's scene, points MainUrl at the service stand-in (started
/// here, stopped at the end) or at --url, runs frames paced to the real clock, and takes a user's
/// actions and the rope's frames as typed lines until the end of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string url = Option(args, "--url", null);
        // The prefs path is made absolute against the current directory before it is printed and
        // used. It defaults to player-prefs.json.
        EngineHost.PlayerPrefsPath = System.IO.Path.GetFullPath(Option(args, "--prefs", "player-prefs.json"));
        WebApplication service = null;
        if (url == null)
        {
            // A --port value that is not a number makes int.Parse throw here, before any scene
            // exists.
            service = ServiceStandIn.Build(int.Parse(Option(args, "--port", "0")));
            service.StartAsync().Wait();
            // The address is read only after StartAsync has finished.
            url = ServiceStandIn.Address(service);
            Console.WriteLine("Service stand-in on " + url);
        }
        Console.WriteLine("PlayerPrefs in " + EngineHost.PlayerPrefsPath);

        // --local-test is a bare flag. Its presence anywhere in args turns it on.
        var scene = new AppScene(url, args.Contains("--local-test"));
        scene.Activate();
        // One frame runs right after activation, before any command is read.
        PacedFrame();

        var lines = new BlockingCollection<string>();
        Task.Run(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            // ReadLine returns null at the end of input. Marking adding complete then lets
            // IsCompleted turn true once the queue is empty.
            lines.CompleteAdding();
        });
        // IsCompleted needs both completed adding and an empty queue, so every line already queued
        // still runs before the loop ends.
        while (!lines.IsCompleted)
        {
            string line;
            // TryTake without a timeout returns at once, so frames keep running while no input is
            // waiting, and at most one command runs per frame.
            if (lines.TryTake(out line))
            {
                Run(line.Trim());
            }
            PacedFrame();
        }
        if (service != null)
        {
            service.StopAsync().Wait();
        }
        return 0;
    }

    /// <summary>
    /// _nextFrame is the target time, in seconds on _clock, for the end of the next frame. It
    /// starts at 0.
    /// </summary>
    static readonly Stopwatch _clock = Stopwatch.StartNew();
    static double _nextFrame;

    static void PacedFrame()
    {
        EngineHost.Frame();
        _nextFrame += EngineHost.FrameStep;
        // For example, with a step of 0.02 s, if the target becomes 0.02 s and the clock reads
        // 0.015 s, the thread sleeps 0.005 s.
        double ahead = _nextFrame - _clock.Elapsed.TotalSeconds;
        if (ahead > 0)
        {
            Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        else
        {
            // When frames fall behind, the schedule restarts from now instead of running a burst
            // of frames to catch up.
            _nextFrame = _clock.Elapsed.TotalSeconds;
        }
    }

    static string Option(string[] args, string name, string fallback)
    {
        int index = Array.IndexOf(args, name);
        // The value is the word after the first occurrence of the name. A name missing from args,
        // or given as the last word, yields the fallback.
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : fallback;
    }

    static void Run(string line)
    {
        // Blank lines and lines starting with # are skipped without being echoed.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line);
        // Runs of spaces collapse. For "type Nick  a  b", rest is "a b".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : "";
        // Any failure is printed and the loop goes on. That includes a missing word, which throws
        // on the index.
        try
        {
            switch (words[0])
            {
                case "type":
                    Find<InputField>(words[1]).text = rest;
                    break;
                case "choose":
                    Dropdown dropdown = Find<Dropdown>(words[1]);
                    // The option is matched by its exact text.
                    dropdown.value = dropdown.options.FindIndex(option => option.text == rest);
                    break;
                case "toggle":
                    // This command only switches a toggle on. None switches one off.
                    Find<Toggle>(words[1]).isOn = true;
                    break;
                case "press":
                    Press(words[1], words.Skip(2).ToArray());
                    break;
                case "pick":
                    // "pick cancel" answers null. Any other answer is everything after "pick " in
                    // the trimmed line, so spaces inside a path are kept, unlike in rest.
                    NativeFilePicker.HostAnswer(words[1] == "cancel" ? null : line.Substring(5).Trim());
                    break;
                case "nearby":
                    // The command replaces the nearby list. Words after the command are taken in
                    // name and address pairs, and an odd word left at the end is ignored. "nearby
                    // JumpRope A1 Sport B2" gives two devices.
                    BluetoothStandIn.Nearby.Clear();
                    for (int i = 1; i + 1 < words.Length; i += 2)
                    {
                        BluetoothStandIn.Nearby.Add(new BluetoothDevice(words[i], words[i + 1]));
                    }
                    break;
                case "rope":
                    // Each word is parsed as one hex byte, such as "03" or "ff". A "0x" prefix
                    // fails to parse, and a value above ff overflows a byte and throws.
                    BluetoothStandIn.Send(words.Skip(1).Select(hex => byte.Parse(hex, NumberStyles.HexNumber)).ToArray());
                    break;
                case "nobluetooth":
                    BluetoothStandIn.HasBluetooth = false;
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same in every locale. No command
                    // is taken while the wait runs.
                    double until = _clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
                    while (_clock.Elapsed.TotalSeconds < until)
                    {
                        PacedFrame();
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("cannot do that: " + e.Message);
        }
    }

    /// <summary>
    /// An active component of that type on the object of that name.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        // The result is the first active object of that name that has a T. Unity's bool conversion
        // on the component skips objects without one, and if none is found the method throws.
        T found = EngineHost.AllObjects().Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(component => component);
        if (!found)
        {
            throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
        }
        return found;
    }

    /// <summary>
    /// What the scene's button would call: an active button of that name or showing that text (a
    /// list item), GameMode's public handler of that name, or Object.Method of a named panel.
    /// </summary>
    static void Press(string name, string[] arguments)
    {
        // A button matches on its object's name or on the exact text of any Text below it, so a
        // device list item can be pressed by the device name it shows. The first match in
        // AllObjects order wins.
        Button button = EngineHost.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Button>())
            .FirstOrDefault(b => b && (b.name == name || b.GetComponentsInChildren<Text>().Any(text => text.text == name)));
        if (button)
        {
            button.onClick.Invoke();
            return;
        }
        Component target = GameMode.Instance;
        string method = name;
        int dot = name.IndexOf('.');
        if (dot > 0)
        {
            // For "Panel.Method", the name before the first dot picks active objects, and the
            // first MonoBehaviour on them with a public method of that name becomes the target.
            target = EngineHost.AllObjects().Where(go => go.name == name.Substring(0, dot) && go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().GetMethod(name.Substring(dot + 1)) != null);
            method = name.Substring(dot + 1);
        }
        // When no object matched, target is null, the handler stays null and the throw below
        // reports the name.
        MethodInfo handler = target ? target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance) : null;
        if (handler == null)
        {
            throw new ArgumentException("no button or handler named " + name);
        }
        // A handler with parameters is given all remaining words joined by spaces as one string. A
        // handler that does not take exactly one string parameter makes Invoke throw, and Run
        // prints that.
        handler.Invoke(target, handler.GetParameters().Length == 0 ? null : new object[] { string.Join(" ", arguments) });
    }

    /// <summary>
    /// Every active object with its text, input or toggle state, indented by depth.
    /// </summary>
    static void Show()
    {
        // Only top-level objects that are active start a listing.
        foreach (GameObject root in EngineHost.AllObjects().Where(go => go.transform.parent == null && go.activeInHierarchy))
        {
            Show(root.transform, 0);
        }
    }

    static void Show(Transform transform, int depth)
    {
        var state = new List<string>();
        Text text = transform.GetComponent<Text>();
        InputField input = transform.GetComponent<InputField>();
        Toggle toggle = transform.GetComponent<Toggle>();
        RawImage image = transform.GetComponent<RawImage>();
        Lean.Localization.LeanLocalization localization = transform.GetComponent<Lean.Localization.LeanLocalization>();
        if (text)
        {
            state.Add("\"" + text.text + "\"");
        }
        if (input)
        {
            state.Add("[" + input.text + "]");
        }
        if (toggle)
        {
            state.Add(toggle.isOn ? "(on)" : "(off)");
        }
        if (image && image.texture)
        {
            state.Add(image.texture.width + "x" + image.texture.height + " image");
        }
        if (localization)
        {
            state.Add("language " + localization.CurrentLanguage);
        }
        // Each line is the name indented two spaces per level, then any state. For example, a Text
        // at depth 2 prints as four spaces, then TextTodayCount: "12".
        Console.WriteLine(new string(' ', depth * 2) + transform.name + (state.Count > 0 ? ": " + string.Join(" ", state) : ""));
        foreach (Transform child in transform)
        {
            // activeSelf is enough here, because the recursion only enters children of objects
            // already printed as active.
            if (child.gameObject.activeSelf)
            {
                Show(child, depth + 1);
            }
        }
    }
}
