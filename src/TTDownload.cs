/*
 * Downloads one URL synchronously into a file, opening ftp, file or http sources through the
 * matching WebRequest type and copying the response in 2048-byte chunks. Progress goes to process
 * after each chunk, and setting stop from another thread ends the copy early; an exception is
 * reported as (0, 0, false). GetDownloadFileSize separately asks a server for a file's size from
 * the response headers.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using BestHTTP;

public class TTDownload
{
    const int MAX_READ = 2048;

    /// <summary>
    /// Arguments are bytes written, expected size (0 when unknown), and a flag that is false only
    /// when an exception ended the download.
    /// </summary>
    public Action<long, long, bool> process;
    public bool stop = true;

    /// <summary>
    /// 文件下载
    /// </summary>
    /// <param name="url">下载地址</param>
    /// <param name="outPath">bundle文件输出路径</param>
    /// <returns>是否下载成功</returns>
    public bool DownloadFile(string url, string outPath)
    {
        stop = false;
        FileStream fileStream = null;
        // 如果文件存在则删除
        FileInfo fileSource = new FileInfo(outPath);
        // Missing parent directories are created so the FileStream below can open the path.
        if(!fileSource.Directory.Exists)
            fileSource.Directory.Create();
        if (fileSource.Exists)
        {
            fileSource.Delete();
            fileStream = new FileStream(outPath, FileMode.Create);
        }
        else
        {
            fileStream = new FileStream(outPath, FileMode.Create);
        }

        if (null == fileStream)
        {
            return false;
        }

        long max = 0L;
        long cur = 0L;
        Stream resStream = null;
        try
        {
            // The branch is chosen by URL prefix, so an https URL goes to the last branch along
            // with http.
            if (url.StartsWith("ftp"))
            {
                // ftp下载
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(new Uri(url));
                // No length is read in this branch, so max stays 0 for ftp downloads.
                resStream = request.GetResponse().GetResponseStream();
            }
            else if (url.StartsWith("file"))
            {
                // 本地文件
                FileWebRequest fileRequest = (FileWebRequest)FileWebRequest.Create(new Uri(url));
                resStream = fileRequest.GetResponse().GetResponseStream();
                max = resStream.Length;
            }
            else
            {
                // http下载
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
                resStream = request.GetResponse().GetResponseStream();
                // Each Read waits at most ten seconds before throwing, and the exception lands in
                // the catch below.
                resStream.ReadTimeout = 10000;
                // Convert.ToInt64 turns a missing header (null) into 0.
                max = Convert.ToInt64(request.GetResponse().Headers[HttpResponseHeader.ContentLength]);
            }

            UnityEngine.Debug.Log("-----" + max);
            byte[] bytes = new byte[MAX_READ];
            int size = 0;

            size = resStream.Read(bytes, 0, MAX_READ);
            while (size > 0)
            {
                // Stop is checked before each chunk is written, so an interrupted file holds only
                // whole earlier chunks; resetting the flag lets the next call run.
                if (stop)
                {
                    stop = false;
                    TinyTeam.Debuger.TTDebuger.LogWarning("下载被中断");
                    break;
                }

                cur += size;

                fileStream.Write(bytes, 0, size);
                // Flushing after every chunk keeps what has already arrived on disk if the process
                // ends mid-download.
                fileStream.Flush();

                // 设置进度
                if (null != process)
                    process(cur, max, true);

                size = resStream.Read(bytes, 0, MAX_READ);
            }

            fileStream.Close();
            resStream.Close();
            // size is still above 0 only when the loop was interrupted.
            return size <= 0;
        }
        catch (Exception e)
        {
            // The partly written file is left at outPath; only the streams are closed.
            Debug.Log(e);
            if (null != process)
                process(0L, 0L, false);
            if (null != fileStream)
                fileStream.Close();
            if (resStream != null)
                resStream.Close();
            return false;
        }
    }

    /// <summary>
    /// 获取要下载文件的大小
    /// </summary>
    /// <param name="fileUrl">文件所在的网络上的路径</param>
    /// <returns>文件大小</returns>
    public long GetDownloadFileSize(string fileUrl)
    {
        HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(new Uri(fileUrl));
        string contentRange, contentLength;
        using (WebResponse resp = req.GetResponse())
        {
            contentRange = resp.Headers[HttpResponseHeader.ContentRange];
            contentLength = resp.Headers[HttpResponseHeader.ContentLength];
        }
        // Content-Length is used first; otherwise the total after '/' in Content-Range is used.
        // For example, "bytes 0-99/1234" becomes "0-99/1234" and yields 1234.
        if (!string.IsNullOrEmpty(contentLength))
        {
            return Convert.ToInt64(contentLength);
        }
        if (string.IsNullOrEmpty(contentRange))
        {
            return 0L;
        }
        contentRange = contentRange.Replace(" ", string.Empty).Replace("bytes", string.Empty);
        string[] parts = contentRange.Split('/');
        if (parts.Length == 2)
        {
            return Convert.ToInt64(parts[1]);
        }
        return 0L;
    }
}
