// The example host: runs scene 0 frame by frame and feeds it the commands typed on standard input, one per line.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene0.Start();
        EngineHost.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ');
            string rest = line.Trim().Length > w[0].Length ? line.Trim().Substring(w[0].Length + 1) : "";
            switch (w[0])
            {
                case "frames": EngineHost.Frames(int.Parse(w[1])); continue;
                case "click": UICamera.Click(Find(rest)); break;
                case "press": UICamera.Press(Find(rest), true); break;
                case "release": UICamera.Press(Find(rest), false); break;
                case "drag": UICamera.Drag(Find(w[1]), new Vector2(float.Parse(w[2]), float.Parse(w[3]))); break;
                case "key": EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), w[2] == "down"); break;
                case "type": EngineHost.TypeText(rest); break;
                case "button": EngineHost.PressButton(rest); break;
                case "tree": Tree(rest); continue;
                case "quit": EngineHost.Quit(); return;
                case "": continue;
                default: Console.WriteLine("unknown command: " + w[0]); continue;
            }
            EngineHost.Frame();
        }
        EngineHost.Quit();
    }

    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            Console.WriteLine("not found: " + path);
        }
        return go;
    }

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
