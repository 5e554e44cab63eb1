/*
 * Drives the game's own C# parts, some through Lua files run by TTLuaExecute and some called
 * directly: the Lua network and HTTP bindings against a local Server, microphone recording to WAV,
 * mini map copies, localized labels, the object pool, click and press rules, TCP frame reassembly
 * and the CRC-32 used for bundle checks. Lua-driven tests share one pattern: RunLua loads a script
 * that defines globals and functions, then G reads those globals and Call invokes the functions
 * once the C# side has done its part. Env.Fresh resets the environment before most tests, and
 * servers are stopped in finally blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OwnPartsTests
{
    // Runs a Lua file from a lua.all bundle through TTLuaExecute.
    static void RunLua(string code)
    {
        Env.Bundle("lua.all", null, true, Env.Script("t.lua", code));
        // The path is set right after AddComponent and one frame is stepped, so the file has run
        // before the caller reads its globals through G or Call.
        new GameObject("lua").AddComponent<TTLuaExecute>().luaFilePath = "t";
        Env.Frames(1);
    }

    /// <summary>
    /// G reads a global of the shared Lua state, and Call invokes a global Lua function with no
    /// arguments; both only work after RunLua has defined them.
    /// </summary>
    static object G(string name) => TTLuaMain.Instance.luaState[name];
    static void Call(string fn) => TTLuaMain.Instance.luaState.getFunction(fn).call();

    static Server StartServer(out int http, out int tcp)
    {
        // The out parameters are assigned inside the argument list, so the caller gets the same
        // two fresh ports the server listens on.
        var s = new Server(Env.Root + "/srv", http = Env.FreePort(), tcp = Env.FreePort());
        s.Start();
        return s;
    }

    // Connect, requests with and without bytes, answers via BrocastToLua, heartbeats while started (their answers
    // kept from Lua), a server close reaches Lua as NETWORK_DISCONNECT, disconnect, closed port fails.
    [Fact]
    public void LuaNetworkRequestsHeartbeatsAndDisconnects()
    {
        Env.Fresh();
        Server server = StartServer(out int http, out int tcp);
        try
        {
            // BrocastToLua appends one "id,code,body;" entry per answer, with a nil code or body
            // written as empty, so the whole message order can be checked as one string.
            RunLua(@"log = ''
function BrocastToLua(id, code, body) log = log .. id .. ',' .. (code or '') .. ',' .. (body or '') .. ';' end
LuaNetwork.Connect('127.0.0.1', " + tcp + @", function(c)
  state = c; connected = tostring(LuaNetwork.isConnect)
  LuaNetwork.StartHeartBeat(1)
  LuaNetwork.Request(7); LuaNetwork.Request(8, 'hi')
end)
function stop() LuaNetwork.StopHeartBeat() end
function bye()
  LuaNetwork.Disconnect(); after = tostring(LuaNetwork.isConnect)
  LuaNetwork.Connect('127.0.0.1', " + Env.FreePort() + @", function(c) bad = c end)
end");
            // Two requests are explicit, so a count of at least four means heartbeats have reached
            // the server as well.
            Assert.True(Env.Until(() => server.requests >= 4));
            // The condition never holds, so this is a plain wait that lets the answers arrive
            // before the log is read.
            Env.Until(() => false, 0.2f);
            Assert.Equal(0L, Convert.ToInt64(G("state")));
            Assert.Equal("true", (string)G("connected"));
            // Only the answers to requests 7 and 8 appear, each with code 0, so heartbeat answers
            // never reach BrocastToLua.
            Assert.Equal("7,0,;8,0,hi;", (string)G("log"));
            Call("stop");
            int sent = server.requests;
            // After StopHeartBeat, a full second passes with no new request counted.
            Env.Until(() => false, 1);
            Assert.Equal(sent, server.requests);

            server.Stop();
            // A disconnect arrives with id NETWORK_DISCONNECT and nil code and body, which gives
            // the ",,;" ending.
            Assert.True(Env.Until(() => ((string)G("log")).EndsWith("NETWORK_DISCONNECT,,;")));
            Call("bye");
            Assert.True(Env.Until(() => G("bad") != null));
            Assert.Equal("false", (string)G("after"));
            // bye connects to a port nobody listens on, so the callback gets a nonzero code,
            // unlike the zero of the first connect.
            Assert.NotEqual(0L, Convert.ToInt64(G("bad")));
        }
        finally { server.Stop(); }
    }

    // A second of recording leaves a 16-bit PCM WAV whose sizes match its samples.
    [Fact]
    public void LuaMicphoneRecordWritesWav()
    {
        string root = Env.Fresh();
        RunLua("LuaMicphoneRecord.StartRecord() function stop() LuaMicphoneRecord.StopRecord('rec/a.wav') end");
        Env.Frames(50);
        Call("stop");
        byte[] wav = File.ReadAllBytes(root + "/Persistent/rec/a.wav");
        // Standard RIFF/WAVE layout: the chunk size at offset 4 counts everything after its first
        // 8 bytes, format 1 at offset 20 is PCM, and 16 at offset 34 is the bit depth.
        Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
        Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(wav, 8, 8));
        Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
        Assert.Equal(1, BitConverter.ToInt16(wav, 20));
        Assert.Equal(16, BitConverter.ToInt16(wav, 34));
        Assert.Equal("data", Encoding.ASCII.GetString(wav, 36, 4));
        int data = BitConverter.ToInt32(wav, 40);
        // A data size of length minus 44 means the header is exactly the 44 bytes checked above,
        // with nothing after the samples.
        Assert.Equal(wav.Length - 44, data);
        // The sample rate at offset 24 times two bytes per 16-bit sample is one second of
        // single-channel audio; at 44100 Hz that is 88200 bytes, allowed 400 bytes either way.
        Assert.InRange(data, 2 * BitConverter.ToInt32(wav, 24) - 400, 2 * BitConverter.ToInt32(wav, 24) + 400);
    }

    // A clip goes up to the server stand-in, its answer lands in TTUtil, and it comes back down.
    [Fact]
    public void LuaHttpHelperUploadsAndDownloadsClip()
    {
        string root = Env.Fresh();
        Server server = StartServer(out int http, out int tcp);
        try
        {
            HttpHelper.url = "http://127.0.0.1:" + http;
            // Clearing it first means the wait below ends only when the upload answer has been
            // stored.
            TTUtil.currentUploadRecordPath = null;
            byte[] clip = { 1, 2, 0, 255, 7 };
            Directory.CreateDirectory(root + "/Persistent/rec");
            File.WriteAllBytes(root + "/Persistent/rec/c.wav", clip);
            RunLua("LuaHttpHelper.UpLoadRecordClip('rec/c.wav') function down() LuaHttpHelper.DownLoadRecordClip(TTUtil.currentUploadRecordPath) end");
            Assert.True(Env.Until(() => TTUtil.currentUploadRecordPath != null));
            // The server answers with the bare file name, without the rec/ folder, and that name
            // is what down passes to the download.
            Assert.Equal("c.wav", TTUtil.currentUploadRecordPath);
            Assert.Equal(clip, File.ReadAllBytes(root + "/srv/c.wav"));
            Call("down");
            // The download lands directly in the persistent folder under the answered name, not
            // back in rec/.
            Assert.True(Env.Until(() => File.Exists(root + "/Persistent/c.wav")));
            Assert.Equal(clip, File.ReadAllBytes(root + "/Persistent/c.wav"));
        }
        finally { server.Stop(); }
    }

    // CreateAll writes <name>_mini copies at the size asked; DeleteAll removes only those.
    [Fact]
    public void LuaMiniMapCreatesAndDeletesCopies()
    {
        // Forward slashes are needed because the path is pasted into a single-quoted Lua string,
        // where backslashes would start escape sequences.
        string dir = Env.Fresh().Replace('\\', '/') + "/maps";
        Directory.CreateDirectory(dir);
        using (var b = new Bitmap(40, 30)) { b.Save(dir + "/a.png"); b.Save(dir + "/b.jpg", System.Drawing.Imaging.ImageFormat.Jpeg); }
        // The numbers are width then height, so the 40 by 30 sources become 8 by 6 copies with the
        // same extension.
        RunLua("dir = '" + dir + "' LuaMiniMap.CreateAll(dir, 8, 6) function del() LuaMiniMap.DeleteAll(dir) end");
        foreach (string mini in new[] { "/a_mini.png", "/b_mini.jpg" })
            using (var m = System.Drawing.Image.FromFile(dir + mini)) Assert.Equal(new Size(8, 6), m.Size);
        Call("del");
        Assert.Equal(new[] { "a.png", "b.jpg" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
    }

    /// <summary>
    /// Builds a Text under the canvas with a TTLocalize; a null key leaves the label's own text to
    /// act as the key, as label b shows.
    /// </summary>
    static Text Label(GameObject canvas, string text, string key)
    {
        var go = new GameObject(text);
        go.transform.SetParent(canvas.transform);
        Text t = go.AddComponent<Text>();
        t.text = text;
        go.AddComponent<TTLocalize>().key = key;
        return t;
    }

    // Labels show the language asset's text; SetKey, language change + RefreshAllText, missing key, text as key.
    [Fact]
    public void LocalizeShowsLoadedTranslation()
    {
        Env.Fresh();
        // The Chinese file mixes \r\n and \n line ends, so the exact-text checks only pass if
        // loading drops the carriage return.
        Env.Bundle("config.all", null, true, Env.Script("Chinese.txt", "hello = 你好\r\nbye = 再见\n"), Env.Script("English.txt", "hello = Hello\nbye = Bye\n"));
        TTLanguage.language = "Chinese";
        var canvas = new GameObject("canvas");
        canvas.AddComponent<Canvas>();
        Text a = Label(canvas, "", "hello"), b = Label(canvas, "hello", null), c = Label(canvas, "", "nokey");
        Env.Frames(1);
        // A key absent from the language file shows the key itself.
        Assert.Equal(new[] { "你好", "你好", "nokey" }, new[] { a.text, b.text, c.text });
        a.GetComponent<TTLocalize>().SetKey("bye");
        Assert.Equal("再见", a.text);
        TTLanguage.language = "English";
        TTLanguage.RefreshAllText();
        // After the language switch and RefreshAllText, every label is read again, including a,
        // whose key was changed by SetKey.
        Assert.Equal(new[] { "Bye", "Hello", "nokey" }, new[] { a.text, b.text, c.text });
    }

    // A pool hands out free instances up to its limit and reuses a hidden one.
    [Fact]
    public void PoolReusesHiddenInstancesUpToLimit()
    {
        Env.Fresh();
        var prefab = new GameObject("fx");
        TTPoolManager.InitPoolPreload("P", prefab.transform, 1, 2);
        // A second init of an existing pool name keeps the first limit of 2, as the null on the
        // third get shows.
        TTPoolManager.InitPoolPreload("P", prefab.transform, 5, 5);
        Transform x = TTPoolManager.GetObjectFrom("P", "fx"), y = TTPoolManager.GetObjectFrom("P", "fx");
        Assert.True(x.gameObject.activeSelf && y.gameObject.activeSelf && x != y);
        Assert.Null(TTPoolManager.GetObjectFrom("P", "fx"));
        x.gameObject.SetActive(false);
        Assert.Same(x, TTPoolManager.GetObjectFrom("P", "fx"));
        Assert.Null(TTPoolManager.GetObjectFrom("P", "other"));
        // Both an unknown prefab name in a known pool and an unknown pool give null instead of
        // throwing.
        Assert.Null(TTPoolManager.GetObjectFrom("none", "fx"));
    }

    // Two clicks in a short time are one double click; a held press is one long press, an early release none.
    [Fact]
    public void ListenerDoubleClickAndLongPressRules()
    {
        Env.Fresh();
        var l = TTEventListener.Get(new GameObject("b"));
        Assert.Same(l, TTEventListener.Get(l.gameObject));
        int doubles = 0, longs = 0;
        l.onDoubleClick = g => doubles++;
        l.onLongPress = g => longs++;
        var e = new PointerEventData(null);
        // Clicks at frames 0 and 5 make one double click; the third click right after does not
        // pair again with the second.
        l.OnPointerClick(e); Env.Frames(5); l.OnPointerClick(e); l.OnPointerClick(e);
        Assert.Equal(1, doubles);
        // Twenty frames after the last click, a lone click is too late to count.
        Env.Frames(20); l.OnPointerClick(e);
        Assert.Equal(1, doubles);
        // Release after 10 frames cancels the press, so waiting 30 more frames still gives no long
        // press.
        l.OnPointerDown(e); Env.Frames(10); l.OnPointerUp(e); Env.Frames(30);
        Assert.Equal(0, longs);
        l.OnPointerDown(e); Env.Frames(60);
        Assert.Equal(1, longs);
    }

    // Frames coalesced in one write or split across writes arrive whole, in order; a server close reports a disconnect.
    [Fact]
    public void NetworkManagerReassemblesFramesAndReportsClose()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var net = new NetworkManager();
        var got = new System.Collections.Generic.List<string>();
        bool closed = false;
        net.OnReceiveMsgCallBack += b => got.Add(Encoding.ASCII.GetString(b));
        net.OnDisConnectCallBack += b => closed = true;
        int code = -2;
        // BaseHead framing as written below: a two-byte big-endian length, then that many payload
        // bytes.
        net.SendConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, NetPackageType.BaseHead, c => code = c);
        using (TcpClient s = listener.AcceptTcpClient())
        {
            NetworkStream st = s.GetStream();
            // Three frames: "ab" and "c" are whole, and the third announces 3 bytes but only "d"
            // is sent here.
            st.Write(new byte[] { 0, 2, (byte)'a', (byte)'b', 0, 1, (byte)'c', 0, 3, (byte)'d' }, 0, 10);
            st.Flush(); System.Threading.Thread.Sleep(100);
            // The remaining "ef" arrives in a later write after the pause, so "def" must be put
            // together across reads.
            st.Write(new byte[] { (byte)'e', (byte)'f' }, 0, 2);
            System.Threading.Thread.Sleep(100);
        }
        listener.Stop();
        // Polls up to 100 times 20 ms for the disconnect callback before checking.
        for (int i = 0; i < 100 && !closed; i++) System.Threading.Thread.Sleep(20);
        net.Update();
        Assert.Equal(0, code);
        Assert.Equal(new[] { "ab", "c", "def" }, got);
        Assert.True(closed && !net.isConnect);
    }

    // The bundle CRC check rests on the standard CRC-32.
    [Fact]
    public void Crc32KnownValue()
    {
        string f = Env.Fresh() + "/c.txt";
        File.WriteAllText(f, "123456789");
        // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 1 to 9.
        Assert.Equal(0xCBF43926u, Crc32.GetFileCRC32(f));
    }
}
