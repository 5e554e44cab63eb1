/*
 * Hands out pooled effect instances. Each call first asks the "Effect" pool for fileName. On a
 * miss it loads the prefab from the "eff." + fileName bundle or from Assets/Effect, registers it
 * with TTPoolManager.InitPoolPreload and takes an instance from that pool. The callback variant
 * waits on an asynchronous bundle load, while the other variant loads synchronously and returns
 * the instance or null.
 */
using System;
using UnityEngine;

/// <summary>
/// Effects are pooled under "Effect", keyed by the loaded prefab's name: from bundles fileName as
/// passed, dots included; in the editor its last segment.
/// </summary>
public class EffectLoader
{

    public static void Load(string fileName, Action<UnityEngine.Object> callback)
    {
        UnityEngine.Object o = TTPoolManager.GetObjectFrom("Effect", fileName);
        if (o != null)
        {
            callback.Invoke(o);
            return;
        }
        //ab
        if (TTLoadHelp.LoadFromAB("effect"))
        {
            // The lambda captures o and fileName; when the bundle yields nothing, no error is
            // logged and the callback is never called.
            TTSingleton<TTLoadBase>.Instance.LoadAssetAsync("eff." + fileName, fileName, (obj) =>
            {
                if (obj!=null)
                {
                    // Assumes the loaded asset is a GameObject, whose transform becomes the pool
                    // template.
                    TTPoolManager.InitPoolPreload("Effect", (obj as GameObject).transform, 1, 10);
                    o = TTPoolManager.GetObjectFrom("Effect", fileName);

                    if (o != null && callback != null)
                    {
                        callback.Invoke(o);
                    } 
                } 
            });

        }
        else
        {
            // Example: "fx.hit" loads Assets/Effect/fx/hit.prefab, and that prefab's name, "hit",
            // is the key used below.
            string newPath = "Assets/Effect/" + fileName.Replace('.', '/') + ".prefab";
            
            o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o != null)
            {
                TTPoolManager.InitPoolPreload("Effect", (o as GameObject).transform, 1, 10);
                o = TTPoolManager.GetObjectFrom("Effect", o.name);

                if (o != null && callback != null)
                {
                    callback.Invoke(o);
                }

            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load effect : " + newPath);
            }

        }

    }
    #region Util
    //load
    public static UnityEngine.Object Load(string fileName) // return a temp object
    {
        UnityEngine.Object o = null;
        //check temp
        o = TTPoolManager.GetObjectFrom("Effect", fileName);
        if (o != null)
        {
            return o;
        }

        //ab
        if (TTLoadHelp.LoadFromAB("effect"))
        {
            o = TTSingleton<TTLoadBase>.Instance.LoadAsset("eff." + fileName, fileName);
        }
        else
        {
            string newPath = "Assets/Effect/" + fileName.Replace('.', '/') + ".prefab";
            o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o == null)
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load effect : " + newPath);
            }
        }


        // Both sources meet here so pooling is written once; the editor branch has already logged
        // a failure, while a failed bundle load just falls through to null.
        if (o != null)
        {
            TTPoolManager.InitPoolPreload("Effect", (o as GameObject).transform, 1, 10);
            o = TTPoolManager.GetObjectFrom("Effect", o.name);
        }

        if (o != null)
        {
            return o;
        }
        return null;
    }
    #endregion
}
