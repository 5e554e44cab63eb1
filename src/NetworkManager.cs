using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// TCP client: connects and reads on a worker thread; each received BaseHead frame (the bytes after
/// its length) is handed to OnReceiveMsgCallBack from Update, on the caller's (main) thread. The
/// connect result and OnConnectCallBack/OnDisConnectCallBack come from the worker thread;
/// a disconnect is reported only when the socket closes without Close().
/// </summary>
public class NetworkManager
{
    public event Action<byte[]> OnReceiveMsgCallBack;
    public event Action<byte[]> OnConnectCallBack;
    public event Action<byte[]> OnDisConnectCallBack;

    private TcpClient client;
    private readonly Queue<byte[]> received = new Queue<byte[]>();
    private volatile bool connected, connecting;

    public bool isConnect { get { return connected; } }
    public bool isConnecting { get { return connecting; } }

    /// <summary>Connects on a worker thread; result gets 0 when connected, else the socket error code (or -1).</summary>
    public void SendConnect(string ip, int port, NetPackageType type, Action<int> result)
    {
        Close();
        TcpClient c = new TcpClient();
        client = c;
        connecting = true;
        new Thread(() => Run(c, ip, port, result)) { IsBackground = true }.Start();
    }

    void Run(TcpClient c, string ip, int port, Action<int> result)
    {
        try
        {
            c.Connect(ip, port);
        }
        catch (Exception e)
        {
            if (client == c) connecting = false;
            SocketException se = e as SocketException;
            if (result != null) result(se != null && se.ErrorCode != 0 ? se.ErrorCode : -1);
            return;
        }
        if (client != c) { c.Close(); return; }
        connected = true;
        connecting = false;
        if (OnConnectCallBack != null) OnConnectCallBack(null);
        if (result != null) result(0);
        try
        {
            NetworkStream stream = c.GetStream();
            byte[] head = new byte[2];
            while (true)
            {
                ReadFull(stream, head);
                byte[] frame = new byte[(head[0] << 8) | head[1]];
                ReadFull(stream, frame);
                lock (received) received.Enqueue(frame);
            }
        }
        catch (Exception) { }
        if (client != c) return;
        connected = false;
        c.Close();
        if (OnDisConnectCallBack != null) OnDisConnectCallBack(null);
    }

    static void ReadFull(NetworkStream stream, byte[] buffer)
    {
        for (int n = 0, r; n < buffer.Length; n += r)
            if ((r = stream.Read(buffer, n, buffer.Length - n)) <= 0) throw new SocketException((int)SocketError.ConnectionReset);
    }

    /// <summary>Writes the bytes as they are; a failed write closes the socket, which reports a disconnect.</summary>
    public void SendBytesWithoutSize(byte[] bytes)
    {
        TcpClient c = client;
        if (c == null || !connected) return;
        try { c.GetStream().Write(bytes, 0, bytes.Length); }
        catch (Exception) { c.Close(); }
    }

    /// <summary>Delivers the frames received since the last call.</summary>
    public void Update()
    {
        while (true)
        {
            byte[] frame;
            lock (received)
            {
                if (received.Count == 0) return;
                frame = received.Dequeue();
            }
            if (OnReceiveMsgCallBack != null) OnReceiveMsgCallBack(frame);
        }
    }

    public void Close()
    {
        TcpClient c = client;
        client = null;
        connected = connecting = false;
        if (c != null) c.Close();
        lock (received) received.Clear();
    }

    public void Destroy()
    {
        Close();
        OnReceiveMsgCallBack = null;
        OnConnectCallBack = null;
        OnDisConnectCallBack = null;
    }
}
