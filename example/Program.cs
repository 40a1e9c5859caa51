// The example host: plays the phone's part. It starts the server stand-in on the address in
// AppConfig.json, registers what each scene holds, starts at scene "App" and runs the frame loop
// between the commands typed on standard input: click NAME, type NAME TEXT, wait SECONDS, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;

public static class Program
{
    /// <summary>The sounds the game plays by name, as the App scene's clips.</summary>
    static readonly string[] Sounds = { "main_bgm", "ev_conitinue_timer", "game_lose" };

    public static GameServer.Server StartServer()
    {
        var cfg = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "AppConfig.json")));
        var baseUrl = new Uri((string)cfg["BaseUrl"]);
        var server = new GameServer.Server(null);
        server.Start($"http://{baseUrl.Host}:{baseUrl.Port}/");
        return server;
    }

    public static void RegisterScenes()
    {
        Host.RegisterScene("App", () =>
        {
            var app = new GameObject("App").AddComponent<App>();
            app.gameSounds = new List<AudioClip>();
            foreach (string s in Sounds) app.gameSounds.Add(new AudioClip { name = s });
        });
        Host.RegisterScene("Lips", () => new GameObject("LipsScene").AddComponent<LipsScene>());
        Host.RegisterScene("Loading", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
        Host.RegisterScene("happyGame", () => { });
    }

    /// <summary>Runs one typed command; false ends the session.</summary>
    public static bool Execute(string line)
    {
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            case "quit": return false;
            case "show": Console.Write(Host.Show()); break;
            case "wait": Host.Run(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
            case "click": Host.Click(line.Trim().Substring(6).Trim()); Host.Run(0.1f); break;
            case "type": Host.Type(parts[1], parts.Length > 2 ? parts[2] : ""); Host.Run(0.1f); break;
            default: Console.WriteLine("[host] commands: click NAME, type NAME TEXT, wait SECONDS, show, quit"); break;
        }
        return true;
    }

    /// <summary>Starts the server stand-in and the game, and runs its first half second.</summary>
    public static GameServer.Server Boot()
    {
        GameServer.Server server = StartServer();
        RegisterScenes();
        Host.Start("App");
        Host.Run(0.5f);
        return server;
    }

    public static void Main()
    {
        GameServer.Server server = Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Execute(line)) break;
        }
        server.Stop();
    }
}
