/// <summary>
/// Exposes the shared TTNetwork instance to Lua for connecting with a callback, closing, sending
/// messages by id, reading connection state and setting the heartbeat interval.
/// </summary>
[SLua.CustomLuaClassAttribute]
public class LuaNetwork
{
    public LuaNetwork(){
    }

    /// <summary>
    /// The Lua function is wrapped in a C# delegate that calls it with the integer state TTNetwork
    /// reports.
    /// </summary>
    public static void Connect(string ip, int port, SLua.LuaFunction fn)
    {
        TTSingleton<TTNetwork>.Instance.Connect(ip, port, (int state) => { fn.call(state); });
    }

    static public void Disconnect()
    {
        TTSingleton<TTNetwork>.Instance.Close();
    }


    /// <summary>
    /// With no payload, the message goes out with an empty string through the string overload of
    /// SendMsg.
    /// </summary>
    static public void Request(int id)
    {
        TTSingleton<TTNetwork>.Instance.SendMsg(id, string.Empty);
    }

    static public void Request(int id, byte[] bytes)
    {
        TTSingleton<TTNetwork>.Instance.SendMsg(id, bytes);
    }

    public static bool isConnect
    {
        get { return TTSingleton<TTNetwork>.Instance.isConnect; }
    }

    public static bool isConnecting
    {
        get { return TTSingleton<TTNetwork>.Instance.isConnecting; }
    }

    public static void StartHeartBeat(int time)
    {
        TTSingleton<TTNetwork>.Instance.heartBeatTime = time;
    }

    /// <summary>
    /// Zero is the stop value; StartHeartBeat stores whatever time Lua passes.
    /// </summary>
    public static void StopHeartBeat()
    {
        TTSingleton<TTNetwork>.Instance.heartBeatTime = 0;
    }
}
