using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a fresh world and plays it through the example host, as a player would.
/// </summary>
static class host
{
    static StringWriter output;

    public static string Output { get { return output.ToString(); } }

    /// <summary>
    /// A fresh world and a new start of the game: stages 1..cleared saved as cleared, saved as
    /// the stage file if given, the stage server at url (none listening by default); then the title
    /// screen.
    /// </summary>
    public static void Begin(string url = null, string saved = null, int cleared = 0)
    {
        Engine.FreshWorld();
        Console.SetOut(output = new StringWriter());
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        if (saved != null) File.WriteAllText(SavedFile, saved);
        for (int i = 1; i <= cleared; i++) PlayerPrefs.SetInt("stage" + i, 1);
        GameConfig.URL = url ?? "http://localhost:" + FreePort() + "/StageInfoRes.json";
        mian_ani.SB = true;
        stage.reset_times = stage.undo_times = stage.hint_times = 0;
        example.Start();
        Frames();
    }

    public static string SavedFile { get { return Path.Combine(Application.persistentDataPath, "StageInfoRes.json"); } }

    /// <summary>
    /// Applies each line as the host does, with its frames.
    /// </summary>
    public static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            example.Apply(line);
            Frames();
        }
    }

    static void Frames()
    {
        do Engine.Frame(); while (example.wait-- > 0);
        example.wait = 0;
    }

    /// <summary>
    /// Runs frames until the title screen's stage download has ended.
    /// </summary>
    public static main_menu Loaded()
    {
        main_menu menu = main_menu.main.GetComponent<main_menu>();
        while (menu.serverInfoRes == null)
        {
            Thread.Sleep(5);
            Engine.Frame();
        }
        return menu;
    }

    /// <summary>
    /// The stage file that the example's export writes.
    /// </summary>
    public static string Exported()
    {
        Begin();
        string dir = Directory.CreateTempSubdirectory().FullName;
        Play("export " + dir);
        return File.ReadAllText(Path.Combine(dir, "StageInfoRes.json"));
    }

    /// <summary>
    /// Serves text once as the stage file from a loopback HttpListener; returns its URL.
    /// </summary>
    public static string Serve(string text)
    {
        string url = "http://localhost:" + FreePort() + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(() =>
        {
            HttpListenerContext context = listener.GetContext();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
            context.Response.Close();
            listener.Stop();
        }) { IsBackground = true }.Start();
        return url + "StageInfoRes.json";
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    /// <summary>
    /// Name, tag and rounded screen position.
    /// </summary>
    public static string Where(GameObject g)
    {
        return g.name + " " + g.tag + " " + Math.Round(g.transform.position.x) + "," + Math.Round(g.transform.position.y) + " " + g.transform.localScale.x;
    }

    public static string Cells() { return string.Join(" ", Find("counter").GetComponentsInChildren<SpriteRenderer>().Where(s => s.name == "slot").Select(s => s.tag)); }
}
