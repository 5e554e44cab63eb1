// Transfer tests: downloads, unpack and pack, upload and TTHttp, against the server stand-in on free ports.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SLua;
using UnityEngine;
using Xunit;

/// <summary>
/// Env turns off xUnit's parallel runs, so tests run one at a time and share one static server and
/// the temp paths in turn.
/// </summary>
public class TransferTests
{
    /// <summary>
    /// The server is left running after a test; the next Serve stops it before starting one on new
    /// ports.
    /// </summary>
    static Server server;

    // A fresh engine and the server stand-in over <root>/srv; returns its URL.
    static string Serve()
    {
        Env.Fresh();
        server?.Stop();
        // Both ports come from Env.FreePort, which frees each port before returning it; the
        // returned URL uses httpPort.
        server = new Server(Env.Root + "/srv", Env.FreePort(), Env.FreePort());
        server.Start();
        return "http://127.0.0.1:" + server.httpPort;
    }

    // Runs code as file t of a lua.all bundle through a TTLuaExecute (global R is the test folder).
    static LuaState Lua(string code)
    {
        // R is a Lua long string, so backslashes in a Windows temp path are not read as escapes.
        Env.Bundle("lua.all", null, true, Env.Script("t.lua", "R=[[" + Env.Root + "]]\n" + code));
        new GameObject("lua").AddComponent<TTLuaExecute>().luaFilePath = "t";
        // One frame lets TTLuaExecute run the file, so its globals can be read as soon as this
        // returns.
        Env.Frames(1);
        return TTLuaMain.Instance.luaState;
    }

    static byte[] Bytes(int n)
    {
        var b = new byte[n];
        // The cast keeps the low 8 bits, so i = 40 gives 280 - 256 = 24; bytes vary with position,
        // and a shifted or cut-short copy fails the comparison.
        for (int i = 0; i < n; i++) b[i] = (byte)(i * 7);
        return b;
    }

    static string Text(string path) => File.ReadAllText(path);

