/*
 * Sends errors logged anywhere in the app to an upload endpoint and registers BuglyAgent for crash
 * capture. Awake subscribes Handler to Application.logMessageReceived. Handler drops messages that
 * match TTUtil.errorIgnoreList, builds a plain-text report from TTUtil's version and user fields,
 * and starts a coroutine that posts the report as a form. The component survives scene loads and
 * unsubscribes when destroyed.
 */
using System.Collections;
using UnityEngine;

public class ExceptionHandler : MonoBehaviour
{
    private string LogPath;

    private string BugExePath;

    public bool IsHandler = true;

    public bool IsQuitWhenException = true;

    public string url = "https://upload.example/upload.php";
    string androidAppID = "YOUR_ANDROID_APP_ID";
    string iosAppID = "YOUR_IOS_APP_ID";
    private void Awake()
    {
        // The flag is set here before the check, so the handler is subscribed whatever value the
        // inspector held.
        IsHandler = true;
        if (IsHandler)
        {
            Application.logMessageReceived += Handler;
        }

        // A platform string of "IOS" picks the iOS id; any other platform uses the Android one.
        BuglyAgent.InitWithAppId(TTUtil.GetApplicationPlatform().Equals("IOS") ? iosAppID : androidAppID);
        BuglyAgent.EnableExceptionHandler();

        // Keeps the handler alive across scene changes such as MapLoader's, so reporting continues
        // after a load.
        DontDestroyOnLoad(this);
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= Handler;

    }

    bool ErrorIgnoreCheck(string error)
    {
        bool result = false;
        // Uses a plain substring match; an empty ignore list lets every message through.
        for (int i = 0; i < TTUtil.errorIgnoreList.Count; i++)
        {
            if (error.Contains(TTUtil.errorIgnoreList[i]))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    private void Handler(string logString, string stackTrace, LogType type)
    {
        // Warnings and plain logs are skipped, which also keeps the Debug.Log calls in
        // SendToSurver from feeding back into this handler.
        if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
        {
            if (ErrorIgnoreCheck(logString))
                return;

            var dataStr = "[version]:" + TTUtil.appVersion + "+" + TTUtil.currentVersion + "\r\n"
                          + "[userid]:" + TTUtil.userid + "\r\n"
                          + "[username]:" + TTUtil.username + "\r\n"
                          + "[bookChallengeInfo]:" + TTUtil.bookChallengeInfo + "\r\n"
                          + "[bookReadInfo]:" + TTUtil.bookReadInfo + "\r\n"
                          + "[time]:" + System.DateTime.Now + "\r\n"
                          + "[type]:" + type.ToString() + "\r\n"
                          + "[exception message]:" + logString + "\r\n"
                          + "[stack trace]:" + stackTrace + "\r\n";
            StartCoroutine(SendToSurver(dataStr));
        }
    }

    private IEnumerator SendToSurver(string data)
    {
        yield return null;
        string currentPlatform = TTUtil.GetApplicationPlatform();
        if (currentPlatform.Equals("Android"))
        {
            // Only Android and iOS set the target name; other platforms post under whatever
            // errorUploadPath already holds.
            TTUtil.errorUploadPath = "bookplay-android-test";
        }
        else if (currentPlatform.Equals("IOS"))
        {
            TTUtil.errorUploadPath = "bookplay-ios-test";
        }
        Debug.Log("errorUploadPath:" + TTUtil.errorUploadPath);
        Debug.Log(data);
        WWWForm form = new WWWForm();
        form.AddField("name", TTUtil.errorUploadPath);
        form.AddField("content", data);
        WWW www = new WWW(url, form);
        yield return www;

        // An empty error string means the post went through; either way the outcome is only
        // logged, with no retry.
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("send to surver finish with success");
        }
        else
        {
            Debug.Log("send to surver finish with failed");
            Debug.Log(www.error);
        }
    }
}
