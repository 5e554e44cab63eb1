/*
 * Gives Lua access to TTDebuger logging and console command registration, plus raw byte file
 * helpers under Application.dataPath. Overloads without a custom type pass null for it.
 * WriteBuffer reads its argument directly off the Lua stack as a raw C function, and LoadBuffer
 * reads a file back as bytes.
 */
using System;
using TinyTeam.Debuger;
using UnityEngine;

[SLua.CustomLuaClassAttribute]
public class LuaTTDebugerBind
{

    public LuaTTDebugerBind(){
    }

    public static void Log(object message)
    {
        TTDebuger.Log(message, null);
    }

    public static void Log(object message, string customType)
    {
        TTDebuger.Log(message, customType);
    }

    public static void Log(object message, string customType, Color col)
    {
        TTDebuger.Log(message, customType, col);
    }

    public static void LogError(object message)
    {
        TTDebuger.LogError(message, null);
    }

    public static void LogError(object message, string customType)
    {
        TTDebuger.LogError(message, customType);
    }

    public static void LogWarning(object message)
    {
        TTDebuger.LogWarning(message, null);
    }

    public static void LogWarning(object message, string customType)
    {
        TTDebuger.LogWarning(message, customType);
    }

    public static void RegisterCommand(string commandString, Func<string[], object> commandCallback,string describe)
    {
        TTDebuger.RegisterCommand(commandString, commandCallback, describe);
    }

    public static void UnRegisterCommand(string commandString)
    {
        TTDebuger.UnRegisterCommand(commandString);
    }


    /// <summary>
    /// Exported as a raw Lua C function so the byte length comes straight from the Lua stack; it
    /// always pushes true and returns 1, meaning one result, whether or not a file was written.
    /// </summary>
    [SLua.MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
    [SLua.StaticExportAttribute]
    static public int WriteBuffer(System.IntPtr l)
    {
        var type = SLua.LuaDLL.lua_type(l, 1);
        if (type == SLua.LuaTypes.LUA_TSTRING)
        {
            int len;
            // The length is taken from Lua, so the copy includes every byte, even zero bytes
            // inside the string.
            IntPtr src = SLua.LuaDLL.luaS_tolstring32(l, 1, out len);
            if (len > 0)
            {
                byte[] bytes = new byte[len];
                System.Runtime.InteropServices.Marshal.Copy(src, bytes, 0, len);
                // The file name is the seconds since startup; for example 12.5 gives
                // dataPath/12.5.bytes, and a second write with the same time value overwrites that
                // file.
                System.IO.File.WriteAllBytes(Application.dataPath + "/" + UnityEngine.Time.realtimeSinceStartup + ".bytes", bytes);

            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant write null buffer.");
            }
        }
        else
        {
            TinyTeam.Debuger.TTDebuger.LogError("WriteBuffer not bytes!");
        }
        SLua.LuaObject.pushValue(l, true);
        return 1;
    }

    public static byte[] LoadBuffer(string fileFullName)
    {
        try
        {
            // Any exception, such as a missing file, is logged and turned into a null return.
            return System.IO.File.ReadAllBytes(Application.dataPath + "/" + fileFullName);
        }
        catch (Exception e)
        {
            TinyTeam.Debuger.TTDebuger.LogError("cant LoadBuffer exception:" + e.Message);
            return null;
        }
    }
}
