/*
 * Resolves dotted UI names to prefabs, sprites and images. Assets come either from asset bundles
 * through TTLoadBase or from project paths through TTLoadHelp.LoadAssetAtPath. Each call chooses
 * the source through TTLoadHelp.LoadFromAB with the kind "prefab" or "image". Each kind has a
 * callback form and a returning form that map names the same way. The clone helpers instantiate a
 * loaded prefab, reparent it and restore the layout values that parenting would change. In path
 * mode a miss is logged, and a callback is not called.
 */
using SLua;
using System;
using UnityEngine;

public class UILoader
{
    /// <summary>
    /// In bundle mode only the part after the last dot is used, as both the bundle suffix and the
    /// asset name: "main.login" loads asset "login" from bundle "ui.login". A name with no dot is
    /// used whole, since LastIndexOf returns -1. In path mode every dot becomes a folder separator,
    /// giving Assets/UI/main/login.prefab.
    /// </summary>
    public static void Load(string fileName, Action<UnityEngine.Object> callback)
    {
        if(TTLoadHelp.LoadFromAB("prefab"))
        {
            string type = fileName.Substring(fileName.LastIndexOf('.') + 1);
            TTSingleton<TTLoadBase>.Instance.LoadAssetAsync("ui." + type, type, callback);
        }
        else
        {
            string path = "Assets/UI/" + fileName.Replace('.', '/') + ".prefab";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(path, typeof(UnityEngine.Object));
            if (prefab != null)
            {
                callback(prefab);
            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load ui : " + path);
            }
        }
       
    }

