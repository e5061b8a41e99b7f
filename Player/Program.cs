// The example host: runs scene 0 frame by frame and feeds it the commands typed on standard input, one per line.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Runs one frame after the scene starts and before any input, then one more after each command
    /// that reaches the end of the switch. "frames N" runs its own N frames. Commands that end in
    /// continue add no frame: frames, tree, a blank line, an unknown command, a touch whose path is
    /// not found, an unknown key. End of input also quits the host.
    /// </summary>
    public static void Main()
    {
        Scene0.Start();
        EngineHost.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ');
            // rest is the trimmed line after the first word and one space, so "type hello world"
            // gives w[0] "type" and rest "hello world"; a single-word line gives an empty rest.
            string rest = line.Trim().Length > w[0].Length ? line.Trim().Substring(w[0].Length + 1) : "";
            switch (w[0])
            {
                case "frames": EngineHost.Frames(int.Parse(w[1])); continue;
                case "click":
                case "press":
                case "release":
                case "drag":
                    if (!Touch(w[0], rest))
                    {
                        continue;
                    }
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(w[1], out key))
                    {
                        Console.WriteLine("unknown key: " + w[1]);
                        continue;
                    }
                    // Any third word other than "down" counts as the key being released.
                    EngineHost.SetKey(key, w[2] == "down");
                    break;
                // Only "pause on" pauses; any other text, or none, unpauses.
                case "pause": EngineHost.Pause(rest == "on"); break;
                case "axis": EngineHost.SetAxis(w[1], float.Parse(w[2])); break;
                case "type": EngineHost.TypeText(rest); break;
                case "button": EngineHost.PressButton(rest); break;
                case "tree": Tree(rest); continue;
                // Returning here skips the Quit after the loop, so Quit runs exactly once on
                // either path.
                case "quit": EngineHost.Quit(); return;
                case "": continue;
                default: Console.WriteLine("unknown command: " + w[0]); continue;
            }
            EngineHost.Frame();
        }
        EngineHost.Quit();
    }

    /// <summary>click/press/release PATH, or drag PATH DX DY; false when PATH is not found.</summary>
    static bool Touch(string command, string rest)
    {
        string path = rest;
        Vector2 delta = Vector2.zero;
        if (command == "drag")
        {
            string[] d = rest.Split(' ');
            // The last two words are DX and DY, and the words before them are joined back with
            // spaces as the path, so paths may contain spaces: "drag Panel/Scroll View 0 -40"
            // gives path "Panel/Scroll View" and delta (0, -40).
            delta = new Vector2(float.Parse(d[d.Length - 2]), float.Parse(d[d.Length - 1]));
            path = string.Join(" ", d, 0, d.Length - 2);
        }
        GameObject go = Find(path);
        if (go == null)
        {
            return false;
        }
        switch (command)
        {
            case "click": UICamera.Click(go); break;
            case "press": UICamera.Press(go, true); break;
            case "release": UICamera.Press(go, false); break;
            // Only drag reaches default, since Main passes just the four touch commands here.
            default: UICamera.Drag(go, delta); break;
        }
        return true;
    }

    /// <summary>
    /// Reports a miss on the console and returns null; GameObject.Find only finds active objects.
    /// </summary>
    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            Console.WriteLine("not found: " + path);
        }
        return go;
    }

    /// <summary>
    /// With a path, prints that object's subtree; with none, prints every active root object
    /// returned by EngineHost.RootObjects.
    /// </summary>
    static void Tree(string path)
    {
        if (path.Length > 0)
        {
            GameObject go = Find(path);
            if (go != null)
            {
                Print(go.transform, "");
            }
            return;
        }
        foreach (GameObject go in EngineHost.RootObjects())
        {
            if (go.activeSelf)
            {
                Print(go.transform, "");
            }
        }
    }

    /// <summary>
    /// Each level adds two spaces of indent, and a label's text follows its name in quotes, e.g.
    /// "Root", "  Button", "    Label "OK"". Inactive children and their whole subtrees are
    /// skipped.
    /// </summary>
    static void Print(Transform t, string indent)
    {
        StringBuilder sb = new StringBuilder(indent + t.name);
        UILabel label = t.GetComponent<UILabel>();
        if (label != null)
        {
            sb.Append(" \"" + label.text + "\"");
        }
        Console.WriteLine(sb.ToString());
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf)
            {
                Print(child, indent + "  ");
            }
        }
    }
}
