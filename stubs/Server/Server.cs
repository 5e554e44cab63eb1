// Stand-in for the game's server (not its code), on 127.0.0.1: HTTP files and form posts over a folder, and the game's TCP socket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// HTTP: GET serves the folder's files (404 when missing); POST stores the form's urlencoded fields
/// (a file per field name holding its value) and multipart files (by file name) in the folder and
/// answers with the stored names, one a line; a name repeated in one post is numbered (a.dat, a.1.dat).
/// TCP: frames of a 2-byte big-endian length, then id (4 bytes, little-endian as the client writes it),
/// flag (4 bytes), body; each is answered with a frame of id (4 bytes big-endian), code 0 (2 bytes)
/// and the same body. requests counts the TCP frames received.
/// </summary>
public class Server
{
    public readonly string folder;
    public readonly int httpPort, tcpPort;
    public int requests;
    HttpListener http;
    TcpListener tcp;
    readonly List<TcpClient> clients = new List<TcpClient>();

    public Server(string folder, int httpPort, int tcpPort)
    {
        this.folder = Path.GetFullPath(folder);
        this.httpPort = httpPort;
        this.tcpPort = tcpPort;
    }

    public static void Main(string[] args)
    {
        if (args.Length != 3) { Console.WriteLine("usage: Server.exe <folder> <httpPort> <tcpPort>"); return; }
        new Server(args[0], int.Parse(args[1]), int.Parse(args[2])).Start();
        Console.WriteLine("serving " + args[0] + " on http://127.0.0.1:" + args[1] + "/ and tcp 127.0.0.1:" + args[2]);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        Directory.CreateDirectory(folder);
        http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        http.Start();
        tcp = new TcpListener(IPAddress.Loopback, tcpPort);
        tcp.Start();
        HttpListener h = http;
        TcpListener t = tcp;
        Background(() => { while (true) { HttpListenerContext c = h.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } });
        Background(() =>
        {
            while (true)
            {
                TcpClient c = t.AcceptTcpClient();
                lock (clients) clients.Add(c);
                Background(() => Answer(c));
            }
        });
    }

    public void Stop()
    {
        if (http != null) http.Close();
        if (tcp != null) tcp.Stop();
        lock (clients) { foreach (TcpClient c in clients) c.Close(); clients.Clear(); }
        http = null;
        tcp = null;
    }

    static void Background(Action run)
    {
        new Thread(() => { try { run(); } catch (Exception) { } }) { IsBackground = true }.Start();
    }

    void Serve(HttpListenerContext ctx)
    {
        try
        {
            byte[] answer;
            if (ctx.Request.HttpMethod == "POST") answer = Encoding.UTF8.GetBytes(string.Join("\n", Store(ctx.Request)));
            else
            {
                string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
                if (!file.StartsWith(folder) || !File.Exists(file)) { ctx.Response.StatusCode = 404; answer = Encoding.UTF8.GetBytes("not found"); }
                else answer = File.ReadAllBytes(file);
            }
            ctx.Response.ContentLength64 = answer.Length;
            ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        }
        catch (Exception e) { Console.WriteLine(e); ctx.Response.StatusCode = 500; }
        ctx.Response.Close();
    }

    List<string> Store(HttpListenerRequest req)
    {
        MemoryStream ms = new MemoryStream();
        req.InputStream.CopyTo(ms);
        byte[] body = ms.ToArray();
        List<string> names = new List<string>();
        Match boundary = Regex.Match(req.ContentType ?? "", "multipart/form-data.*boundary=\"?([^\";]+)");
        if (!boundary.Success)
        {
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv[0].Length > 0) Save(names, WebUtility.UrlDecode(kv[0]), Encoding.UTF8.GetBytes(WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "")));
            }
            return names;
        }
        byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
        int pos = IndexOf(body, Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value), 0);
        while (pos >= 0)
        {
            int start = pos + delimiter.Length;
            int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            int next = IndexOf(body, delimiter, start);
            if (headEnd < 0 || next < 0 || headEnd > next) break;
            string head = Encoding.UTF8.GetString(body, start, headEnd - start);
            Match name = Regex.Match(head, "filename=\"([^\"]*)\"");
            if (!name.Success) name = Regex.Match(head, "[; ]name=\"([^\"]*)\"");
            byte[] data = new byte[next - headEnd - 4];
            Array.Copy(body, headEnd + 4, data, 0, data.Length);
            if (name.Success) Save(names, name.Groups[1].Value, data);
            pos = next + 2;
        }
        return names;
    }

    void Save(List<string> names, string name, byte[] data)
    {
        name = Path.GetFileName(name);
        if (name.Length == 0) return;
        string stem = Path.GetFileNameWithoutExtension(name), ext = Path.GetExtension(name);
        for (int i = 1; names.Contains(name); i++) name = stem + "." + i + ext;
        File.WriteAllBytes(Path.Combine(folder, name), data);
        names.Add(name);
    }

    static int IndexOf(byte[] data, byte[] what, int from)
    {
        for (int i = Math.Max(from, 0); i <= data.Length - what.Length; i++)
        {
            int k = 0;
            while (k < what.Length && data[i + k] == what[k]) k++;
            if (k == what.Length) return i;
        }
        return -1;
    }

    void Answer(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            byte[] head = new byte[2];
            while (ReadFull(stream, head))
            {
                byte[] frame = new byte[(head[0] << 8) | head[1]];
                if (frame.Length < 8 || !ReadFull(stream, frame)) return;
                Interlocked.Increment(ref requests);
                int id = BitConverter.ToInt32(frame, 0);
                int length = 6 + frame.Length - 8;
                byte[] reply = new byte[2 + length];
                reply[0] = (byte)(length >> 8);
                reply[1] = (byte)length;
                BitConverter.GetBytes(IPAddress.HostToNetworkOrder(id)).CopyTo(reply, 2);
                Array.Copy(frame, 8, reply, 8, frame.Length - 8);
                stream.Write(reply, 0, reply.Length);
            }
        }
    }

    static bool ReadFull(NetworkStream stream, byte[] buffer)
    {
        for (int n = 0, r; n < buffer.Length; n += r)
            if ((r = stream.Read(buffer, n, buffer.Length - n)) <= 0) return false;
        return true;
    }
}
