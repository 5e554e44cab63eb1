/*
 * Loads loose files from persistentDataPath. Images become compressed textures and audio files
 * become clips, both cached by relative path; local clips are loaded by absolute path and are not
 * cached, and Lua scripts are read as UTF-8 text. The unload methods only drop cache entries and
 * don't destroy the cached objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class TTLoadFile : TTSingleton<TTLoadFile> {
    private Dictionary<string, UnityEngine.Object> dic = new Dictionary<string, UnityEngine.Object>();

    protected override void Init() {
        base.Init();
        DontDestroyOnLoad(gameObject);
    }

    public void Unload(string path) {
        if (dic.ContainsKey(path)) {
            dic.Remove(path);
        }
    }

    /// <summary>
    /// Matches the full runtime type name, for example "UnityEngine.Texture2D" for GetComic
    /// results. Keys are gathered first because the dictionary can't change during foreach.
    /// </summary>
    public void UnloadType(string type) {
        List < string> list = new List<string>();
        foreach (var kv in dic) {
            if (kv.Value.GetType().ToString() == type) {
                list.Add(kv.Key);
            }
        }

        for (int i = 0; i < list.Count; i++) {
            dic.Remove(list[i]);
        }
    }

    public void UnloadAll() {
        dic.Clear();
    }

    public UnityEngine.Object GetComic(string path, int width, int height) {
        string file = TTLoadHelp.GetRootPath() + "/" + path;
        // The cache is checked before the file, so a cached texture is returned even if its file
        // has since been deleted.
        if (dic.ContainsKey(path)) {
            return dic[path];
        } else {
            if (File.Exists(file)) {
                byte[] bytes = File.ReadAllBytes(file);
                // LoadImage resizes the texture to the decoded image, so width and height only set
                // its starting size.
                Texture2D t = new Texture2D(width,height,Application.platform == RuntimePlatform.IPhonePlayer ? TextureFormat.PVRTC_RGB4 : TextureFormat.ETC_RGB4 , false );
                t.LoadImage(bytes);
                t.Compress(false);
                dic[path] = t;
                return t;
            }
        }
        return null;
    }

    public UnityEngine.Object GetClip(string path) {
        try {
            string file = TTLoadHelp.GetRootPath() + "/" + path;
            if (dic.ContainsKey(path)) {
                return dic[path];
            } else {
                if (File.Exists(file)) {
                    WWW www = new WWW("file:///" + file);
                    // Busy-waits on the calling thread until the file is read, blocking the frame.
                    while (!www.isDone) {}
                    if (www.error == null) {
                        // Creates a 2D, streamed clip.
                        AudioClip clip = www.GetAudioClip(false, true);
                        dic[path] = clip;
                        return clip;
                    } else {
                        Debug.Log(www.error);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return null;
    }

    public UnityEngine.Object GetLocalClip(string path) {
        // path is used as a full file path, not one relative to persistentDataPath, and the result
        // is not cached.
        string file = path;
        if (File.Exists(file)) {
            WWW www = new WWW("file:///" + file);
            while (!www.isDone) { }
            if (www.error == null) {
                AudioClip clip = www.GetAudioClip(false, false);
                return clip;
            } else {
                Debug.Log(www.error);
            }
        }
        return null;
    }

    public string GetLua(string path) {
        string file = TTLoadHelp.GetRootPath() + "/" + path;
        if (System.IO.File.Exists(file)) {
            byte[] bytes = System.IO.File.ReadAllBytes(file);
            string txt = new UTF8Encoding().GetString(bytes);
            return txt;
        }

        // A missing file yields an empty string rather than null.
        return string.Empty;
    }
}
