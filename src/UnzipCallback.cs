using System;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Unpacks a zip archive into a folder; callback, when given, gets whether it succeeded.
/// </summary>
public class UnzipCallback
{
    public static bool UnzipFile(string zipPath, string outDir, string password, Action<bool> callback)
    {
        bool ok = true;
        try
        {
            new FastZip { Password = password }.ExtractZip(zipPath, outDir, null);
        }
        catch (Exception e)
        {
            Debug.LogError("UnzipFile " + zipPath + ": " + e.Message);
            ok = false;
        }
        if (callback != null) callback(ok);
        return ok;
    }
}
