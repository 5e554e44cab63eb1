using System.IO;
using UnityEngine;

/// <summary>
/// Lua sources and protobuf files, read as ConfigLoader reads configs: in bundle mode from "lua.all" / "pb.all", the
/// asset named by the text after the last dot ("a.b.c" reads asset "c"), passed through EncryptLua and BOM stripping;
/// otherwise from files under Application.dataPath. Null when there is none.
/// </summary>
public class LuaLoader
{
    public static byte[] Load(string fileName)
    {
        return LoadFrom("lua", "lua.all", fileName, "/Lua/", ".lua");
    }

    public static byte[] LoadLua(string fileName)
    {
        return Load(fileName);
    }

    public static byte[] LoadPB(string path)
    {
        return LoadFrom("pb", "pb.all", path, "/PB/", ".pb");
    }

    public static byte[] LoadPBParser(string path)
    {
        return LoadFrom("pb", "pb.all", path, "/PB/", ".lua");
    }

    static byte[] LoadFrom(string key, string abName, string fileName, string folder, string ext)
    {
        if (TTLoadHelp.LoadFromAB(key))
        {
            string asset = fileName.Substring(fileName.LastIndexOf('.') + 1);
            TextAsset o = TTSingleton<TTLoadBase>.Instance.LoadAsset(abName, asset) as TextAsset;
            if (o == null)
                return null;
            byte[] bytes = TTLoadHelp.EncryptLua(o.bytes);
            return SLua.LuaState.CleanUTF8Bom(bytes);
        }
        string p = Application.dataPath + folder + fileName.Replace('.', '/') + ext;
        return File.Exists(p) ? File.ReadAllBytes(p) : null;
    }
}
