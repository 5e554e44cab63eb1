/*
 * Returns config contents as bytes or as text for a dotted name. In bundle mode every config sits
 * in the single "config.all" bundle under the name's last segment. Its bytes then pass through
 * TTLoadHelp.EncryptLua and a UTF-8 BOM strip. Otherwise the file is read straight from
 * Assets/Config, preferring .lua over .json, and neither step is applied. Both methods return null
 * when no asset or file is found.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class ConfigLoader {
    public static byte[] Load(string fileName) {
        if (TTLoadHelp.LoadFromAB("config")) {
            // Takes the text after the last dot, so "cfg.items" gives "items"; a name without a
            // dot gives -1 + 1 = 0 and so keeps the whole name.
            string ext = fileName.Substring(fileName.LastIndexOf('.') + 1);
            UnityEngine.Object o = TTSingleton<TTLoadBase>.Instance.LoadAsset("config.all", ext);

            if (o == null)
                return null;

            byte[] data = (o as TextAsset).bytes;
            byte[] bytes = TTLoadHelp.EncryptLua(data);
            bytes = SLua.LuaState.CleanUTF8Bom(bytes);
            return bytes;

        }else {
            fileName = fileName.Replace('.', '/');
            string path = UnityEngine.Application.dataPath + "/Config/" + fileName;
            string p;
            // Existence is checked on the absolute path under Application.dataPath, but the read
            // uses the project-relative path, which names the same file when the working directory
            // is the project root.
            if (File.Exists(path + ".lua")) {
                p = "Assets/Config/" + fileName + ".lua";
            }
            else if (File.Exists(path + ".json")) {
                p = "Assets/Config/" + fileName + ".json";
            }
            else {
                return null;
            }


            byte[] bytes;
            bytes = File.ReadAllBytes(p);

            // An empty file is logged but still returned as a zero-length array, not null.
            if (bytes.Length == 0) {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load .lua : " + p);
            }
            return bytes;
        }
    }

    public static string LoadString(string fileName) {
        if (TTLoadHelp.LoadFromAB("config")) {
            string ext = fileName.Substring(fileName.LastIndexOf('.') + 1);
            UnityEngine.Object o = TTSingleton<TTLoadBase>.Instance.LoadAsset("config.all", ext);

            if (o == null)
                return null;

            byte[] data = (o as TextAsset).bytes;
            byte[] bytes = TTLoadHelp.EncryptLua(data);
            // Decoded only after the BOM strip, so the returned string does not begin with a BOM
            // character.
            bytes = SLua.LuaState.CleanUTF8Bom(bytes);
            return Encoding.UTF8.GetString(bytes);
        }else {
            fileName = fileName.Replace('.', '/');
            string path = UnityEngine.Application.dataPath + "/Config/" + fileName;
            string p;
            if (File.Exists(path + ".lua")) {
                p = "Assets/Config/" + fileName + ".lua";
            }
            else if (File.Exists(path + ".json")) {
                p = "Assets/Config/" + fileName + ".json";
            }
            else {
                return null;
            }


            // ReadAllText handles a leading BOM itself, which is why this branch has no cleanup
            // step.
            string r = File.ReadAllText(p);

            if (r.Length == 0) {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load .lua : " + p);
            }
            return r;
        }
    }
}
