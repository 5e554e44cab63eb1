/// <summary>
/// Forwards a file path from Lua to the shared HttpHelper instance, which uploads or downloads a
/// recorded clip.
/// </summary>
[SLua.CustomLuaClassAttribute]
public class LuaHttpHelper
{

    public LuaHttpHelper(){
    }

    public static void UpLoadRecordClip(string path)
    {
        TTSingleton<HttpHelper>.Instance.UpLoadRecordClip(path);
    }

    public static void DownLoadRecordClip(string path)
    {
        TTSingleton<HttpHelper>.Instance.DownLoadRecordClip(path);
    }
}
