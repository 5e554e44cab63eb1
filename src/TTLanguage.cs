/*
 * Keeps a static key-to-text table for the current UI language, loaded from config text when the
 * language is set or on the first lookup. The choice is saved in PlayerPrefs, and RefreshAllText
 * asks every active Canvas to reapply its texts through OnLocalize.
 */
using UnityEngine;
using System.Collections.Generic;
public class TTLanguage
{
    /// <summary>
    /// Set even when loading fails, so Get does not reload on every call.
    /// </summary>
    private static bool isInit = false;
    // 所有字体对象
    private static Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    public static string language
    {
        set
        {
            if (string.IsNullOrEmpty(value)) value = "Chinese";
            PlayerPrefs.SetString("GAME_LANGUAGE", value);
            LoadText(value);
        }
        get
        {
            return PlayerPrefs.GetString("GAME_LANGUAGE", "Chinese");
        }
    }
    static bool LoadText(string lan)
    {
        isInit = true;
        mDictionary.Clear();
        string text = ConfigLoader.LoadString(lan);
        if (string.IsNullOrEmpty(text)) return false;
        // Split at the first '=' and trimmed, so 'title = A=B' maps title to 'A=B'; lines without
        // '=' or starting with it are skipped and later duplicates win.
        foreach (string line in text.Split('\n'))
        {
            int i = line.IndexOf('=');
            if (i > 0) mDictionary[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
        }
        return true;
    }

    public static void RefreshAllText()
    {
        Canvas[] uipanel = GameObject.FindObjectsOfType<Canvas>();
        if (uipanel != null && uipanel.Length > 0)
        {
            for (int i = 0,imax = uipanel.Length; i < imax; i++)
            {
                uipanel[i].BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public static string Format(string key, params object[] parameters)
    {
        return string.Format(Get(key), parameters);
    }
    public static string Get(string key)
    {
        if (!isInit)
        {
            TTLanguage.language = PlayerPrefs.GetString("GAME_LANGUAGE", "Chinese");
        }
        string str = string.Empty;
        if (!string.IsNullOrEmpty(key)) mDictionary.TryGetValue(key, out str);
        // Missing keys and empty translations return the key itself.
        return string.IsNullOrEmpty(str) ? key : str;
    }
    public static bool Exist(string key)
    {
        // Does not trigger loading, so it sees only what an earlier Get or language assignment
        // loaded.
        return mDictionary.ContainsKey(key);
    }
}
