/*
 * Scene-resident singleton that sends signed GET and POST requests, downloads textures and polls
 * network reachability, all through coroutines. NetGet and NetPost turn parallel key and value
 * arrays into a key-sorted dictionary. They then start a coroutine that adds an optional caller
 * header plus secretid, timespan, nonce and an MD5 sign header, and hands the response text to the
 * callback only on success. Start launches the reachability loop, which runs until
 * OnApplicationQuit clears isOpen. The coroutines run on this component, so its object must stay
 * active for them to proceed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Linq;

/// <summary>
/// 网络请求类
/// 注意：要使用这个类必须放到场景中 并且把这个脚本拖到上面
/// 并且必须把这个物体放到场景中 因为脚本生命周期 脚本需要挂载到物体身上才会执行
/// </summary>
public class HttpWork : UnitySingleton<HttpWork>
{


    /// <summary>
    /// Loop condition for CheckNet; cleared on quit so the polling coroutine ends after its current
    /// wait.
    /// </summary>
    private bool isOpen = true;

    /// <summary>
    /// Kept in step with the reachability by CheckNet, which Start runs, every 2 seconds.
    /// </summary>
    public bool isConnect = true;

    /// <summary>
    /// 发送get请求
    /// </summary>
    /// <param name="url">接口请求地址</param>
    /// <param name="headerName">请求头的键</param>
    /// <param name="headerContent">请求头的值</param>
    /// <param name="getCallBack">请求回调（请求成功后运行返回得到的json字符串）</param>
    public void NetGet(string url, string headerName, string headerContent,
        string[] keys, string[] values, EventCallBack<string> getCallBack)
    {
        //协成中传递字典不好传递，所以就转换成字典传递
        Dictionary<string, string> parameters = GetDictionaryString(keys, values);
        // parameters only feed the signature and the url is sent as given; when the array lengths
        // differ parameters is null and the request still goes out, signed with no pair text.
        StartCoroutine(Get(url, headerName, headerContent, parameters, getCallBack));
    }

    /// <summary>
    /// get请求协成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="headerName"></param>
    /// <param name="headerContent"></param>
    /// <param name="parameters"></param>
    /// <param name="getCallBack"></param>
    /// <returns></returns>
    private IEnumerator Get(string url, string headerName, string headerContent, Dictionary<string, string> parameters, EventCallBack<string> getCallBack)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url);

        if (headerName != null && headerContent != null)
        {
            www.SetRequestHeader(headerName, headerContent);
        }

        //签名请求头
        www.SetRequestHeader("secretid", WebURL.PublicKey);
        // Whole Unix seconds.
        string timespan = ((DateTime.Now.ToUniversalTime().Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerSecond).ToString();
        www.SetRequestHeader("timespan", timespan);
        // A fresh GUID per request, so two requests in the same second still differ in their
        // signed text.
        string nonce = Guid.NewGuid().ToString();
        www.SetRequestHeader("nonce", nonce);
        string paramStr = "";
        // Pairs are joined in the dictionary's key order with no separators: {b:2, a:1} sorted to
        // a, b gives a1b2.
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> item in parameters)
            {
                paramStr += item.Key + item.Value;
            }
        }
        // The signed text is PublicKey, timespan, nonce, the pair string and PrivateKey joined
        // directly; reordering these parts changes every signature.
        string sign = UserMd5(WebURL.PublicKey + timespan + nonce + paramStr + WebURL.PrivateKey);
        www.SetRequestHeader("sign", sign);

        // Yields until the request completes; the using declaration disposes the request once the
        // coroutine finishes.
        yield return www.SendWebRequest();
        // Connection and protocol errors are only logged and the callback is not called; any other
        // result, including a data processing error, is passed on as text.
        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(www.error + ":" + url);
        }
        else
        {
            getCallBack(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// post请求协成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="headerName"></param>
    /// <param name="headerContent"></param>
    /// <param name="keys"></param>
    /// <param name="values"></param>
    /// <param name="getCallBack"></param>
    /// <returns></returns>
    private IEnumerator Post(string url, string headerName, string headerContent, WWWForm w, Dictionary<string, string> parameters, EventCallBack<string> getCallBack)
    {
        using UnityWebRequest www = UnityWebRequest.Post(url, w);

        if (headerName != null && headerContent != null)
        {
            www.SetRequestHeader(headerName, headerContent);
        }

        //签名请求头
        www.SetRequestHeader("secretid", WebURL.PublicKey);
        // Integer division truncates to whole seconds: 15,000,000 ticks after the epoch gives 1.
        string timespan = ((DateTime.Now.ToUniversalTime().Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerSecond).ToString();
        www.SetRequestHeader("timespan", timespan);
        string nonce = Guid.NewGuid().ToString();
        www.SetRequestHeader("nonce", nonce);
        string paramStr = "";
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> item in parameters)
            {
                paramStr += item.Key + item.Value;
            }
        }
        // Same sign scheme as Get: the form carries the fields in the body, while the sorted
        // dictionary supplies the signed pair string.
        string sign = UserMd5(WebURL.PublicKey + timespan + nonce + paramStr + WebURL.PrivateKey);
        www.SetRequestHeader("sign", sign);

        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(www.error);
            Debug.LogError(url);
        }
        else
        {
            getCallBack(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// 发送post请求
    /// </summary>
    /// <param name="url">接口请求地址</param>
    /// <param name="headerName">请求头的键</param>
    /// <param name="headerContent">请求头的值</param>
    /// <param name="keys">存储参数的键</param>
    /// <param name="values">存储参数的值</param>
    /// <param name="getCallBack">请求回调（请求成功后运行返回得到的json字符串）</param>
    public void NetPost(string url, string headerName, string headerContent,
        string[] keys, string[] values, EventCallBack<string> getCallBack)
    {
        //协成中传递字典不好传递，所以就转换成字典传递
        Dictionary<string, string> parameters = GetDictionaryString(keys, values);

        //生成WWWForm对象传参
        WWWForm form = new WWWForm();
        // keys and values must be non-null; on a length mismatch GetDictionaryString has already
        // logged and returned null, and no request is started.
        if (keys.Length == values.Length)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // Form fields keep the caller's array order, which can differ from the sorted
                // order used for the signature.
                form.AddField(keys[i], values[i]);
            }
            StartCoroutine(Post(url, headerName, headerContent, form, parameters, getCallBack));
        }
        else
        {
            Debug.LogError("键值的数量不一致！");
        }
    }

    /// <summary>
    /// 下载图片
    /// </summary>
    /// <param name="url"></param>
    /// <param name="getCallBack"></param>
    public void NetGetTexture(string url, EventCallBack<Texture2D> getCallBack)
    {
        StartCoroutine(GetTexture(url, getCallBack));
    }

    /// <summary>
    /// 下载图片（可在协成中等待完成）
    /// </summary>
    /// <param name="url"></param>
    /// <param name="getCallBack"></param>
    /// <returns></returns>
    public IEnumerator NetGetTextureCor(string url, EventCallBack<Texture2D> getCallBack)
    {
        // Lets a caller's own coroutine yield until the download and its callback are done.
        yield return StartCoroutine(GetTexture(url, getCallBack));
    }

    /// <summary>
    /// 获取图片协成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="getCallBack"></param>
    /// <returns></returns>
    private IEnumerator GetTexture(string url, EventCallBack<Texture2D> getCallBack)
    {
        // Texture downloads get no signing headers; a bare UnityWebRequest defaults to GET.
        using var wr = new UnityWebRequest(url);
        // true asks for a readable texture, so its pixels can be read on the CPU.
        DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
        wr.downloadHandler = texDl;

        yield return wr.SendWebRequest();

        if (wr.result == UnityWebRequest.Result.ConnectionError || wr.result == UnityWebRequest.Result.ProtocolError)
        {
            // Failure still calls back, with null, so callers must handle a missing texture.
            getCallBack(null);
            Debug.LogError(wr.error);
        }
        else
        {
            getCallBack(texDl.texture);
        }
    }
    
    //错误发送报文
    public void SetError(JObject data)
    {
    }

    private void Start()
    {
        StartCoroutine(CheckNet());
    }

    /// <summary>
    /// Maps reachability to 0 for none, 1 for carrier data and 2 for local network; 3 is returned
    /// only for any other enum value.
    /// </summary>
    private int GetNetType()
    {
        //NetworkReachability.NotReachable; 无连接 0
        //NetworkReachability.ReachableViaCarrierDataNetwork; 移动网络 1 
        //NetworkReachability.ReachableViaLocalAreaNetwork; WiFi 2
        int netType = 0;
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                netType = 0;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                netType = 1;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                netType = 2;
                break;
            default:
                netType = 3;
                break;
        }
        return netType;
    }

    /// <summary>
    /// 检测网络连接状态
    /// </summary>
    /// <returns></returns>
    public IEnumerator CheckNet()
    {
        while (isOpen)
        {
            int netType = GetNetType();
            // Type 3 matches no case, so isConnect keeps its last value; each branch writes only
            // when the state actually flips.
            switch (netType)
            {
                case 0:
                    if (isConnect == true)
                    {
                        isConnect = false;
                    }
                    break;
                case 1:
                case 2:
                    if (isConnect == false)
                    {
                        isConnect = true;
                    }
                    break;
            }
            // With a 2-second poll, isConnect can lag the real state by up to that long.
            yield return new WaitForSeconds(2.0f);
        }
    }

    private void OnApplicationQuit()
    {
        isOpen = false;
    }

    /// <summary>
    /// Md5 大写
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string UserMd5(string str)
    {
        // The input is UTF-8 encoded, and each of the 16 hash bytes becomes two uppercase hex
        // digits via X2, giving a 32-character string.
        StringBuilder builder = new StringBuilder();
        MD5 md5 = MD5.Create();
        //开始加密
        byte[] resultArray = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
        for (int i = 0; i < resultArray.Length; i++)
        {
            builder.Append(resultArray[i].ToString("X2"));
        }

        //返回加密的字符串   
        return builder.ToString();
    }


    /// <summary>
    /// 传两个参数的数组返回一个字典集合
    /// </summary>
    /// <param name="keys"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public Dictionary<string, string> GetDictionaryString(string[] keys, string[] values)
    {
        // Null arrays throw here; a length mismatch logs and returns null instead of a dictionary.
        if (keys.Length != values.Length)
        {
            Debug.LogError("字典的键值数量不一致！");
            return null;
        }
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // The result is rebuilt in key order so that callers enumerating it join the pairs sorted
        // by key.
        for (int i = 0; i < keys.Length; i++)
        {
            // A duplicate key makes Add throw an ArgumentException, so no request is sent.
            dict.Add(keys[i], values[i]);
        }
        //以key值排序
        return dict.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);
    }

    /// <summary>
    /// Callbacks receive the response text, or for texture requests the texture or null.
    /// </summary>
    public delegate void EventCallBack<T>(T arg1); //请求成功后回调的委托类型
}
