using UnityEngine;

/// <summary>
/// A WWW request that gives up after a number of seconds (real time). Poll Running() each frame;
/// afterwards error is null on success, or the failure (a timeout reads "timeout").
/// </summary>
public class TTYieldWWW
{
    private readonly WWW www;
    private readonly float deadline;
    private bool timedOut;

    public TTYieldWWW(string url, float timeout)
    {
        www = new WWW(url);
        deadline = Time.realtimeSinceStartup + timeout;
    }

    public TTYieldWWW(string url, byte[] postData, float timeout)
    {
        www = new WWW(url, postData);
        deadline = Time.realtimeSinceStartup + timeout;
    }

    public bool Running()
    {
        if (www.isDone || timedOut) return false;
        if (Time.realtimeSinceStartup < deadline) return true;
        timedOut = true;
        www.Dispose();
        return false;
    }

    public string error { get { return timedOut ? "timeout" : www.error; } }
    public string text { get { return timedOut ? null : www.text; } }
    public byte[] bytes { get { return timedOut ? null : www.bytes; } }
}
