/*
 * Binds LuaMicphoneRecord's static recording controls into Lua through SLua. StartRecord_s reads
 * no arguments, and StopRecord_s reads a clip name from slot 1. Each wrapper forwards to the
 * static method of the same name and returns a single true flag. reg registers both wrappers under
 * "LuaMicphoneRecord" and attaches constructor through createTypeMetatable.
 */
using System;
using UnityEngine;
using SLua;
using UnityEngine.Networking;
[UnityEngine.Scripting.Preserve]
public class Lua_LuaMicphoneRecord : LuaObject
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int constructor(IntPtr l)
    {
        try
        {
            LuaMicphoneRecord o;
            o = new LuaMicphoneRecord();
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
    static public int StartRecord_s(IntPtr l)
    {
        try
        {
            // No Lua arguments are read here, so any extra arguments Lua passes are ignored.
            LuaMicphoneRecord.StartRecord();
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
    static public int StopRecord_s(IntPtr l)
    {
        try
        {
            System.String clipName;
            // The clip name is supplied only when recording stops, not when it starts, and is
            // passed to StopRecord unchanged.
            checkType(l,1,out clipName);
            LuaMicphoneRecord.StopRecord(clipName);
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
        getTypeTable(l, "LuaMicphoneRecord");
        addMember(l, StartRecord_s);
        addMember(l, StopRecord_s);
        // The metatable is created last, after both members are added, so they are part of the
        // "LuaMicphoneRecord" table.
        createTypeMetatable(l, constructor, typeof(LuaMicphoneRecord));
    }
}
