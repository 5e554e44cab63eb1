/// <summary>
/// Lets Lua start microphone recording and stop it with a file path, both through the shared
/// MicphoneRecord instance.
/// </summary>
[SLua.CustomLuaClassAttribute]
public class LuaMicphoneRecord
{
    public LuaMicphoneRecord(){
    }

    public static void StartRecord()
    {
        TTSingleton<MicphoneRecord>.Instance.StartRecord();
    }

    public static void StopRecord(string path)
    {
        TTSingleton<MicphoneRecord>.Instance.StopRecord(path);
    }
}
