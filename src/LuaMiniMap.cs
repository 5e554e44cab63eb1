/// <summary>
/// Forwards Lua calls to MiniMap's static CreateAll and DeleteAll, passing the image path and, for
/// creation, the mini width and height.
/// </summary>
[SLua.CustomLuaClassAttribute]
public class LuaMiniMap
{
    public LuaMiniMap(){
    }

    public static void CreateAll(string imgPath, int  miniWidth, int miniHeight)
    {
        MiniMap.CreateAll(imgPath, miniWidth, miniHeight);
    }

    public static void DeleteAll(string imgPath)
    {
        MiniMap.DeleteAll(imgPath);
    }
}
