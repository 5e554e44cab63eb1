/*
 * Resolves audio clip names to pooled instances. Each path cuts the name down to its last dot- or
 * slash-separated segment and returns a pool hit for it at once. On a miss it loads the clip,
 * wraps it through InitPool into a template holding an AudioSource, and takes an instance from the
 * "Audio" pool. TTLoadHelp.LoadFromAB("audio") decides whether the clip comes from a bundle named
 * after the segment or from an .ogg under Assets/Audio. LoadBgMusic instead reads an .ogg that
 * sits in persistent data.
 */
using System;
using UnityEngine;
using TinyTeam.Debuger;

public class AudioLoader
{
    public static void Load(string fileName, Action<UnityEngine.Object> callback)
    {
        //ab
        if (TTLoadHelp.LoadFromAB("audio"))
        {
            // In bundle mode the callback variant just runs the synchronous Load, so the callback
            // fires before this method returns, and not at all when the load fails.
            UnityEngine.Object o = Load(fileName);
            if (o != null) callback.Invoke(o);
            return;
        }
        else
        {
            // As in the synchronous overloads, dots and slashes separate segments and the pool is
            // keyed by the last one, the clip's name.
            fileName = fileName.Replace('.', '/');
            string[] paths = fileName.Split('/');
            string shortName = paths[paths.Length - 1];
            UnityEngine.Object o = TTPoolManager.GetObjectFrom("Audio", shortName);
            if (o != null)
            {
                callback.Invoke(o);
                return;
            }
            // Example: "sfx.ui.click" became "sfx/ui/click" above, so the asset is read from
            // Assets/Audio/sfx/ui/click.ogg while the pool is queried with "click".
            string newPath = "Assets/Audio/" + fileName + ".ogg";
            o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o != null)
            {
                InitPool(o);
                // This lookup by shortName finds the new pool only if the loaded clip's name
                // equals that segment, since InitPool names its template after clip.name.
                UnityEngine.Object temp = TTPoolManager.GetObjectFrom("Audio", shortName);

                if (temp != null)
                {
                    callback.Invoke(temp);
                }

            }
            else
            {
                TTDebuger.LogError("Cant Load ui : " + newPath);
            }
        }

    }

    #region Util
    //load
    public static UnityEngine.Object Load(string fileName)
    {

        //ab
        if (TTLoadHelp.LoadFromAB("audio"))
        {
            fileName = fileName.Replace('.', '/');
            string[] paths = fileName.Split('/');
            string shortName = paths[paths.Length - 1];
            UnityEngine.Object o = TTPoolManager.GetObjectFrom("Audio", shortName);
            if (o != null)
            {
                return o;
            }

            // fn comes out as the same last segment as shortName; the bundle is "au." plus it, and
            // the asset inside carries that name.
            string fn = fileName.Substring(fileName.LastIndexOf('/') + 1);
            o = TTSingleton<TTLoadBase>.Instance.LoadAsset("au." + fn, fn);
            if (o != null)
            {
                InitPool(o);
                UnityEngine.Object temp = TTPoolManager.GetObjectFrom("Audio", fn);

                return temp;
            }
        }
        else
        {
            fileName = fileName.Replace('.', '/');
            string[] paths = fileName.Split('/');
            string shortName = paths[paths.Length - 1];
            UnityEngine.Object o = TTPoolManager.GetObjectFrom("Audio", shortName);
            if (o != null)
            {
                return o;
            }

            string newPath = "Assets/Audio/" + fileName + ".ogg";
            o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o != null)
            {
                InitPool(o);
                UnityEngine.Object temp = TTPoolManager.GetObjectFrom("Audio", shortName);

                return temp;
            }
        }

        return null;
    }

    /// <summary>
    /// Serves clips placed in persistent data rather than shipped ones, with no bundle branch, and
    /// returns null when the local file gives no clip.
    /// </summary>
    public static UnityEngine.Object LoadBgMusic(string fileName)
    {
        Debug.Log(fileName);
        fileName = fileName.Replace('.', '/');
        string[] paths = fileName.Split('/');
        string shortName = paths[paths.Length - 1];
        UnityEngine.Object o = TTPoolManager.GetObjectFrom("Audio", shortName);
        if (o != null)
        {
            return o;
        }

        //加载本地音频
        string newPath = Application.persistentDataPath + "/audio/" + fileName + ".ogg";
        o = TTSingleton<TTLoadFile>.Instance.GetLocalClip(newPath);
        Debug.Log(newPath);
        if (o != null)
        {
            // The clip is renamed before pooling because InitPool names the template after the
            // clip, and the lookup below uses shortName.
            o.name = shortName;
            InitPool(o);
            UnityEngine.Object temp = TTPoolManager.GetObjectFrom("Audio", shortName);

            return temp;
        }

        return null;
    }

    public static void InitPool(UnityEngine.Object clip)
    {
        // The template's AudioSource does not start by itself and holds the clip, or null if the
        // object is not an AudioClip, so callers must play pooled instances explicitly.
        GameObject go = new GameObject(clip.name);
        AudioSource aus = go.AddComponent<AudioSource>();
        aus.playOnAwake = false;
        aus.clip = clip as AudioClip;
        // On the pool's prefab, so every instance it makes hides when played out.
        go.AddComponent<TTAudioAutoDisabled>();
        TTPoolManager.InitPoolPreload("Audio", go.transform, 1, 10);
    }
    #endregion
}
