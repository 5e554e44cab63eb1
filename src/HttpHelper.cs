using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Uploads and downloads record clips against one server URL. A clip is named by its path under
/// Application.persistentDataPath. The transfer runs on a worker thread; its result is taken on
/// the main thread in a coroutine.
/// </summary>
public class HttpHelper : TTSingleton<HttpHelper>
{
    /// <summary>The record server: uploads are posted here, downloads read from url + "/" + path.</summary>
    public static string url = "http://127.0.0.1:8000";

    /// <summary>Posts the clip as a multipart file; the server's answer goes to TTUtil.currentUploadRecordPath.</summary>
    public void UpLoadRecordClip(string path)
    {
        string file = Path.Combine(Application.persistentDataPath, path), target = url;
        StartCoroutine(Transfer("UpLoadRecordClip " + path, web => web.UploadFile(target, file),
            answer => TTUtil.currentUploadRecordPath = Encoding.UTF8.GetString(answer).Trim()));
    }

    /// <summary>Fetches url + "/" + path into the same path under persistentDataPath.</summary>
    public void DownLoadRecordClip(string path)
    {
        string file = Path.Combine(Application.persistentDataPath, path), source = url + "/" + path;
        StartCoroutine(Transfer("DownLoadRecordClip " + path, web => web.DownloadData(source), data =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
        }));
    }

    IEnumerator Transfer(string what, Func<WebClient, byte[]> work, Action<byte[]> done)
    {
        byte[] answer = null;
        Exception error = null;
        bool finished = false;
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try { using (WebClient web = new WebClient()) answer = work(web); }
            catch (Exception e) { error = e; }
            Volatile.Write(ref finished, true);
        });
        while (!Volatile.Read(ref finished)) yield return null;
        if (error != null) Debug.LogError(what + ": " + error.Message);
        else done(answer);
    }
}