    /// <summary>
    /// SetParent keeps the world position by default, which would change local values. So this
    /// keeps the clone's layout across it: plain transforms get their local position and scale
    /// back, and RectTransforms their anchored position, size and scale. The clone, not the prefab,
    /// reaches callback, which may be null.
    /// </summary>
    public static void LoadClone(string fileName, Transform parent, Action<UnityEngine.Object> callback)
    {
        Load(fileName, (obj) =>
        {
            GameObject go = GameObject.Instantiate(obj) as GameObject;
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt == null)
            {
                Vector3 pos = go.transform.localPosition;
                Vector3 scale = go.transform.localScale;
                go.transform.SetParent(parent);
                go.transform.localPosition = pos;
                go.transform.localScale = scale;
            }
            else
            {
                Vector3 pos = rt.anchoredPosition3D;
                Vector2 size = rt.sizeDelta;
                Vector3 scale = rt.transform.localScale;
                go.transform.SetParent(parent);
                rt.anchoredPosition3D = pos;
                rt.sizeDelta = size;
                rt.transform.localScale = scale;
            }
            if (callback != null)
            {
                callback(go);
            }
        });
    }

    /// <summary>
    /// Uses the same name mapping as the callback version but returns the asset. In path mode it
    /// logs a miss and returns null.
    /// </summary>
    public static UnityEngine.Object Load(string fileName)
    {
        if(TTLoadHelp.LoadFromAB("prefab"))
        {
            string type = fileName.Substring(fileName.LastIndexOf('.') + 1);
            return TTSingleton<TTLoadBase>.Instance.LoadAsset("ui." + type, type);
        }
        else
        {
            string path = "Assets/UI/" + fileName.Replace('.', '/') + ".prefab";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(path, typeof(UnityEngine.Object));
            if(prefab == null)
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load ui : " + path);
            }
            return prefab;
        }
        
    }

    /// <summary>
    /// Returns null without instantiating when the prefab is missing. Unlike the callback version,
    /// the non-UI branch saves lossyScale, the clone's world scale before parenting, and writes it
    /// back as the local scale.
    /// </summary>
    public static UnityEngine.Object LoadClone(string fileName, Transform parent)
    {
        UnityEngine.Object prefab = Load(fileName);
        if(prefab == null)
        {
            return null;
        }
        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        RectTransform rt = go.GetComponent<RectTransform>();
        if (rt == null)
        {
            Vector3 pos = go.transform.localPosition;
            Vector3 scale = go.transform.lossyScale;
            go.transform.SetParent(parent);
            go.transform.localPosition = pos;
            go.transform.localScale = scale;
        }
        else
        {
            Vector3 pos = rt.anchoredPosition3D;
            Vector2 size = rt.sizeDelta;
            Vector3 scale = rt.transform.localScale;
            go.transform.SetParent(parent);
            rt.anchoredPosition3D = pos;
            rt.sizeDelta = size;
            rt.transform.localScale = scale;
        }
        
        return go;
    }




    /// <summary>
    /// fileName needs at least one dot. Bundle mode splits on dots and uses the first two parts:
    /// "common.btn_ok" loads sprite "btn_ok" from bundle "img.common.atlas". Path mode tries
    /// Assets/RawUI/common/btn_ok.png first, then the atlas folder of the first segment.
    /// </summary>
    public static void LoadSprite(string fileName, Action<Sprite> callback)
    {
        if(TTLoadHelp.LoadFromAB("image"))
        {
            var strs = fileName.Split('.');
            TTSingleton<TTLoadBase>.Instance.LoadAssetAsync("img." + strs[0] + ".atlas", strs[1], (o) =>
            {
                callback(o as Sprite);
            });
        }
        else
        {
            string file = "Assets/RawUI/" + fileName.Replace('.', '/') + ".png";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(Sprite));
            //如果有图集的情况
            if (prefab == null)
            {
                // Only the first and last segments go into the fallback: "a.b.c" first tries
                // Assets/RawUI/a/b/c.png, then Assets/RawUI/a/atlas/c.png.
                file = string.Format("Assets/RawUI/{0}/atlas/{1}.png", fileName.Substring(0, fileName.IndexOf('.')), fileName.Substring(fileName.LastIndexOf('.') + 1));
                prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(Sprite));
            }
            if (prefab != null)
            {
                callback(prefab as Sprite);
            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load sprite : " + file);
            }
        }

    }

    /// <summary>
    /// A bundle miss returns null without logging. Only path-mode misses are logged.
    /// </summary>
    public static Sprite LoadSprite(string fileName)
    {
        if (TTLoadHelp.LoadFromAB("image"))
        {
            var strs = fileName.Split('.');
            UnityEngine.Object o = TTSingleton<TTLoadBase>.Instance.LoadAsset("img." + strs[0] + ".atlas", strs[1]);
            if (o != null)
            {
                return o as Sprite;
            }
        }
        else
        {
            string file = "Assets/RawUI/" + fileName.Replace('.', '/') + ".png";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(Sprite));
            //如果有图集的情况
            if (prefab == null)
            {
                file = string.Format("Assets/RawUI/{0}/atlas/{1}.png", fileName.Substring(0, fileName.IndexOf('.')), fileName.Substring(fileName.LastIndexOf('.') + 1));
                prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(Sprite));
            }
            if (prefab == null)
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load sprite : " + file);
            }
            else
            {
                return prefab as Sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike LoadSprite, each image is its own bundle named by both parts: "bg.home" loads asset
    /// "home" from bundle "img.bg.home". The asset is typed as Object rather than Sprite. Path-mode
    /// lookup and fallback match LoadSprite.
    /// </summary>
    public static void LoadImage(string fileName, Action<UnityEngine.Object> callback)
    {
        if (TTLoadHelp.LoadFromAB("image"))
        {
            var strs = fileName.Split('.');
            TTSingleton<TTLoadBase>.Instance.LoadAssetAsync("img." + strs[0] + "." + strs[1], strs[1], callback);
        }
        else
        {
            string file = "Assets/RawUI/" + fileName.Replace('.', '/') + ".png";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(UnityEngine.Object));
            //如果有图集的情况
            if (prefab == null)
            {
                file = string.Format("Assets/RawUI/{0}/atlas/{1}.png", fileName.Substring(0, fileName.IndexOf('.')), fileName.Substring(fileName.LastIndexOf('.') + 1));
                prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(UnityEngine.Object));
            }
            if (prefab != null)
            {
                callback(prefab);
            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load sprite : " + file);
            }
        }
    }

    /// <summary>
    /// Returning form of LoadImage, with the same bundle naming and path fallback. A path-mode miss
    /// is logged and null is returned.
    /// </summary>
    public static UnityEngine.Object LoadImage(string fileName)
    {
        if (TTLoadHelp.LoadFromAB("image"))
        {
            var strs = fileName.Split('.');
            return TTSingleton<TTLoadBase>.Instance.LoadAsset("img." + strs[0] + "." + strs[1], strs[1]);
        }
        else
        {
            string file = "Assets/RawUI/" + fileName.Replace('.', '/') + ".png";
            UnityEngine.Object prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(UnityEngine.Object));
            //如果有图集的情况
            if (prefab == null)
            {
                file = string.Format("Assets/RawUI/{0}/atlas/{1}.png", fileName.Substring(0, fileName.IndexOf('.')), fileName.Substring(fileName.LastIndexOf('.') + 1));
                prefab = TTLoadHelp.LoadAssetAtPath(file, typeof(UnityEngine.Object));
            }
            if (prefab == null)
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load img : " + file);
            }
            return prefab;
        }
    }

}
