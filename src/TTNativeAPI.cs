#if UNITY_ANDROID
using System.Collections.Generic;
using UnityEngine;
using SLua;
using TinyTeam.Debuger;

[CustomLuaClass]
public class TTNativeAPI : MonoBehaviour
{
    private static AndroidJavaClass _helper;
    private static readonly Dictionary<string, AndroidJavaClass> _helpers = new Dictionary<string, AndroidJavaClass>();
    [DoNotToLua]
    public static AndroidJavaClass GetHelper(string className)
    {
       AndroidJavaClass c;
       if (!_helpers.TryGetValue(className, out c)) _helpers[className] = c = new AndroidJavaClass("com.draretec.unityhelper." + className);
       return c;
    }

    [DoNotToLua]
    public static AndroidJavaClass helper
    {
        get
        {
            if (null != _helper) return _helper;
            _helper = new AndroidJavaClass("com.draretec.unityhelper.Unity3dHelper");
            return _helper;
        }
    }

    [DoNotToLua]
    public bool quitNeedTwo = true;
    [DoNotToLua]
    public float quitTime = 1f;
    private float current;

    private static AndroidJavaObject _ajo;
    [DoNotToLua]
    public static AndroidJavaObject ajo
    {
        get
        {
            if (null != _ajo) return _ajo;
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _ajo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            return _ajo;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!quitNeedTwo)
            {
                helper.CallStatic("SystemExit");
                return;
            }

            if (Time.realtimeSinceStartup - current > quitTime)
            {
                helper.CallStatic("SendToast", "再按一次返回键退出", 500);
                current = Time.realtimeSinceStartup;
            }
            else
            {
                helper.CallStatic("SystemExit");
            }
        }
    }

    #region method

    public static void Call(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            ajo.Call(method, args);
        }
        else
        {
            GetHelper(scene).Call(method, args);
        }
    }

    public static string CallString(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return ajo.Call<string>(method, args);
        }
        return GetHelper(scene).Call<string>(method, args);
    }

    public static int CallInt(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return ajo.Call<int>(method, args);
        }
        return GetHelper(scene).Call<int>(method, args);
    }

    public static bool CallBool(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return ajo.Call<bool>(method, args);
        }
        return GetHelper(scene).Call<bool>(method, args);
    }

    //Static
    public static void CallStatic(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            helper.CallStatic(method, args);
        }
        else
        {
            GetHelper(scene).CallStatic(method, args);
        }
    }

    public static string CallStaticString(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return helper.CallStatic<string>(method, args);
        }
        return GetHelper(scene).CallStatic<string>(method, args);
    }

    public static int CallStaticInt(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return helper.CallStatic<int>(method, args);
        }
        return GetHelper(scene).CallStatic<int>(method, args);
    }

    public static bool CallStaticBool(string scene, string method, params object[] args)
    {
        if (string.IsNullOrEmpty(scene))
        {
            return helper.CallStatic<bool>(method, args);
        }
        return GetHelper(scene).CallStatic<bool>(method, args);
    }

    #endregion

    void OnRespUnity3dHelper(string msg)
    {
        TTDebuger.Log(msg);
        TTSingleton<TTLuaMain>.Instance.BrocastToLua("OnRespUnity3dHelper", msg);
    }
}
#endif
