/*
 * Starts the game through Player.Setup with a StreamingAssets folder and an optional local Server,
 * then watches logs, files and tip objects for first release, bundle update, upgrade errors and
 * error reporting. Data writes a bundle, its asset list and a version the way the build ships
 * them, and VersionOnServer with a test_<asset> folder gives the server a newer state to download.
 * The server field and the static error ignore list are cleaned in Dispose after each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

// Start, upgrade and error report through the Player's own scene setup.
public class StartTests : IDisposable
{
    Server server;

    public void Dispose()
    {
        if (server != null) server.Stop();
        // The ignore list is static on TTUtil, so it is cleared so that one test's entries cannot
        // stop reports in the next.
        TTUtil.errorIgnoreList.Clear();
    }

    string StartServer()
    {
        // The server serves files from Root/server; only its HTTP port goes into the returned URL.
        server = new Server(Env.Root + "/server", Env.FreePort(), Env.FreePort());
        server.Start();
        return "http://127.0.0.1:" + server.httpPort;
    }

    // StreamingAssets as the build ships it: lua.all.ab with main.lua, its list and a version pointing at url.
    static string Data(string dir, string url, string mainLua, int asset = 1)
    {
        Directory.CreateDirectory(dir);
        string ab = dir + "/lua.all.ab";
        using (ZipArchive zip = ZipFile.Open(ab, ZipArchiveMode.Create))
        using (Stream s = zip.CreateEntry("main.lua").Open())
        {
            // main.lua is stored encrypted with TTLoadHelp.EncryptLua, in the same form the loader
            // is expected to read.
            byte[] b = TTLoadHelp.EncryptLua(Encoding.UTF8.GetBytes(mainLua));
            s.Write(b, 0, b.Length);
        }
        // The CRC is taken after both using blocks have closed the zip, so it covers the finished
        // archive.
        EasySerializer.SerializeObjectToFile(new List<TTAssetAB> { new TTAssetAB("lua.all", Crc32.GetFileCRC32(ab), 0, new string[0]) }, dir + "/_assets.bytes");
        EasySerializer.SerializeObjectToFile(new TTAssetVersion { app = 1.0, asset = asset, url = url, appurl = url + "/app" }, dir + "/version.bytes");
        return dir;
    }

    static void VersionOnServer(string folder, double app, int asset, string url)
    {
        // The server's version goes out as JSON in version_test.json, while the shipped one is
        // binary version.bytes.
        File.WriteAllText(folder + "/version_test.json", new TTAssetVersion { app = app, asset = asset, url = url, appurl = url + "/app" }.ToJson());
    }

    // The shipped data/ starts: first release into AssetBundles, scene "start", main.lua logs.
    [Fact]
    public void FirstRunReleasesAssetsAndRunsMainLua()
    {
        Env.Fresh();
        Player.Setup(AppDomain.CurrentDomain.BaseDirectory + "/data", Env.Root + "/run");
        Assert.True(Env.Until(() => Env.Logged("main.lua: the Lua start ran"), 5));
        string bundles = Env.Root + "/run/Data/AssetBundles";
        Assert.True(File.Exists(bundles + "/_assets.bytes"));
        Assert.True(File.Exists(bundles + "/version.bytes"));
    }

    // A higher asset version on the server: the changed bundle is downloaded, checked and started.
    [Fact]
    public void UpdateDownloadsChangedBundleThenStarts()
    {
        Env.Fresh();
        string url = StartServer();
        Data(Env.Root + "/data/StreamingAssets", url, "LuaTTDebugerBind.LogWarning('old main')");
        VersionOnServer(server.folder, 1.0, 2, url);
        // The newer bundle sits in test_2, matching asset version 2 announced just before.
        Data(server.folder + "/test_2", url, "LuaTTDebugerBind.LogWarning('new main')", 2);
        Player.Setup(Env.Root + "/data", Env.Root + "/run", false);

        Assert.True(Env.Until(() => Env.Logged("new main"), 15));
        Assert.False(Env.Logged("old main"));
        string bundles = Env.Root + "/run/Data/AssetBundles";
        Assert.Equal(File.ReadAllBytes(server.folder + "/test_2/lua.all.ab"), File.ReadAllBytes(bundles + "/lua.all.ab"));
        var saved = (List<TTAssetAB>)EasySerializer.DeserializeObjectFromFile(File.ReadAllBytes(bundles + "/_assets.bytes"));
        Assert.False(saved[0].stream);
        // Both the downloaded bundle and the new version are saved, and TTUtil.currentVersion
        // follows the asset number.
        Assert.Equal(2, ((TTAssetVersion)EasySerializer.DeserializeObjectFromFile(File.ReadAllBytes(bundles + "/version.bytes"))).asset);
        Assert.Equal(2, TTUtil.currentVersion);
    }

    // Upgrade errors: server down or a bundle failing its CRC retries three times then shows tip_timeout; a higher app
    // version shows tip_upgradeApp (app version of three parts, comma locale); the tips' buttons download, refuse,
    // reconnect (with the server back, the update runs) and quit.
    [Fact]
    public void UpgradeErrorsShowTipsAndTheirButtonsAct()
    {
        Env.Fresh();
        int port = Env.FreePort();
        string url = "http://127.0.0.1:" + port;
        Data(Env.Root + "/down/StreamingAssets", url, "LuaTTDebugerBind.LogWarning('started')");
        Player.Setup(Env.Root + "/down", Env.Root + "/run1", false);
        Env.Frames(1);
        Assert.True(Env.Until(() => Player.upgrade.tip_timeout.activeSelf, 20));
        // Four log lines carry the same error code: the first attempt and three retries.
        Assert.Equal(3, Env.Logs.FindAll(l => l.Contains("upgrade get error:21")).Count - 1);
        Player.upgrade.TipQuit();
        Assert.True(Application.quitRequested);
        // The server comes up on the same port the shipped URL names, so TipConnect reaches it
        // this time.
        server = new Server(Env.Root + "/server", port, Env.FreePort());
        server.Start();
        VersionOnServer(server.folder, 1.0, 2, url);
        Data(server.folder + "/test_2", url, "LuaTTDebugerBind.LogWarning('new main')", 2);
        Player.upgrade.TipConnect();
        Assert.True(Env.Until(() => Env.Logged("new main"), 15));
        server.Stop();

        Env.Fresh();
        url = StartServer();
        Data(Env.Root + "/bad/StreamingAssets", url, "LuaTTDebugerBind.LogWarning('started')");
        VersionOnServer(server.folder, 1.0, 2, url);
        Data(server.folder + "/test_2", url, "LuaTTDebugerBind.LogWarning('new main')", 2);
        // Text appended after the CRC was recorded makes the downloaded bundle fail its check.
        File.AppendAllText(server.folder + "/test_2/lua.all.ab", "not in the CRC");
        Player.Setup(Env.Root + "/bad", Env.Root + "/run0", false);
        Env.Frames(1);
        Assert.True(Env.Until(() => Player.upgrade.tip_timeout.activeSelf, 20));
        Assert.Equal(3, Env.Logs.FindAll(l => l.Contains("upgrade get error:31")).Count - 1);

        Env.Fresh();
        Data(Env.Root + "/data/StreamingAssets", url, "LuaTTDebugerBind.LogWarning('started')");
        // Server app 9.0 is above the local 1.0, so the app-upgrade tip is shown instead of an
        // asset update.
        VersionOnServer(server.folder, 9.0, 1, url);
        Player.Setup(Env.Root + "/data", Env.Root + "/run2", false, "1.0.2");
        Env.Frames(1);
        Assert.True(Env.Until(() => Player.upgrade.tip_upgradeApp.activeSelf, 10));
        Player.upgrade.DownloadNewApp();
        Assert.True(Env.Logged("OpenURL " + url + "/app"));
        Assert.False(Player.upgrade.tip_upgradeApp.activeSelf);
        // Refusing the upgrade goes on with the local bundle, whose main.lua logs "started".
        Player.upgrade.RefuseUpdate();
        Assert.True(Env.Until(() => Env.Logged("started"), 5));

        string data = Env.Root + "/data";
        Env.Fresh();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so the upgrade tip must still appear when the
        // current culture parses numbers differently.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Player.Setup(data, Env.Root + "/run3", false);
        try { Assert.True(Env.Until(() => Player.upgrade.tip_upgradeApp.activeSelf, 10)); }
        finally { CultureInfo.CurrentCulture = culture; }
        // With the server app back at 1.0 and asset 1, reconnecting finds nothing newer and starts
        // the local bundle.
        VersionOnServer(server.folder, 1.0, 1, url);
        Player.upgrade.TipConnect();
        Assert.True(Env.Until(() => Env.Logged("started"), 5));
    }

    // TestExceptionHandler's button throws; ExceptionHandler posts it; an ignored message sends nothing; on iOS
    // the crash reporter starts with the iOS app id.
    [Fact]
    public void ErrorReportIsPostedUnlessIgnored()
    {
        Env.Fresh();
        string url = StartServer();
        Player.Setup(AppDomain.CurrentDomain.BaseDirectory + "/data", Env.Root + "/run", true, "1.0", url + "/upload.php");
        Env.Frames(3);
        TTUtil.userid = "u42";
        new GameObject("Test").AddComponent<TestExceptionHandler>();
        GUILayout.Press("点我就会抛出一个异常");
        string content = server.folder + "/content";
        Assert.True(Env.Until(() => File.Exists(content), 5));
        string report = File.ReadAllText(content);
        Assert.Contains("[userid]:u42", report);
        Assert.Contains("[type]:Exception", report);
        Assert.Contains("NullReferenceException", report);
        Assert.Equal("bookplay-test", File.ReadAllText(server.folder + "/name"));

        File.Delete(content);
        // Ignoring is by substring: the exception is still logged but no report is posted.
        TTUtil.AddToErrorIgnoreList("NullReference");
        GUILayout.Press("点我就会抛出一个异常");
        Env.Frames(2);
        Assert.True(Env.Logged("Exception: NullReferenceException"));
        // The wait gives a post up to 1 unit of time to arrive before the file is checked as
        // absent.
        Env.Until(() => File.Exists(content), 1);
        Assert.False(File.Exists(content));

        // With the platform set to iPhone, a new ExceptionHandler starts the crash reporter with
        // the iOS app id.
        Application.platform = RuntimePlatform.IPhonePlayer;
        new GameObject("iOS").AddComponent<ExceptionHandler>();
        Assert.True(Env.Logged("BuglyAgent.InitWithAppId(YOUR_IOS_APP_ID)"));
    }
}
