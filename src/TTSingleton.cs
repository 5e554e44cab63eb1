/*
 * Gives each MonoBehaviour subclass T one lazily created instance. The first Instance access makes
 * a new GameObject, adds T and calls Init, and OnDestroy clears the cached reference so the next
 * access builds a fresh one.
 */
using UnityEngine;

/// <summary>
/// 继承MonoBehaviour实现单例
/// </summary>
/// <typeparam name="T">Singleton<T></typeparam>
public class TTSingleton<T> : MonoBehaviour where T : TTSingleton<T>
{
    private static object _lock = new object();

    /// <summary>
    /// Unity's overloaded == treats a destroyed component as null, so a destroyed instance is
    /// replaced on the next access.
    /// </summary>
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    GameObject go = new GameObject("(singleton)" + typeof(T));
                    _instance = go.AddComponent<T>();
                    // Init runs after AddComponent, so T's Awake has already run when Init is
                    // called.
                    _instance.Init();
                }
            }
            return _instance;
        }
    }
    protected virtual void Init()
    {

    }

    protected virtual void OnDestroy()
    {
        _instance = null;
        Debug.Log(">>>>>> on destroy:" + gameObject.name);
    }
}
