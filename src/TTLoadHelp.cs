using System;
using System.IO;
using System.Text;
using TinyTeam.Debuger;
using UnityEngine;

public class TTLoadHelp {
    private static TTTextDictionary txtDic;

    public static string GetRootPath() {
        return Application.persistentDataPath;
    }

    public static string GetWWWPath() {
        if (Application.platform == RuntimePlatform.Android) {
            return Application.streamingAssetsPath;
        } else {
            return "file://" + Application.streamingAssetsPath;
        }
    }

    public static string GetAbPath(bool isStream, bool isWWW = false) {
        string path = string.Empty;
        if (isStream) {
            path = Application.streamingAssetsPath;
            if (isWWW) {
                if (Application.platform != RuntimePlatform.Android) {
                    path = "file://" + path;
                }
            }
        } else {
            switch (Application.platform) {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer: path = Application.persistentDataPath + "/AssetBundles"; break;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer: path = Application.dataPath + "/AssetBundles"; break;
            }
            if (isWWW) {
                path = "file://" + path;
            }
        }
        return path;
    }

    public static byte[] GetWWWFile(string path)
    {
        byte[] bytes = null;
        if (Application.platform == RuntimePlatform.Android) {
            using (AndroidJavaClass jo = new AndroidJavaClass("com.draretec.unityhelper.Unity3dHelper")) {
                // An empty array from the Java side is turned into null, matching the empty-read
                // case on iOS.
                bytes = jo.CallStatic<byte[]>("getBytes", path);
                if (bytes.Length == 0) {
                    bytes = null;
                }
            }
        } else {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                path = Application.streamingAssetsPath + "/" + path;
                FileStream fs = File.OpenRead(path);
                bytes = new byte[fs.Length];
                int readNum = fs.Read(bytes, 0, (int)fs.Length);
                fs.Close();
                if (readNum == 0) {
                    bytes = null;
                }
            } else {
                path = Application.streamingAssetsPath + "/" + path;
                // On other platforms a missing file makes ReadAllBytes throw instead of returning
                // null.
                bytes = File.ReadAllBytes(path);
            }
        }
        return bytes;
    }

    public static UnityEngine.Object LoadAssetAtPath(string path, Type type) {
        return null;
    }

    /// <summary>
    /// XORs each byte in place with the key repeated cyclically; running it twice restores the
    /// input, so the same call encrypts and decrypts.
    /// </summary>
    public static byte[] EncryptLua(byte[] bs) {
        byte[] key = System.Text.Encoding.UTF8.GetBytes("LUA_KEY_PLACEHOLDER");
        for (int i = 0; i < bs.Length; i++) {
            bs[i] = (byte)(bs[i] ^ key[i % key.Length]);
        }
        return bs;
    }

    public static bool LoadFromAB(string key) {
        return true;
    }
}
