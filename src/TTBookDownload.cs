/*
 * Downloads several URLs in parallel with BestHTTP, streaming each response into its own output
 * file and reporting combined progress through the process callback. DownloadFiles starts one
 * request per index and records it in activeRequests. The header, data and finish callbacks then
 * fill per-index byte counts and sort each index into the success list or the error list. A
 * one-second timer aborts everything while stop is set, and once every index sits in one of the
 * two lists it re-sends the failed ones, so the batch repeats until all of them succeed. The
 * callbacks and the timer all lock on activeRequests, which guards the state they share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using BestHTTP;

public class TTBookDownload
{
    const int MAX_READ = 2048;

    /// <summary>
    /// Sum of every total_Length entry, recomputed by ProcessCallBack and passed as both byte
    /// arguments of the final callback.
    /// </summary>
    long DownloadLength;
    /// <summary>
    /// Sum of the cur_Length entries, recomputed on each data fragment.
    /// </summary>
    long ProcessedBytes;

    /// <summary>
    /// Number of URLs in the current batch; the timer and OnRequestFinished compare list sizes
    /// against it.
    /// </summary>
    int max_count;
    /// <summary>
    /// Arguments are bytes received, bytes expected, files no longer active, file count, and a flag
    /// that is true only on the last call, after every file succeeded.
    /// </summary>
    public Action<long, long, int, int, bool> process;
    /// <summary>
    /// While true, a timer tick calls stopAllRequest, which aborts any active requests and stops
    /// the timer.
    /// </summary>
    public bool stop = true;

    string[] down_urls;
    string[] outpaths;

    System.Timers.Timer timersTimer = new System.Timers.Timer();

    /// <summary>
    /// Maps each in-flight request to its index in down_urls and outpaths; it is also the lock
    /// object for all shared state.
    /// </summary>
    Dictionary<HTTPRequest, int> activeRequests = new Dictionary<HTTPRequest, int>();
    /// <summary>
    /// Per-index expected and received byte counts; an index appears in them only after its headers
    /// gave a length.
    /// </summary>
    Dictionary<int, long> total_Length = new Dictionary<int, long>();
    Dictionary<int, long> cur_Length = new Dictionary<int, long>();
    /// <summary>
    /// Indexes whose last attempt failed, kept without duplicates; the timer drains this list to
    /// retry them.
    /// </summary>
    List<int> errIndexlist = new List<int>();
    /// <summary>
    /// Indexes that finished successfully; when its count reaches max_count the batch is complete.
    /// </summary>
    List<int> sucIndexlist = new List<int>();

    public TTBookDownload()
    {
        // The timer runs from construction, and Elapsed is raised on a thread-pool thread, which
        // is why its handler takes the lock.
        timersTimer.Enabled = true;
        timersTimer.Interval = 1000;//时间间隔1000毫秒  
        timersTimer.Elapsed += new System.Timers.ElapsedEventHandler(timersTimer_Elapsed);
    }
    /// <summary>
    /// 下载多个文件
    /// </summary>
    /// <param name="urls">下载地址</param>
    /// <param name="outpaths">输出路径包含文件名</param>
    /// <param name="maxConnect">每个服务器的最大连接数</param>
    public void DownloadFiles(string[] urls, string[] outpaths, int maxConnect)
    {
        lock (activeRequests)
        {
            stop = false;
            max_count = urls.Length;
            // This is a static BestHTTP setting, so it applies to all BestHTTP requests and not
            // only to this downloader's.
            HTTPManager.MaxConnectionPerServer = ((byte)maxConnect);
            down_urls = urls;
            this.outpaths = outpaths;
            // Request i writes to outpaths[i], so both arrays need at least urls.Length entries.
            for (var i = 0; i < urls.Length; ++i)
            {
                addFileRequest(i);
            }
        }
    }

    public void stopAllRequest()
    {
        lock (activeRequests)
        {
            if (activeRequests != null&&activeRequests.Count>0)
            {
                try
                {
                    // Stopping the timer ends the retry cycle as well as any further stop checks.
                    timersTimer.Stop();
                    foreach (var kv in activeRequests)
                    {
                        if (kv.Key.Tag != null)
                        {
                            // Disposing the stream releases the output file before the request is
                            // aborted.
                            var fs = kv.Key.Tag as FileStream;
                            if (fs != null)
                                fs.Dispose();
                        }
                        kv.Key.Clear();
                        kv.Key.Abort();
                    }
                    Debug.Log("==================================stopDownLoad-------------------------------");
                }
                catch
                {

                }
            }
        }
    }
    void timersTimer_Elapsed(object o, System.Timers.ElapsedEventArgs e)
    {
        lock (activeRequests)
        {
            if (stop)
            {
                // Monitor locks are re-entrant, so stopAllRequest can take the lock this thread
                // already holds.
                stopAllRequest();
            }
            // Retries wait until every index has a result. With 5 files, 3 succeeded and 2 failed
            // gives 3 + 2 == 5, so both failures are re-sent; while any request is still running,
            // the sum stays below 5.
            if (errIndexlist.Count + sucIndexlist.Count == max_count)
            {
                Debug.Log("timersTimer_Elapsed:" + errIndexlist.Count + ":" + sucIndexlist.Count);
                // Entries left here belong to finished requests, so the map is emptied before the
                // retries add their own.
                activeRequests.Clear();

                // Clearing the list before re-sending keeps retried indexes out of the count until
                // they fail again; addFileRequest's catch may re-add one at once.
                List<int> retry_list = new List<int>();
                retry_list.AddRange(errIndexlist);
                errIndexlist.Clear();
                foreach (var err_index in retry_list)
                {
                    addFileRequest(err_index);
                }
            }
        }
    }
    void addFileRequest(int index)
    {
        try
        {
            // OnRequestFinished is the completion callback, and data arrives through
            // OnStreamingData rather than as a buffered response body.
            var request = new HTTPRequest(new Uri(down_urls[index]), OnRequestFinished);
            request.DisableCache = true;

            request.OnStreamingData += OnData;
            request.OnHeadersReceived += OnHeadersReceived;
            // FileMode.Create truncates any earlier partial file, so a retry starts the file from
            // scratch. The stream stays in Tag until OnRequestFinished or stopAllRequest disposes
            // it.
            request.Tag = new FileStream(outpaths[index], FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            request.Send();
            // The callbacks look up the request's index here, and they take the same lock that
            // both callers of this method hold.
            activeRequests.Add(request, index);
        }
        catch
        {
            // Counted as an error, so the timer tries it again once the others are done.
            if (!errIndexlist.Contains(index))
            {
                errIndexlist.Add(index);
            }
        }

    }
    /// <summary>
    /// 单个下载的Total_bytes
    /// </summary>
    /// <param name="req"></param>
    /// <param name="resp"></param>
    void OnHeadersReceived(HTTPRequest req, HTTPResponse resp)
    {
        lock (activeRequests)
        {
            // The length from Content-Range is preferred and Content-Length is the fallback. If
            // neither gives a number, the index gets no entry and its bytes are left out of the
            // progress totals.
            var range = resp.GetRange();

            if (range != null)
            {
                InitDownLoadLength(activeRequests[req], range.ContentLength);
            }
            else
            {
                string header_content_length = resp.GetFirstHeaderValue("content-length");
                if (header_content_length != null)
                {
                    long temp_length = 0;
                    if (long.TryParse(header_content_length, out temp_length))
                    {
                        InitDownLoadLength(activeRequests[req], temp_length);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Resets the received count to zero and sets the expected length, so a retried file's progress
    /// restarts instead of adding to the failed attempt.
    /// </summary>
    void InitDownLoadLength(int index, long length)
    {
        if (cur_Length.ContainsKey(index))
        {
            cur_Length[index] = 0;
        }
        else
        {
            cur_Length.Add(index, 0);
        }
        if (total_Length.ContainsKey(index))
        {
            total_Length[index] = length;
        }
        else
        {
            total_Length.Add(index, length);
        }
    }
    bool OnData(HTTPRequest req, HTTPResponse resp, byte[] dataFragment, int dataFragmentLength)
    {
        lock (activeRequests)
        {
            // Fragments of an error response are not written, which keeps the server's error body
            // out of the output file.
            if (resp != null && resp.IsSuccess && req.Tag != null)
            {
                // Only indexes with a known length are counted, matching the totals built in
                // OnHeadersReceived.
                if (cur_Length.ContainsKey(activeRequests[req]))
                {
                    cur_Length[activeRequests[req]] += dataFragmentLength;
                }
                var fs = req.Tag as FileStream;
                fs.Write(dataFragment, 0, dataFragmentLength);
                ProcessCallBack();
            }
            return true;
        }
    }
    /// <summary>
    /// Sums over all indexes on every fragment. The third argument counts files that are not in
    /// activeRequests, so 4 files with 1 still running reports 3.
    /// </summary>
    void ProcessCallBack()
    {
        DownloadLength = 0;
        ProcessedBytes = 0;
        foreach (var v in cur_Length)
        {
            ProcessedBytes += v.Value;
        }
        foreach (var v in total_Length)
        {
            DownloadLength += v.Value;
        }
        if (null != process)
        {
            process(ProcessedBytes, DownloadLength, (max_count - activeRequests.Count), max_count, false);
        }
    }
    void OnRequestFinished(HTTPRequest req, HTTPResponse resp)
    {
        lock (activeRequests)
        {
            // The stream is disposed before any branch runs, so that File.Delete can remove the
            // partial file.
            var fs = req.Tag as FileStream;
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
            switch (req.State)
            {

                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        sucIndexlist.Add(activeRequests[req]);
                        Debug.Log("Done!" + down_urls[activeRequests[req]]);
                    }
                    else
                    {

                        // A server error deletes the partial file, marks the index failed and
                        // aborts every other active request. Each aborted request then reaches the
                        // Aborted branch and is marked failed too, so the list counts reach
                        // max_count and the timer re-sends them all.
                        if (activeRequests.ContainsKey(req))
                        {
                            File.Delete(outpaths[activeRequests[req]]);
                            retryDownLoad(req, false);
                        }
                        Debug.Log("err1!!!state:" + req.State + ":" + down_urls[activeRequests[req]]);
                        Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText));


                    }
                    break;
                // An abort is only recorded as a failure and aborts nothing else, so one abort
                // does not set off another round of aborts.
                case HTTPRequestStates.Aborted:
                    if (activeRequests.ContainsKey(req))
                    {
                        File.Delete(outpaths[activeRequests[req]]);
                        retryDownLoad(req, true);
                        Debug.Log("abort!!!state:" + req.State + ":" + down_urls[activeRequests[req]]);
                    }
                    break;
                // Transport errors, timeouts and any other state are handled like a server error,
                // which aborts the whole active set.
                case HTTPRequestStates.Error:
                case HTTPRequestStates.TimedOut:
                default:
                    if (activeRequests.ContainsKey(req))
                    {
                        File.Delete(outpaths[activeRequests[req]]);
                        retryDownLoad(req, false);
                        Debug.Log("err2!!!state:" + req.State + ":" + down_urls[activeRequests[req]]);

                    }
                    Debug.Log("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                    break;
            }
            // Removal comes last because every branch above still reads the index through
            // activeRequests.
            if (activeRequests.ContainsKey(req))
            {
                activeRequests.Remove(req);
            }
            // Completion needs every index in the success list. When that happens, the timer is
            // closed and the callback gets true, with DownloadLength passed as both received and
            // expected bytes.
            if (sucIndexlist.Count == max_count)
            {
                timersTimer.Close();
                if (null != process)
                {
                    process(DownloadLength, DownloadLength, max_count, max_count, true);
                }
            }
        }
    }
    /// <summary>
    /// Marks the request's index as failed, at most once. With isabort false it also clears and
    /// aborts every request still in activeRequests, req included; the caller removes req
    /// afterwards.
    /// </summary>
    void retryDownLoad(HTTPRequest req, bool isabort)
    {
        if (activeRequests.ContainsKey(req))
        {
            var err_index = activeRequests[req];
            if (!errIndexlist.Contains(err_index))
            {
                errIndexlist.Add(err_index);
            }
        }
        if (!isabort)
        {
            foreach (var kv in activeRequests)
            {
                kv.Key.Clear();
                kv.Key.Abort();
            }
        }
    }

}
