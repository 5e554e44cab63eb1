/*
 * Runs the Lua file named by luaFilePath through the shared TTLuaMain instance when the component
 * starts; Unity can set the public path in the inspector.
 */
using UnityEngine;
using SLua;

public class TTLuaExecute : MonoBehaviour
{
    public string luaFilePath = string.Empty;

    void Start()
    {
        TTSingleton<TTLuaMain>.Instance.DoFile(luaFilePath);
    }
}
