// Stand-in for the crash-reporting service's agent (not its code): each call is logged and does nothing more.
using UnityEngine;

public static class BuglyAgent
{
    public static void InitWithAppId(string appId)
    {
        Debug.Log("BuglyAgent.InitWithAppId(" + appId + ")");
    }

    public static void EnableExceptionHandler()
    {
        Debug.Log("BuglyAgent.EnableExceptionHandler()");
    }
}
