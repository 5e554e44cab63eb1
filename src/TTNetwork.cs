/*
 * Wraps a NetworkManager connection. Outgoing messages get a 10-byte header, and incoming ones
 * lose a 6-byte header before their results go to the main loop through Loom. Init creates the
 * manager and wires its receive, connect and disconnect callbacks, and Update pumps it and sends
 * heartbeats. Received bodies reach TTLuaMain.BrocastToLua inside Loom's Update. A manager
 * disconnect is rebroadcast as NETWORK_INNER_DISCONNECT and then as NETWORK_DISCONNECT. Close
 * drops the manager, and Connect recreates it when it is missing.
 */
using System.Net;
using System;
using UnityEngine;

public class TTNetwork : TTSingleton<TTNetwork>
{
    private NetworkManager networkManager;
    /// <summary>
    /// Outgoing header: a 2-byte length, a 4-byte id and a 4-byte flag field.
    /// </summary>
    private readonly int sendHeadLength = 10;
    /// <summary>
    /// Incoming header: a 4-byte id, then a 2-byte code.
    /// </summary>
    private readonly int headLength = 6;
    /// <summary>Seconds between heartbeats (id 67174401, no body) while connected; 0 sends none.</summary>
    public float heartBeatTime;
    float heartBeatPassed;
    public TTNetwork()
    {
        
    }

    protected override void Init()
    {
        DontDestroyOnLoad(this.gameObject);
        Loom.Instance.Use();
        Messenger.AddListener("NETWORK_INNER_DISCONNECT", () =>
        {
            Messenger.Broadcast("NETWORK_DISCONNECT");
        });
        initNetwork();
    }

    void initNetwork()
    {
        networkManager = new NetworkManager();
        networkManager.OnReceiveMsgCallBack += ProcessReceivedMessage;
        networkManager.OnConnectCallBack += OnConnect;
        networkManager.OnDisConnectCallBack += OnDisConnect;
    }

    void Update()
    {
        if(networkManager != null)
        {
            networkManager.Update();
            // The && stops evaluation before the +=, so the timer advances only while
            // heartBeatTime is positive and a connection is up. With heartBeatTime 5, a heartbeat
            // goes out on the first frame where the summed deltas reach 5.
            if (heartBeatTime > 0 && isConnect && (heartBeatPassed += Time.deltaTime) >= heartBeatTime)
            {
                heartBeatPassed = 0;
                SendMsg(67174401, string.Empty);
            }
        }
    }

    protected override void OnDestroy()
    {
        if (networkManager != null)
        {
            networkManager.Destroy();
        }
        base.OnDestroy();
        Close();
    }

    void OnDisConnect(byte[] bytes)
    {
        Loom.In(delegate
        {
            Messenger.Broadcast("NETWORK_INNER_DISCONNECT");
        });
    }

    void OnConnect(byte[] bytes)
    {
    }

    public void Connect(string ip, int port, Action<int> result)
    {
        if(networkManager == null)
        {
            initNetwork();
        }
        Debug.Log("TTNetwork Connect");
        // Any existing connection is closed before the new attempt. The result code is passed
        // through Loom, so the callback runs in Loom's Update, and a null callback is skipped.
        networkManager.Close();
        networkManager.SendConnect(ip, port, NetPackageType.BaseHead, (int code) => {
            Loom.In(delegate { if (result != null) result(code); });
        });

    }

    public void Close()
    {
        Debug.Log("TTNetwork Close");
        if (networkManager != null)
        {
            networkManager.Close();
            networkManager = null;
        }
    }
        
    public bool isConnect
    {
        get
        {
            if (networkManager == null) return false;
            return networkManager.isConnect;
        }
    }
    public bool isConnecting
    {
        get
        {
            if (networkManager == null) return false;
            return networkManager.isConnecting;
        }
    }

    public void SendMsg(int id, string msg)
    {
        byte[] bytes = null;
        if (!string.IsNullOrEmpty(msg))
        {
            bytes = System.Text.Encoding.UTF8.GetBytes(msg);
        }
        SendMsg(id, bytes);
    }
    public void SendMsg(int id,byte[] bytes)
    {
        byte[] sendBytes = ProcessSendMsg(id, bytes);
        // When there is no connection, the framed bytes are built and then dropped.
        if(networkManager != null && networkManager.isConnect)
            networkManager.SendBytesWithoutSize(sendBytes);
    }

    private byte[] ProcessSendMsg(int id, byte[] bytes)
    {
        byte[] datas = null;
        int len = sendHeadLength;
        if (bytes != null){
            len = bytes.Length + sendHeadLength;
        }
        datas = new byte[len];

        if (bytes == null)bytes = new byte[]{};


        // The length counts the id, the flag and the body, but not itself, and it is written high
        // byte first on a little-endian host. A 4-byte body gives 12, sent as 0x00 0x0C.
        UInt16 sumLen = (UInt16)(bytes.Length + 8);
        byte[] req_len = BitConverter.GetBytes(sumLen);

        byte[] req_sn = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(len));

        datas[0] = req_len[1];
        datas[1] = req_len[0];

        // The id is copied in the machine's byte order, not swapped like the length.
        req_sn = BitConverter.GetBytes(id);
        datas[2] = req_sn[0];
        datas[3] = req_sn[1];
        datas[4] = req_sn[2];
        datas[5] = req_sn[3];

        string flag = "0";
        req_sn = BitConverter.GetBytes((int)Convert.ToInt64(flag, 16));
        datas[6] = req_sn[0];
        datas[7] = req_sn[1];
        datas[8] = req_sn[2];
        datas[9] = req_sn[3];

        for (int i = 0; bytes != null && i < bytes.Length; i++)
        {
            datas[sendHeadLength + i] = bytes[i];
        }
        return datas;
    }

    void ProcessReceivedMessage(byte[] bytes)
    {
        // The id is read big-endian from bytes 0 to 3, and the code from bytes 4 and 5. A code
        // that reads as a negative short is turned back into its unsigned value: bytes 0xFF 0xFE
        // give -2, which becomes 65534.
        int msgId = IPAddress.NetworkToHostOrder((int)BitConverter.ToUInt32(bytes, 0));
        int msgCode = IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(bytes, 4));
        if (msgCode < 0)
        {
            byte[] tmp = BitConverter.GetBytes(msgCode);
            msgCode =BitConverter.ToUInt16(tmp,0);
        }

        // Heartbeat messages are dropped before their body is copied or dispatched.
        if(msgId == 67174401){
            return ;
        }
        
        // The input must be at least headLength bytes long. The body is everything after the
        // header and may be empty.
        byte[] body = new byte[bytes.Length - headLength];
        for (int i = 0; i < body.Length;i++ )
        {
            body[i] = bytes[i+ headLength];
        }
        // The id becomes a string key for the Lua broadcast, which runs inside Loom's Update.
        Loom.In (()=> {
            TTLuaMain.Instance.BrocastToLua(msgId.ToString(),msgCode,body);
        });

    }

}