    // DownloadSync and Download (progress through Loom) from file:// and the server; MultiDownload's progress and final call; StopBookDownLoad.
    [Fact]
    public void DownloadsFromFileAndServerAndMultiDownloadFinishesOrStops()
    {
        string url = Serve();
        File.WriteAllBytes(server.folder + "/a.bin", Bytes(5000));
        File.WriteAllBytes(server.folder + "/b.bin", Bytes(3000));
        File.WriteAllBytes(Env.Root + "/m2", Bytes(5000)); // an older, longer copy
        var lua = Lua($@"U = '{url}'
sync = tostring(LuaBind.DownloadSync('file://'..R..'/srv/a.bin', R..'/s1'))..tostring(LuaBind.DownloadSync(U..'/a.bin', R..'/s2'))
LuaBind.Download(U..'/a.bin', R..'/d', function(c, t, ok) n = (n or 0) + 1 if c == t then got = c..'/'..t..tostring(ok) end end)
LuaBind.MultiDownload({{U..'/a.bin', U..'/b.bin'}}, {{R..'/m1', R..'/m2'}}, 2, function(c, t, k, m, done)
  if done then fin = c..'/'..t..' '..k..'/'..m else parts = (parts or 0) + 1 end end)");
        Assert.Equal("truetrue", lua["sync"]);
        var cut = new TTDownload();
        cut.process = (c, t, ok) => cut.stop = true; // stopped after the first block
        // The progress call sets stop on its first report, and DownloadFile then returns false.
        Assert.False(cut.DownloadFile("file://" + server.folder + "/a.bin", Env.Root + "/cut"));
        // More size queries than connections per server: each one's answer is closed.
        Assert.True(System.Threading.Tasks.Task.Run(() => { for (int i = 0; i < 3; i++) Assert.Equal(5000L, cut.GetDownloadFileSize(url + "/a.bin")); }).Wait(10000));
        // Until ticks frames, and the frames let Loom pass the workers' progress back to the Lua
        // callbacks.
        Assert.True(Env.Until(() => lua["got"] != null && lua["fin"] != null));
        Assert.Equal("5000/5000true", lua["got"]);
        // More than one progress call each shows that both kinds of transfer report in steps, not
        // once at the end.
        Assert.True((int)lua["n"] > 1 && (int)lua["parts"] > 1);
        // c/t sum both files, 5000 + 3000 = 8000 bytes, and k/m count finished files against the 2
        // listed.
        Assert.Equal("8000/8000 2/2", lua["fin"]);
        foreach (string f in new[] { "s1", "s2", "d", "m1" }) Assert.Equal(Bytes(5000), File.ReadAllBytes(Env.Root + "/" + f));
        // m2 held 5000 bytes before the download; matching 3000 bytes shows it was replaced rather
        // than written over from its start.
        Assert.Equal(Bytes(3000), File.ReadAllBytes(Env.Root + "/m2"));

        var silent = new TcpListener(IPAddress.Loopback, 0); // takes connections, never answers
        silent.Start();
        lua.doString($"LuaBind.MultiDownload({{'http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/x'}}, {{R..'/h'}}, 1, function() end) LuaBind.StopBookDownLoad()");
        // The target file exists at once, even though the silent listener sends nothing.
        Assert.True(File.Exists(Env.Root + "/h"));
        // After StopBookDownLoad the file is removed within 3 seconds.
        Assert.True(Env.Until(() => !File.Exists(Env.Root + "/h"), 3));
        silent.Stop();
    }

    // A failed download gives false and reports (0,0,false); MultiDownload retries a 404 until the file is there, and a missing folder until it is made.
    [Fact]
    public void FailedDownloadsReportFalseAndMultiDownloadRetries404()
    {
        string url = Serve();
        File.WriteAllText(server.folder + "/g.bin", "g");
        var lua = Lua($@"U = '{url}'
LuaBind.MultiDownload({{U..'/g.bin'}}, {{R..'/new/g'}}, 1, function(c, t, k, m, done) if done then fin2 = k..'/'..m end end)
sync = LuaBind.DownloadSync(U..'/no.bin', R..'/s')
LuaBind.Download('file://'..R..'/no.bin', R..'/d', function(c, t, ok) bad = c..'/'..t..tostring(ok) end)
LuaBind.MultiDownload({{U..'/late.bin'}}, {{R..'/m'}}, 1, function(c, t, k, m, done) if done then fin = c..' '..k..'/'..m end end)");
        // A 404 makes DownloadSync return false.
        Assert.Equal(false, lua["sync"]);
        // late.bin and the new folder appear only after a failure has been logged, so
        // MultiDownload can finish them only by retrying.
        Assert.True(Env.Until(() => Env.Logged("err1!!!")));
        File.WriteAllText(server.folder + "/late.bin", "late");
        Directory.CreateDirectory(Env.Root + "/new");
        Assert.True(Env.Until(() => lua["fin"] != null && lua["bad"] != null && lua["fin2"] != null));
        Assert.Equal("g", Text(Env.Root + "/new/g"));
        Assert.Equal("0/0false", lua["bad"]);
        // c is the 4 bytes of "late", and k/m is 1 finished file of 1.
        Assert.Equal("4 1/1", lua["fin"]);
        Assert.Equal("late", Text(Env.Root + "/m"));
    }

    // UnpackZip unzips <dir>/78.zip into <dir> with progress; PackFolder/PackFiles write count (.meta files left out), then size, name length, name, bytes.
    [Fact]
    public void UnpackZipBesideItAndPackFolderAndFiles()
    {
        string root = Env.Fresh();
        Directory.CreateDirectory(root + "/books");
        // The entry already sits under 78/, so unpacking beside the zip gives books/78/p/1.txt.
        using (var zip = ZipFile.Open(root + "/books/78.zip", ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry("78/p/1.txt").Open())) w.Write("page");
        var lua = Lua("LuaBind.UnpackZip(R..'/books/78.zip', function(a, b, c, d) done = a..b..c..d end)");
        Assert.True(Env.Until(() => lua["done"] != null));
        // Each of the callback's four values is 100 at the end; they are joined here.
        Assert.Equal("100100100100", lua["done"]);
        Assert.Equal("page", Text(root + "/books/78/p/1.txt"));

        Directory.CreateDirectory(root + "/in/sub");
        File.WriteAllText(root + "/in/a.txt", "aa");
        File.WriteAllText(root + "/in/sub/b.txt", "bbb");
        File.WriteAllText(root + "/in/x.meta", "m");
        // Names are stored relative to the folder with forward slashes, whether or not the folder
        // path ends in a slash; x.meta is dropped, so the count is 2.
        TTPack.PackFolder(root + "/in/", root + "/all.pk");
        Assert.Equal("2:a.txt=aa,sub/b.txt=bbb", Packed(root + "/all.pk"));
        // x.meta is left out even when it is listed by name, which gives a count of 1.
        TTPack.PackFiles(root + "/in", root + "/one.pk", new[] { new FileInfo(root + "/in/sub/b.txt"), new FileInfo(root + "/in/x.meta") });
        Assert.Equal("1:sub/b.txt=bbb", Packed(root + "/one.pk"));
    }

    static string Packed(string path)
    {
        // The reader takes a count, then for each file its size, name length, name and content, so
        // a.txt holding "aa" reads as 2, 5, "a.txt", "aa".
        using (var r = new BinaryReader(File.OpenRead(path)))
        {
            int n = r.ReadInt32();
            // The set is sorted, so the result does not depend on the order in which the packer
            // wrote the files.
            var files = new SortedSet<string>();
            for (int i = 0; i < n; i++)
            {
                int size = r.ReadInt32(), len = r.ReadInt32();
                files.Add(Encoding.UTF8.GetString(r.ReadBytes(len)) + "=" + Encoding.UTF8.GetString(r.ReadBytes(size)));
            }
            // The whole file must be consumed, with no bytes left after the last entry.
            Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
            return n + ":" + string.Join(",", files);
        }
    }

    // UploadFiles posts uid, bookid, chapter, ext and every file to the server stand-in, which keeps each; progress reaches Lua.
    [Fact]
    public void UploadFilesPostsFieldsAndEveryFile()
    {
        string url = Serve();
        File.WriteAllText(Env.Root + "/1.mp3", "one");
        File.WriteAllText(Env.Root + "/2.mp3", "two");
        var lua = Lua($"LuaBind.UploadFiles('{url}/up', {{R..'/1.mp3', R..'/2.mp3'}}, 'u7', 'b78', 'c3', function(c, t, ok) if c == t then up = tostring(ok) end end)");
        Assert.True(Env.Until(() => lua["up"] != null && Env.Logged("Done!")));
        Assert.Equal("false", lua["up"]);
        foreach (string kv in new[] { "uid=u7", "bookid=b78", "chapter=c3", "ext=mp3", "content[].dat=one", "content[].1.dat=two" })
            Assert.Equal(kv, kv.Split('=')[0] + "=" + Text(server.folder + "/" + kv.Split('=')[0]));
    }

    // TTHttp.HttpGet/HttpPost and YieldGet/YieldPost/YieldGetByte against the server stand-in; an unreachable URL gives null.
    [Fact]
    public void HttpGetPostAndYieldCallsAndUnreachableGivesNull()
    {
        // dead points at a freed port with nothing listening, so calls to it fail to connect.
        string url = Serve(), dead = "http://127.0.0.1:" + Env.FreePort() + "/g.txt";
        File.WriteAllText(server.folder + "/g.txt", "got");
        var http = TTHttp.Instance;
        Assert.Equal("got", http.HttpGet(url + "/g.txt"));
        Assert.Equal("a\nb", http.HttpPost(url + "/p", "a=1&b=x%20y"));
        // The post body is form-encoded, and the stored b is "x y" with %20 decoded.
        Assert.Equal("x y", Text(server.folder + "/b"));
        Assert.Null(http.HttpGet(dead));
        Assert.Null(http.HttpPost(dead, "a=1"));
        // deadGet starts non-null, so the wait below can tell a null callback from no call yet.
        string get = null, post = null, deadGet = "";
        byte[] bytes = null;
        http.YieldGet(url + "/g.txt", s => get = s);
        http.YieldPost(url + "/q", "c=3", s => post = s);
        http.YieldGetByte(url + "/g.txt", b => bytes = b);
        http.YieldGet(dead, s => deadGet = s);
        Assert.True(Env.Until(() => get != null && post != null && bytes != null && deadGet == null));
        Assert.Equal("got", get);
        Assert.Equal("c", post);
        Assert.Equal("got", Encoding.UTF8.GetString(bytes));
        Assert.Equal("3", Text(server.folder + "/c"));
    }
}
