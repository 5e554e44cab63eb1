// Test helpers: a fresh engine and folders for each test, frames through the engine stand-in's loop,
// and bundles written in the stand-in's format (a zip per bundle, listed in _assets.bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Env
{
    public static string Root;
    public static readonly List<string> Logs = new List<string>();
    static readonly List<TTAssetAB> assets = new List<TTAssetAB>();
    static bool hooked;

    // Destroys every object, points the Application paths at a new temp folder and starts a new log.
    public static string Fresh()
    {
        EngineLoop.Reset();
        TinyTeam.Debuger.TTDebuger.EnableLog = true; // TTUpgrade turns it off for the rest of a run
        if (!hooked) { Application.logMessageReceived += (msg, stack, type) => { lock (Logs) Logs.Add(type + ": " + msg); }; hooked = true; }
        lock (Logs) Logs.Clear();
        assets.Clear();
        Root = Path.Combine(Path.GetTempPath(), "tt-" + Guid.NewGuid().ToString("N"));
        Application.platform = RuntimePlatform.WindowsPlayer;
        Application.dataPath = Path.Combine(Root, "Data");
        Application.persistentDataPath = Path.Combine(Root, "Persistent");
        Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
        Directory.CreateDirectory(Application.dataPath + "/AssetBundles");
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.streamingAssetsPath);
        return Root;
    }

    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static void Frames(int count, float delta = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Tick(delta);
    }

    // Runs frames (in real time too, for worker threads) until the condition holds or the seconds pass.
    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            EngineLoop.Tick(0.02f);
            Thread.Sleep(5);
        }
        return true;
    }

    public static bool Logged(string part)
    {
        lock (Logs) return Logs.Exists(l => l.Contains(part));
    }

    // Writes bundle <ab>.ab (entries: asset name with extension -> content) into StreamingAssets, or the
    // AssetBundles folder when stream is false, and lists it in _assets.bytes with its dependencies.
    public static void Bundle(string ab, string[] dep, bool stream, params KeyValuePair<string, byte[]>[] entries)
    {
        string dir = stream ? Application.streamingAssetsPath : Application.dataPath + "/AssetBundles";
        using (ZipArchive zip = ZipFile.Open(dir + "/" + ab + ".ab", ZipArchiveMode.Create))
            foreach (var e in entries)
                using (Stream s = zip.CreateEntry(e.Key).Open()) s.Write(e.Value, 0, e.Value.Length);
        assets.Add(new TTAssetAB(ab, 0, 0, dep ?? new string[0]) { stream = stream });
        EasySerializer.SerializeObjectToFile(assets, Application.dataPath + "/AssetBundles/_assets.bytes");
    }

    public static KeyValuePair<string, byte[]> Entry(string name, string text) => new KeyValuePair<string, byte[]>(name, Encoding.UTF8.GetBytes(text));

    // A Lua or config text as the loaders read it from a bundle: EncryptLua applied.
    public static KeyValuePair<string, byte[]> Script(string name, string text) => new KeyValuePair<string, byte[]>(name, TTLoadHelp.EncryptLua(Encoding.UTF8.GetBytes(text)));
}
