/*
 * Wraps HTTP calls in a MonoBehaviour singleton, in two styles. HttpPost and HttpGet block the
 * caller on HttpWebRequest and return the body as UTF-8 text, or null after logging any failure.
 * The Yield methods instead start a coroutine that polls a TTYieldWWW every frame and then hands
 * its text or bytes to the callback, or null when it reports an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using TinyTeam.Debuger;
using UnityEngine;

public class TTHttp : TTSingleton<TTHttp>
{
    #region method
    /// <summary>
    /// HttpPost访问
    /// </summary>
    /// <param name="url"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    public string HttpPost(string url, string param)
    {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
        req.Method = "POST";
        req.ContentType = "application/x-www-form-urlencoded";
        req.Accept = "*/*";
        // Five-second limit for the request. Redirects are not followed, and no cached response is
        // used.
        req.Timeout = 5000;
        req.AllowAutoRedirect = false;
        req.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

        StreamWriter sw = null;
        WebResponse wr = null;
        string content = null;
        try
        {
            sw = new StreamWriter(req.GetRequestStream());
            // param is sent as the body unchanged, so the caller must form-encode it.
            sw.Write(param);
            sw.Close();
            // Error statuses such as 404 or 500 make GetResponse throw a WebException, which ends
            // in the catch and a null result.
            wr = req.GetResponse();

            if (wr != null)
            {
                StreamReader sr = new StreamReader(wr.GetResponseStream(), System.Text.Encoding.UTF8);
                content = sr.ReadToEnd();
                sr.Close();
            }
        }
        catch (Exception e)
        {
            TTDebuger.Log(e.Message);
        }
        finally
        {
            req = null;
            sw = null;
            wr = null;
        }
        return content;
    }
    /// <summary>
    /// HttpGet访问
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public string HttpGet(string url)
    {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
        req.Method = "GET";
        req.Accept = "*/*";
        req.Timeout = 5000;
        req.AllowAutoRedirect = false;
        req.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

        WebResponse wr = null;
        string content = null;
        try
        {
            wr = req.GetResponse();
            if (wr != null)
            {
                StreamReader sr = new StreamReader(wr.GetResponseStream(), System.Text.Encoding.UTF8);
                content = sr.ReadToEnd();
                sr.Close();
            }
        }
        catch (Exception e)
        {
            TTDebuger.Log(e.Message);
        }
        finally
        {
            req = null;
            wr = null;
        }
        return content;
    }
    /// <summary>
    /// 基于Yield的HttpPost访问
    /// </summary>
    /// <param name="url"></param>
    /// <param name="param"></param>
    /// <param name="callback"></param>
    public void YieldPost(string url, string param, Action<string> callback)
    {
        // StartCoroutine needs this singleton's GameObject to be active, and the result arrives on
        // a later frame, not before this method returns.
        StartCoroutine(IE_Post(url, param, w => 
        {
            if (null != callback)
            {
                // A null callback skips everything, including the error log.
                if (null == w.error)
                {
                    callback(w.text);
                }
                else
                {
                    callback(null);
                    Debug.LogError(w.error);
                }
            }
        }));
    }
    /// <summary>
    /// 基于Yield的HttpGet访问
    /// </summary>
    /// <param name="url"></param>
    /// <param name="callback"></param>
    public void YieldGet(string url, Action<string> callback)
    {
        StartCoroutine(IE_Get(url, w => 
        {
            if (null != callback)
            {
                if (null == w.error)
                {
                    callback(w.text);
                }
                else
                {
                    callback(null);
                    Debug.LogError(w.error);
                }
            }
        }));
    }

    /// <summary>
    /// Same as YieldGet, but passes the raw body bytes, for binary content.
    /// </summary>
    public void YieldGetByte(string url, Action<byte[]> callback)
    {
        StartCoroutine(IE_Get(url, w =>
        {
            if (null != callback)
            {
                if (null == w.error)
                {
                    callback(w.bytes);
                }
                else
                {
                    callback(null);
                    Debug.LogError(w.error);
                }
            }
        }));
    }

    IEnumerator IE_Post(string url, string param, Action<TTYieldWWW> callback)
    {
        TTYieldWWW w = new TTYieldWWW(url, System.Text.Encoding.UTF8.GetBytes(param), 5);
        // Checks once per frame until the TTYieldWWW stops running.
        while (w.Running())
        {
            yield return null;
        }
        callback(w);
    }

    IEnumerator IE_Get(string url, Action<TTYieldWWW> callback)
    {
        TTYieldWWW w = new TTYieldWWW(url, 5);
        while (w.Running())
        {
            yield return null;
        }
        callback(w);
    }
    #endregion
}
