// Lua tests: each starts as the program does, a TTLuaExecute running a file of a lua.all bundle.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SLua;
using TinyTeam.Debuger;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LuaTests
{
    static LuaState lua => TTSingleton<TTLuaMain>.Instance.luaState;

    // A fresh engine and a lua.all bundle holding main.lua and the other (name, text) files.
    static void Bundle(string main, params string[] more)
    {
        Env.Fresh();
        var entries = new List<KeyValuePair<string, byte[]>> { Env.Script("main.lua", main) };
        for (int i = 0; i < more.Length; i += 2) entries.Add(Env.Script(more[i] + ".lua", more[i + 1]));
        Env.Bundle("lua.all", null, false, entries.ToArray());
    }

    static void Exec(string path)
    {
        new GameObject("lua").AddComponent<TTLuaExecute>().luaFilePath = path;
        Env.Frames(1);
    }

    public static int Twice(int n) => n * 2;

    // The file runs, sees every registered binding, and `require` loads a second file of the bundle.
    [Fact]
    public void LuaStartSeesBindingsAndRequires()
    {
        Bundle(@"local h = require('lib.helper')
local fns = {TTUtil.ToTime, LuaEvent.AddClick, LuaHttpHelper.UpLoadRecordClip, LuaMicphoneRecord.StartRecord, LuaBind.GetFileList,
  LuaNetwork.Request, LuaMiniMap.CreateAll, LuaTween.DoScale, LuaTTDebugerBind.Log, LuaAsync.Start, TTNativeAPI.Call}
local bound = 0
for i = 1, 11 do if type(fns[i]) == 'function' then bound = bound + 1 end end
started = h.greet('lua') .. bound .. tostring(LuaAsync.IEAsync({}):isEnd())",
            "helper", "return {greet = function(s) return 'hi ' .. s end}");
        Exec("main");
        Assert.Equal("hi lua11false", lua["started"]);
    }

    // AddUpdate/AddFixedUpdate get each frame's delta (and self); a LuaAsync chain steps once a frame, ends, or times out.
    [Fact]
    public void UpdatesGetDeltaAndAsyncChainsStepEndAndTimeOut()
    {
        Bundle(@"ups, fixes = 0, 0
local me = {}
LuaBind.AddUpdate(function(d) ups = ups + 1; upDelta = d end)
LuaBind.AddFixedUpdate(function(s, d) fixes = fixes + 1; selfOk = s == me; fixDelta = d end, me)
steps = ''
chain = LuaAsync.Create({function(cb) steps = steps .. 'a'; cb() end, function(cb) steps = steps .. 'b'; cb() end})
chain.callback = function() chain.isNext = true end
LuaAsync.Start(chain)
stuck = LuaAsync.Create({function(cb) stuckRan = true end})
stuck.callback = function() end
LuaAsync.Start(stuck)");
        Exec("main");
        var list = TTSingleton<TTLuaMain>.Instance.updateList;
        var chain = (LuaAsync.IEAsync)lua["chain"];
        Env.Frames(1, 0.05f);
        Assert.Equal("a", lua["steps"]);
        Env.Frames(1, 0.05f);
        Assert.Equal("ab", lua["steps"]);
        Assert.False(chain.isEnd());
        Env.Frames(1, 0.05f);
        Assert.True(chain.isEnd());
        Assert.Equal(new object[] { 3, 0.05f, 7, 0.02f, true, true, 1 },
            new[] { lua["ups"], (float)(double)lua["upDelta"], lua["fixes"], (float)(double)lua["fixDelta"], lua["selfOk"], lua["stuckRan"], list.Count });
        ((LuaAsync.IEAsync)lua["stuck"]).maxLifeTime = 0;
        Env.Frames(1);
        Assert.True(Env.Logged("LuaAsync Logic Timeout"));
        Assert.Empty(list);
    }
    // TTLuaMain.BrocastToLua reaches the Lua global BrocastToLua, whose LuaBind.BrocastToCS reaches a Messenger listener.
    [Fact]
    public void BrocastReachesLuaAndMessenger()
    {
        Bundle("function BrocastToLua(name, n, s) got = name .. n .. s; LuaBind.BrocastToCS(s) end");
        Exec("main");
        int hits = 0;
        Messenger.AddListener("lua-event", () => hits++);
        TTSingleton<TTLuaMain>.Instance.BrocastToLua("ev", 7, "lua-event");
        Assert.Equal("ev7lua-event", lua["got"]);
        Assert.Equal(1, hits);
    }

    // TTUtil from Lua: ToTime, setters and getters, GetValueByName over versionInfoDic, SetLayer on a tree.
    [Fact]
    public void TTUtilFromLua()
    {
        Bundle(@"TTUtil.userid = 'u1'
TTUtil.GetUserName('bob')
TTUtil.SetSentence('hello')
TTUtil.SetLayer(root, 5)
util = table.concat({TTUtil.ToTime(3725), TTUtil.ToTime(125.9), TTUtil.userid, TTUtil.username, TTUtil.currentSentence,
  TTUtil.GetValueByName('mode'), tostring(TTUtil.GetValueByName('none'))}, ' ')");
        TTUtil.versionInfoDic["mode"] = "gold";
        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        child.SetActive(false);
        lua["root"] = root.transform;
        Exec("main");
        Assert.Equal("01:02:05 02:05 u1 bob hello gold nil", lua["util"]);
        Assert.Equal("u1", TTUtil.userid);
        Assert.Equal(new[] { 5, 5 }, new[] { root.layer, child.layer });
    }

    // LuaTTDebugerBind logs, a Lua console command runs and is removed, WriteBuffer then LoadBuffer gives the same bytes.
    [Fact]
    public void DebugerLogsCommandsAndBuffers()
    {
        Bundle(@"LuaTTDebugerBind.Log('lua-log')
LuaTTDebugerBind.LogWarning('lua-warn')
LuaTTDebugerBind.LogError('lua-err', 'T')
LuaTTDebugerBind.RegisterCommand('sum', function(args) return tonumber(args[0]) + tonumber(args[1]) end, 'adds')
LuaTTDebugerBind.WriteBuffer('a\0b\255')
function after(name)
  LuaTTDebugerBind.UnRegisterCommand('sum')
  return LuaTTDebugerBind.LoadBuffer(name) == 'a\0b\255'
end");
        Exec("main");
        Assert.True(Env.Logged("Log: lua-log") && Env.Logged("Warning: lua-warn") && Env.Logged("Error: [T] lua-err"));
        Assert.Equal(5, TTDebuger.RunCommand("sum 2 3"));
        Assert.True(Env.Logged("sum : 5"));
        string file = Path.GetFileName(Directory.GetFiles(Application.dataPath, "*.bytes").Single());
        Assert.Equal(true, lua.getFunction("after").call(file));
        Assert.Null(TTDebuger.RunCommand("sum 1 1"));
        Assert.True(Env.Logged("unknown command: sum 1 1"));
    }

    // LuaBind's reflection helpers: AddComponent and CallStaticMethod through FindType, ToString, dropdown options, OpenUrl.
    [Fact]
    public void LuaBindReflectionHelpers()
    {
        Bundle(@"LuaBind.AddComponent(go, 'UnityEngine.UI.Text')
bind = table.concat({tostring(LuaBind.AddComponent(go, 'No.Such')), LuaBind.CallStaticMethod('System.Math', 'sqrt', 16.0),
  LuaBind.CallStaticMethod('LuaTests', 'twice', 21), LuaBind.ToString('\1\0\0\0\0\0\0\0'), LuaBind.ToString('ab'),
  tostring(LuaBind.FindType)}, '|')
LuaBind.AddOptionsToDropDown(dp, {'x', 'y'})
LuaBind.OpenUrl('http://127.0.0.1:1/page')");
        var go = new GameObject("host");
        var dp = go.AddComponent<Dropdown>();
        dp.options.Add(new Dropdown.OptionData("old"));
        lua["go"] = go;
        lua["dp"] = dp;
        Exec("main");
        Assert.Equal("nil|4.0|42|1|bytes[97  98  ]|nil", lua["bind"]);
        Assert.NotNull(go.GetComponent<Text>());
        Assert.True(Env.Logged("Cant found right type in dlls,Type = No.Such"));
        Assert.Equal("x y", string.Join(" ", dp.options.Select(o => o.text)));
        Assert.True(Env.Logged("Application.OpenURL http://127.0.0.1:1/page"));
    }

    // Lua start and update error paths: a wrong argument is a Lua error pcall sees; errors in a file or an update callback are logged
    // and frames go on; a missing file is logged.
    [Fact]
    public void LuaErrorsAreRaisedOrLoggedAndFramesGoOn()
    {
        Bundle(@"ok, msg = pcall(TTUtil.ToTime, 'abc')
ok2, msg2 = pcall(LuaBind.DeleteFile, {})
ticks = 0
LuaBind.AddUpdate(function() ticks = ticks + 1; error('update-boom') end)",
            "bad", "error('file-boom')");
        Exec("main");
        Exec("bad");
        Exec("nothere");
        Env.Frames(2);
        Assert.Equal(new object[] { false, false, 4 }, new[] { lua["ok"], lua["ok2"], lua["ticks"] });
        Assert.Contains("argument 1: Single expected, got string", (string)lua["msg"]);
        Assert.Contains("DeleteFile", (string)lua["msg2"]);
        Assert.True(Env.Logged("[Lua] bad:1: file-boom") && Env.Logged("update-boom") && Env.Logged("Lua file not found: nothere"));
    }
}
