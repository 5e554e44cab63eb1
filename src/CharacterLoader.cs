/*
 * Loads character prefabs as they are, with no pooling. When TTLoadHelp.LoadFromAB("character")
 * holds they come from the "char." + fileName bundle; otherwise they come from Assets/Character,
 * with dots turned into folder separators.
 */
using System;
using UnityEngine;

public class CharacterLoader
{


    public static void Load(string fileName, Action<UnityEngine.Object> callback)
    {
        //ab
        if (TTLoadHelp.LoadFromAB("character"))
        {
            // The bundle asset name keeps fileName's dots, so "hero.knight" is looked up as
            // "hero.knight" in bundle "char.hero.knight", and the callback is handed to the loader
            // unchanged.
            TTSingleton<TTLoadBase>.Instance.LoadAssetAsync("char." + fileName, fileName, callback);
        }
        else
        {
            string newPath = "Assets/Character/" + fileName.Replace('.', '/') + ".prefab";
            UnityEngine.Object o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o != null)
            {
                callback.Invoke(o);
            }
            else
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load ui : " + newPath);
            }
        }

    }

    #region Util
    //load
    public static UnityEngine.Object Load(string fileName)
    {

        //ab
        if (TTLoadHelp.LoadFromAB("character"))
        {
            UnityEngine.Object o = TTSingleton<TTLoadBase>.Instance.LoadAsset("char." + fileName, fileName);
            return o;
        }
        else
        {
            // Editor example: "hero.knight" reads Assets/Character/hero/knight.prefab; on failure
            // the error is logged and null is returned.
            string newPath = "Assets/Character/" + fileName.Replace('.', '/') + ".prefab";
            UnityEngine.Object o = TTLoadHelp.LoadAssetAtPath(newPath, typeof(UnityEngine.Object));
            if (o == null)
            {
                TinyTeam.Debuger.TTDebuger.LogError("Cant Load ui : " + newPath);
            }
            return o;
        }
    }
    #endregion
}
