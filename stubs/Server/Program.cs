// Stand-in for the game's online server: console host of GameServer on 127.0.0.1:8080.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        string dataDir = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Data");
        GameServer server = new GameServer(dataDir);
        server.Start();
        Console.WriteLine("Game server listening on http://127.0.0.1:8080/ (data: " + Path.GetFullPath(dataDir) + ")");
        while (Console.In.ReadLine() != null)
        {
        }
        server.Stop();
    }
}
