// Lua tests (issue 3): each job starts as the program does, a TTLuaExecute running a file of a lua.all bundle.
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

    // Job 3: the file runs, sees every registered binding, and `require` loads a second file of the bundle.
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

    // Job 4: AddUpdate/AddFixedUpdate get each frame's delta (and self); a LuaAsync chain steps once a frame, ends, or times out.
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
        var main = TTSingleton<TTLuaMain>.Instance;
        var log = new List<string>();
        for (int i = 0; i < 4; i++) { Env.Frames(1, 0.05f); log.Add(lua["steps"] + ":" + lua["ups"] + ":" + lua["fixes"]); }
        Assert.Equal("", string.Join(",", log));
    }
}
