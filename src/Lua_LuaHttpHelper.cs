/*
 * Binds LuaHttpHelper's static upload and download calls for recorded clips into Lua through SLua.
 * Each wrapper reads a clip name string from slot 1, calls the matching static method, and returns
 * only a true flag, so Lua gets no transfer result from these calls. reg adds both wrappers to the
 * "LuaHttpHelper" type table and then creates its metatable with constructor.
 */
using System;
using UnityEngine;
using SLua;
using UnityEngine.Networking;
[UnityEngine.Scripting.Preserve]
public class Lua_LuaHttpHelper : LuaObject
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int constructor(IntPtr l)
    {
        try
        {
            LuaHttpHelper o;
            o = new LuaHttpHelper();
            pushValue(l,true);
            pushValue(l,o);
            return 2;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int UpLoadRecordClip_s(IntPtr l)
    {
        try
        {
            System.String clipName;
            // The clip name is the only argument. An exception while reading it or during the
            // upload call is turned into a Lua error by error(l,e).
            checkType(l,1,out clipName);
            LuaHttpHelper.UpLoadRecordClip(clipName);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int DownLoadRecordClip_s(IntPtr l)
    {
        try
        {
            System.String clipName;
            checkType(l,1,out clipName);
            // The wrapper returns as soon as this call returns; Lua sees only the flag and gets no
            // value from DownLoadRecordClip.
            LuaHttpHelper.DownLoadRecordClip(clipName);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [UnityEngine.Scripting.Preserve]
    static public void reg(IntPtr l)
    {
        getTypeTable(l, "LuaHttpHelper");
        addMember(l, UpLoadRecordClip_s);
        addMember(l, DownLoadRecordClip_s);
        // Members are added before the metatable is created, which binds the table to
        // typeof(LuaHttpHelper).
        createTypeMetatable(l, constructor, typeof(LuaHttpHelper));
    }
}
