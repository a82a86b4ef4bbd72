// The host: plays the engine's part for the game. It loads the Loading scene, runs the frames,
// turns each command line into keys, waits, typing or clicks, and prints every visible text that
// changed ("object name: text") and the scene's name when it changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow },
        { "right", KeyCode.RightArrow }, { "enter", KeyCode.Return }, { "menu", KeyCode.Menu },
        { "back", KeyCode.Escape }
    };

    readonly TextWriter output;
    readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
    string scene;

    public Host(TextWriter output)
    {
        this.output = output;
        Scenes.Register();
    }

    /// <summary>Loads the Loading scene and plays until it has opened the next one.</summary>
    public void Start()
    {
        Engine.Start("Loading");
        for (int i = 0; i < 300 && Engine.sceneName == "Loading" && !Engine.quit; i++)
        {
            Engine.Frame();
            Print();
        }
        Engine.Frame();
        Print();
    }

    /// <summary>Runs one command; false when the game has quit.</summary>
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return !Engine.quit;
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "hold":
                string[] parts = arg.Split(' ');
                Press(keys[parts[0]], float.Parse(parts[1]));
                break;
            case "wait":
                Wait(float.Parse(arg));
                break;
            case "sleep":
                // Real time passes for the server's answer and the ticket mall's timeout.
                Thread.Sleep((int)(float.Parse(arg) * 1000));
                Engine.Frame();
                break;
            case "type":
                if (InputField.focused != null)
                    InputField.focused.text = arg;
                Engine.Frame();
                break;
            case "click":
                // "click NAME VALUE" hands the value on, as the Android layer's messages do.
                string[] nameValue = arg.Split(' ', 2);
                GameObject target = GameObject.Find(nameValue[0]);
                if (target != null)
                    target.SendMessage("Click", nameValue.Length > 1 ? nameValue[1] : null);
                else
                    output.WriteLine("no object " + nameValue[0]);
                Engine.Frame();
                break;
            default:
                if (keys.ContainsKey(words[0]))
                    Press(keys[words[0]], 0);
                else
                    output.WriteLine("unknown command: " + words[0]);
                break;
        }
        Print();
        return !Engine.quit;
    }

    /// <summary>Key down in one frame, up after the held time (at least the next frame).</summary>
    public void Press(KeyCode key, float seconds)
    {
        Engine.Frame(new Event { type = EventType.KeyDown, keyCode = key });
        for (float t = Engine.frameTime; t < seconds && !Engine.quit; t += Engine.frameTime)
            Engine.Frame();
        if (!Engine.quit)
            Engine.Frame(new Event { type = EventType.KeyUp, keyCode = key });
    }

    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds && !Engine.quit; t += Engine.frameTime)
            Engine.Frame();
    }

    void Print()
    {
        if (Engine.sceneName != scene)
        {
            scene = Engine.sceneName;
            shown.Clear();
            output.WriteLine("[scene " + scene + "]");
        }
        foreach (Text gone in shown.Keys.Where(t => t == null).ToList())
            shown.Remove(gone);
        foreach (Text text in Engine.Find<Text>())
        {
            shown.TryGetValue(text, out string before);
            // A hidden text is forgotten, so that it is printed again when it shows again.
            if (!text.isActiveAndEnabled)
                shown.Remove(text);
            else if (text.text != (before ?? ""))
            {
                shown[text] = text.text;
                output.WriteLine(text.name + ": " + text.text.Replace("\n", "\\n"));
            }
        }
        output.Flush();
    }

    public static void Main(string[] args)
    {
        PlayerPrefs.path = args.Length > 0 ? args[0] : "game.prefs";
        var host = new Host(Console.Out);
        host.Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            host.Run(line);
    }
}
