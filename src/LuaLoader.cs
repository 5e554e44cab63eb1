/// <summary>
/// Lua sources and protobuf files, read as ConfigLoader reads configs in bundle mode (the only mode TTLoadHelp.LoadFromAB
/// gives): from "lua.all" / "pb.all", the asset named by the text after the last dot ("a.b.c" reads asset "c"), passed
/// through EncryptLua and BOM stripping. Null when there is none.
/// </summary>
public class LuaLoader
{
    public static byte[] Load(string fileName)
    {
        return LoadFrom("lua.all", fileName);
    }

    public static byte[] LoadPB(string path)
    {
        return LoadFrom("pb.all", path);
    }

    public static byte[] LoadPBParser(string path)
    {
        return LoadFrom("pb.all", path);
    }

    static byte[] LoadFrom(string abName, string fileName)
    {
        string asset = fileName.Substring(fileName.LastIndexOf('.') + 1);
        UnityEngine.TextAsset o = TTSingleton<TTLoadBase>.Instance.LoadAsset(abName, asset) as UnityEngine.TextAsset;
        return o == null ? null : SLua.LuaState.CleanUTF8Bom(TTLoadHelp.EncryptLua(o.bytes));
    }
}
