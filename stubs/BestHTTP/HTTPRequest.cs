// Replacement for the BestHTTP client library (not its code): each request runs over HttpWebRequest on a worker thread.
// Callbacks (headers, streamed data, upload progress, finish) are queued and run on the main thread from a hidden
// updater behaviour's Update, as the library does. The callers (TTBookDownload, TTUploadFiles) start requests from
// the main thread and never wait on them, and TTBookDownload adds a request to its table only after Send and reads
// that table in every callback, so worker-thread callbacks would race it; queued ones cannot.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
    public delegate void OnHeadersReceivedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate bool OnStreamingDataDelegate(HTTPRequest request, HTTPResponse response, byte[] dataFragment, int dataFragmentLength);

    public static class HTTPManager
    {
        /// <summary>Connections opened at once to one host; further requests wait for a free one.</summary>
        public static byte MaxConnectionPerServer = 4;

        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator updater;

        internal static void EnsureUpdater()
        {
            if (updater != null) return;
            var go = new GameObject("HTTP Update Delegator");
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<HTTPUpdateDelegator>();
        }

        internal static void Post(Action a) { queue.Enqueue(a); }

        internal static void OnUpdate()
        {
            while (queue.TryDequeue(out var a))
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Clear(HTTPUpdateDelegator from)
        {
            if (from == updater) while (queue.TryDequeue(out _)) { }
        }
    }

    /// <summary>The hidden updater: runs the queued callbacks each frame.</summary>
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update() { HTTPManager.OnUpdate(); }
        void OnDestroy() { HTTPManager.Clear(this); }
    }

    public class HTTPRequest
    {
        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback;
        public OnUploadProgressDelegate OnUploadProgress;
        public OnHeadersReceivedDelegate OnHeadersReceived;
        /// <summary>When set, a successful response's body comes here in fragments and Response.Data stays null.</summary>
        public OnStreamingDataDelegate OnStreamingData;
        public object Tag;
        /// <summary>Kept for the callers; nothing is cached here.</summary>
        public bool DisableCache;
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
        HttpWebRequest web;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, object>(fieldName, value)); }

        /// <summary>Sent as a file part named fieldName + ".dat" of type application/octet-stream.</summary>
        public void AddBinaryData(string fieldName, byte[] content) { fields.Add(new KeyValuePair<string, object>(fieldName, content)); }

        /// <summary>Drops the fields and binary data added so far.</summary>
        public void Clear() { fields.Clear(); }

        public HTTPRequest Send()
        {
            HTTPManager.EnsureUpdater();
            State = HTTPRequestStates.Queued;
            new Thread(Run) { IsBackground = true }.Start();
            return this;
        }

        /// <summary>Stops a request not yet finished; its callback then comes with State Aborted and no response.</summary>
        public void Abort()
        {
            lock (this)
            {
                if (State >= HTTPRequestStates.Finished) return;
                State = HTTPRequestStates.Aborted;
                web?.Abort();
            }
        }

        void Run()
        {
            HTTPResponse resp = null;
            Exception error = null;
            var final = HTTPRequestStates.Finished;
            try
            {
                var w = (HttpWebRequest)WebRequest.Create(Uri);
                w.Method = MethodType.ToString().ToUpperInvariant();
                w.Timeout = w.ReadWriteTimeout = (int)Timeout.TotalMilliseconds;
                w.ServicePoint.ConnectionLimit = Math.Max(1, (int)HTTPManager.MaxConnectionPerServer);
                lock (this)
                {
                    if (State == HTTPRequestStates.Aborted) throw new WebException("aborted", WebExceptionStatus.RequestCanceled);
                    web = w;
                    State = HTTPRequestStates.Processing;
                }
                byte[] body = Body(out string type);
                if (body != null)
                {
                    w.ContentType = type;
                    w.ContentLength = body.Length;
                    using (var s = w.GetRequestStream())
                        for (int i = 0; i < body.Length; i += 8192)
                        {
                            int n = Math.Min(8192, body.Length - i);
                            s.Write(body, i, n);
                            long done = i + n;
                            Post(() => OnUploadProgress?.Invoke(this, done, body.Length));
                        }
                }
                HttpWebResponse r;
                try { r = (HttpWebResponse)w.GetResponse(); }
                catch (WebException e) when (e.Response != null) { r = (HttpWebResponse)e.Response; }
                using (r)
                {
                    var got = resp = new HTTPResponse((int)r.StatusCode, r.StatusDescription, r.Headers);
                    Post(() => OnHeadersReceived?.Invoke(this, got));
                    bool streamed = OnStreamingData != null && got.IsSuccess;
                    var all = streamed ? null : new MemoryStream();
                    using (var s = r.GetResponseStream())
                        while (true)
                        {
                            var buf = new byte[8192];
                            int n = s.Read(buf, 0, buf.Length);
                            if (n <= 0) break;
                            if (streamed) Post(() => OnStreamingData(this, got, buf, n));
                            else all.Write(buf, 0, n);
                        }
                    got.Data = all?.ToArray();
                }
            }
            catch (Exception e)
            {
                error = e;
                final = e is WebException we && we.Status == WebExceptionStatus.Timeout ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            lock (this)
            {
                if (State == HTTPRequestStates.Aborted) resp = null;
                else { State = final; Exception = error; }
                Response = resp;
                web = null;
            }
            HTTPManager.Post(() => Callback?.Invoke(this, resp));
        }

        // Callbacks before the finish one are dropped once the request is aborted.
        void Post(Action a) { HTTPManager.Post(() => { if (State != HTTPRequestStates.Aborted) a(); }); }

        // Fields only: url-encoded; with binary data: multipart/form-data, parts in the order added.
        byte[] Body(out string type)
        {
            type = null;
            if (fields.Count == 0) return null;
            var ms = new MemoryStream();
            Action<string> write = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
            if (!fields.Exists(f => f.Value is byte[]))
            {
                type = "application/x-www-form-urlencoded";
                for (int i = 0; i < fields.Count; i++)
                    write((i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].Key) + "=" + Uri.EscapeDataString((string)fields[i].Value ?? ""));
                return ms.ToArray();
            }
            string boundary = "BestHTTP_" + Guid.NewGuid().ToString("N");
            type = "multipart/form-data; boundary=" + boundary;
            foreach (var f in fields)
            {
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"");
                if (f.Value is byte[] data)
                {
                    write("; filename=\"" + f.Key + ".dat\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    ms.Write(data, 0, data.Length);
                    write("\r\n");
                }
                else write("\r\n\r\n" + f.Value + "\r\n");
            }
            write("--" + boundary + "--\r\n");
            return ms.ToArray();
        }
    }
}
