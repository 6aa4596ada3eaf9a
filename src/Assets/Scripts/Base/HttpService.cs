/*
 * Runs HTTP GET requests as coroutines on a shared scene object, and calls the callback with true
 * and the response text, or with false and the error text.
 */
using System.Collections;
using UnityEngine;

public delegate void HttpCallback(bool flag, string data);

/// <summary>
/// 网络请求服务（异步GET，回调在主循环中）
/// </summary>
public class HttpService : MonoBehaviour
{
    private static HttpService _instance;
    public static HttpService Instance
    {
        get
        {
            if (!_instance)
            {
                // The object is made on first use, or again after it was destroyed, because
                // Unity's implicit bool on a destroyed object is false.
                _instance = new GameObject("HttpService").AddComponent<HttpService>();
            }
            return _instance;
        }
    }

    public void AsyncGet(string url, HttpCallback callback)
    {
        StartCoroutine(Get(url, callback));
    }

    private IEnumerator Get(string url, HttpCallback callback)
    {
        using WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            callback(true, www.text);
        }
        else
        {
            callback(false, www.error);
        }
    }
}
