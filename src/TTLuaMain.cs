using System;
using System.Collections.Generic;
using SLua;
using UnityEngine;

/// <summary>
/// The Lua start: one Lua state for the app's life, every binding registered, files run through LuaLoader (also the
/// `require` source), and the per-frame hooks the scripts ask for. A Lua error in a file or callback is logged and
/// the frame goes on.
/// </summary>
public class TTLuaMain : TTSingleton<TTLuaMain>
{
    /// <summary>Stepped every Update with the frame's delta until isEnd() is true.</summary>
    public interface UpdateLogic
    {
        void Update(float delta);
        bool isEnd();
    }

    public LuaState luaState;
    public List<UpdateLogic> updateList = new List<UpdateLogic>();
    readonly List<KeyValuePair<LuaFunction, LuaTable>> updates = new List<KeyValuePair<LuaFunction, LuaTable>>();
    readonly List<KeyValuePair<LuaFunction, LuaTable>> fixedUpdates = new List<KeyValuePair<LuaFunction, LuaTable>>();

    protected override void Init()
    {
        DontDestroyOnLoad(gameObject);
        luaState = new LuaState();
        luaState.loaderDelegate = LuaLoader.Load;
        IntPtr l = luaState.L;
        Lua_TTUtil.reg(l);
        Lua_LuaEvent.reg(l);
        Lua_LuaHttpHelper.reg(l);
        Lua_LuaMicphoneRecord.reg(l);
        Lua_LuaAsync_IEAsync.reg(l);
        // [CustomLuaClass] classes without a Lua_* wrapper are bound by reflection.
        foreach (Type t in typeof(TTLuaMain).Assembly.GetTypes())
            if (t.IsDefined(typeof(CustomLuaClassAttribute), false)
                && Type.GetType("Lua_" + t.FullName.Replace('.', '_').Replace('+', '_')) == null)
                LuaObject.bindType(l, t);
        Messenger.AddListener("NETWORK_DISCONNECT", () => { if (luaState != null) BrocastToLua("NETWORK_DISCONNECT"); });
    }

    /// <summary>Runs a Lua file found by LuaLoader (a.b.c names asset c); returns what the chunk returns.</summary>
    public object DoFile(string path)
    {
        byte[] bytes = LuaLoader.Load(path);
        if (bytes == null)
        {
            Debug.LogError("Lua file not found: " + path);
            return null;
        }
        return luaState.doBuffer(bytes, "@" + path);
    }

    public void AddUpdate(LuaFunction fn, LuaTable self = null)
    {
        updates.Add(new KeyValuePair<LuaFunction, LuaTable>(fn, self));
    }

    public void AddFixedUpdate(LuaFunction fn, LuaTable self = null)
    {
        fixedUpdates.Add(new KeyValuePair<LuaFunction, LuaTable>(fn, self));
    }

    /// <summary>Calls the scripts' global function BrocastToLua(eventName, args...) when they define one.</summary>
    public void BrocastToLua(string eventName, params object[] args)
    {
        LuaFunction fn = luaState.getFunction("BrocastToLua");
        if (fn == null) return;
        args = args ?? new object[0];
        object[] all = new object[args.Length + 1];
        all[0] = eventName;
        args.CopyTo(all, 1);
        fn.call(all);
        fn.Dispose();
    }

    void Update()
    {
        float delta = Time.deltaTime;
        foreach (UpdateLogic u in updateList.ToArray())
        {
            try { u.Update(delta); }
            catch (Exception e) { Debug.LogException(e); }
        }
        updateList.RemoveAll(u => u.isEnd());
        Call(updates, delta);
    }

    void FixedUpdate()
    {
        Call(fixedUpdates, Time.fixedDeltaTime);
    }

    static void Call(List<KeyValuePair<LuaFunction, LuaTable>> list, float delta)
    {
        foreach (var kv in list.ToArray())
        {
            if (kv.Value != null) kv.Key.call(kv.Value, delta);
            else kv.Key.call(delta);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (luaState != null) luaState.Dispose();
        luaState = null;
    }
}
