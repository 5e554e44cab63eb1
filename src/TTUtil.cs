/*
 * Static holder for session values (user, book, sentence and version data) with setters that log
 * each value. Also holds helpers for layers, 2D box overlap checks, time formatting,
 * screen-to-local conversion and the platform name. The setters and lookups share these public
 * static fields, so every caller reads the same last-written value. The version dictionaries are
 * read through name lookups that return null for a missing key, not throwing.
 */
using UnityEngine;
using SLua;
using System.Collections.Generic;

public class TTUtil
{
    public static string userid;
    public static string username;
    public static int currentVersion;
    public static double appVersion;
    public static bool isReview;
    public static string bookChallengeInfo;
    public static string bookReadInfo;
    public static string currentSentence;
    public static string currentSentenceText;
    public static string currentRecordFilePath;
    public static string currentUploadRecordPath;

    /// <summary>
    /// Shared buffer for CheckBox: the overlap results land here and are overwritten by each call,
    /// and at most two colliders are ever reported. The attribute keeps the field out of the SLua
    /// bindings.
    /// </summary>
    [DoNotToLua]
    public static Collider2D[] result = new Collider2D[2];

    public static int indexMap = -1;

    //报错过滤字符
    public static List<string> errorIgnoreList = new List<string>();

    //错误上传路径
    public static string errorUploadPath = "bookplay-test";

    //活动支持的模板
    public static Dictionary<string, object> versionInfoDic = new Dictionary<string, object>();
    public static Dictionary<string, object> localVersionInfoDic = new Dictionary<string, object>();

    /// <summary>
    /// GetComponentsInChildren includes the root itself and inactive children, so the whole
    /// hierarchy gets the layer.
    /// </summary>
    public static void SetLayer(Transform root, int layer)
    {
        Transform[] childs = root.GetComponentsInChildren<Transform>(true);

        for (int i = 0; i < childs.Length; i++)
        {
            childs[i].gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Returns how many colliders were written into result, from 0 to 2; read result only up to
    /// that count.
    /// </summary>
    public static int CheckBox(Vector2 pos, Vector2 size, float angle, int layer)
    {
        return Physics2D.OverlapBoxNonAlloc(pos, size, angle, result, layer);
    }

    /// <summary>
    /// Hours appear only when nonzero. For example, 3725 gives h=1, m=62%60=2 and s=5, so
    /// "01:02:05", while 125 gives "02:05".
    /// </summary>
    public static string ToTime(float second)
    {
        int h = (int)(second / 3600f);
        int m = (int)(second / 60f % 60);
        int s = (int)(second % 60);

        if (h > 0)
        {
            return h.ToString("d2") + ":" + m.ToString("d2") + ":" + s.ToString("d2");
        }

        return m.ToString("d2") + ":" + s.ToString("d2");
    }

    /// <summary>
    /// root must be a RectTransform; the cast gives null otherwise.
    /// </summary>
    public static Vector2 ScreenToLocal(Transform root, Vector2 pos, Camera cam)
    {
        Vector2 result;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(root as RectTransform, pos, cam, out result);

        return result;
    }

    /// <summary>
    /// Any platform other than Android or iPhone, editors included, reports "Windows".
    /// </summary>
    public static string GetApplicationPlatform()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "IOS";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
           || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return "Windows";
        }


        return "Windows";
    }

    //get user id from client
    public static void GetUserID(string id)
    {
        userid = id;
        Debug.Log("userid:" + userid);
    }

    //get user name from client
    public static void GetUserName(string name)
    {
        username = name;
        Debug.Log("username:" + username);
    }

    public static void SetBookChallengeInfo(string value)
    {
        bookChallengeInfo = value;
        Debug.Log("bookChallengeInfo:" + bookChallengeInfo);
    }

    public static void SetbookReadInfo(string value)
    {
        bookReadInfo = value;
        Debug.Log("bookReadInfo:" + bookReadInfo);
    }

    public static void AddToErrorIgnoreList(string value)
    {
        errorIgnoreList.Add(value);
    }

    public static void SetErrorUploadPath(string value)
    {
        errorUploadPath = value;
        Debug.Log("errorUploadPath:" + errorUploadPath);
    }

    /// <summary>
    /// Returns null both for a missing key and for a key stored with a null value.
    /// </summary>
    public static object GetValueByName(string name)
    {
        if (versionInfoDic.ContainsKey(name))
        {
            return versionInfoDic[name];
        }
        else
        {
            return null;
        }
    }

    public static object GetLocalValueByName(string name)
    {
        if (localVersionInfoDic.ContainsKey(name))
        {
            return localVersionInfoDic[name];
        }
        else
        {
            return null;
        }
    }

    public static void SetSentence(string sentence)
    {
        currentSentence = sentence;
    }

    public static void SetSentenceText(string text)
    {
        currentSentenceText = text;
    }
}
