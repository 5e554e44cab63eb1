/*
 * Downloads a zip archive, saves it under the root path from TTLoadHelp, unpacks it and shows a
 * Lua file's text in a UI Text. Start opens a web page one frame later and gives the button its
 * highlighted sprite. The DownLoad coroutine sets the download flag and the www field while its
 * request is pending. Update reads both to show progress.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour
{
    public Text text;
    public Button button;

    /// <summary>
    /// True only while the request in DownLoad is pending; Update dereferences www whenever this is
    /// set, so www must be assigned before it turns true.
    /// </summary>
    bool download;
    WWW www;
    string downLoadURL                  = "http://downloads.example/uploads/1/Chapter_1.zip";
    string outPath                      = "Chapter_1";

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DownloadNewApp());
        // Replaces the button's normal image with the highlighted sprite from its sprite state.
        button.image.sprite = button.spriteState.highlightedSprite;
    }

    void Update()
    {
        // Shows the request progress, from 0 to 1, followed by the target file path, on every
        // frame while the download runs.
        if (download)
            text.text = www.progress.ToString()+"-------" + TTLoadHelp.GetRootPath()+"/" + outPath;

    }
    IEnumerator DownloadNewApp()
    {
        // Waits one frame, so the URL is opened after Start has returned.
        yield return null;
        String url = "https://books.example/bookplay";
        Application.OpenURL(url);
    }

    IEnumerator DownLoad()
    {
        string url                      = downLoadURL;
        www                             = new WWW(url);

        download = true;
        // Suspends the coroutine until the request has finished, then the flag is cleared so
        // Update stops reading progress.
        yield return www;
        download = false;

        byte[] data                     = www.bytes;
        int length                      = data.Length;
        if (!www.isDone)
        {
            text.text = www.progress.ToString();
        }
        Stream stream = null;

        // For outPath "Chapter_1" the archive is saved at root/Chapter_1, with no file extension.
        FileInfo file                   = new FileInfo(TTLoadHelp.GetRootPath() + "/"+ outPath);

        // Both branches end with a newly created, empty file stream; an existing file is deleted
        // first.
        if (!file.Exists)
        {
            stream = file.Create();
        }
        else
        {
            text.text = "error : have the same path";
            file.Delete();
            stream = file.Create();
        }
        stream.Write(data, 0, length);
        stream.Close();
        stream.Dispose();
        // Extracts the saved archive into the root/1 folder.
        UnzipCallback.UnzipFile(TTLoadHelp.GetRootPath() + "/" + outPath, TTLoadHelp.GetRootPath() + "/1",null, null);
        // The expected file lies one folder deeper, under the outPath name, for example
        // root/1/Chapter_1/book_content1.lua.
        string path = TTLoadHelp.GetRootPath() + "/1/" + outPath + "/book_content1.lua";
        if (File.Exists(path))
        {
            text.text = "exist the path dont have file" ;
            text.text = File.ReadAllText(path);
            // Stops the coroutine once the file text is shown, so the second lookup runs only when
            // this one fails.
            yield break;
        }
        else
        {
            text.text = "error : dont exist the path without file" + path;
        }

        path = "file://" + TTLoadHelp.GetRootPath() + "/1/" + outPath + "/book_content1.lua";
        if (File.Exists(path))
        {
            text.text = "exist the path have file";
            text.text = File.ReadAllText(path);
            yield break;
        }
        else
        {
            text.text = "error : dont exist the path have file" + path;
        }


    }
}
