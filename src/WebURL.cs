using System;
using UnityEngine;

public class WebURL
{
    public static readonly int GAME_TAG = 998;

    private static string domainName = "https://api.game.example/";//正式
    private static string rankName = "https://rank.game.example/drabevex/";//正式


    /// <summary>
    /// 授权信息
    /// </summary>
    public static readonly string Authorization = "Authorization";
    /// <summary>
    /// 激活
    /// </summary>
    public static readonly string Activate = "activate";

    public static string GetHeaderToken(string token)
    {
        // The value keeps a leading space, so the token "abc" becomes " Bearer abc".
        return " Bearer " + token;
    }

    public static string DomainName
    {
        get { return domainName; }
    }

    private static string publicKey = "UFVCTElDX0tFWQ==";
    private static string privateKey = "UFJJVkFURV9LRVk=";
    public static string PublicKey
    {
        get { return Base64Code(publicKey); }
    }
    public static string PrivateKey
    {
        get { return Base64Code(privateKey); }
    }

    /// <summary>
    /// 用安卓ID登录服务器
    /// </summary>
    public static string GetSelfToServer(string id)
    {
        // The id is appended as is, so any characters that need escaping must not appear in it.
        return DomainName + "api/secret/loginToAndroidid?androidid=" + id;
    }
    /// <summary>
    /// 获得排行榜
    /// </summary>
    public static string GetRankListInfo(string packageName, int curPage, int pageSize)
    {
        // For example, package p, page 1 and size 20 give rankName followed by
        // getlistdrabevex?packagename=p&currentPage=1&pageSize=20, with no URL escaping of the
        // values.
        return rankName + string.Format("getlistdrabevex?packagename={0}&currentPage={1}&pageSize={2}", packageName, curPage, pageSize);
    }

    /// <summary>
    /// 上传排名
    /// </summary>
    public static string UpdateSelfData = rankName + "editdrabevex";


    /// <summary>
    /// 把base64转换成文本
    /// </summary>
    public static string Base64Code(string str)
    {
        // Convert.FromBase64String throws FormatException on input that is not valid Base64, so
        // the stored strings must stay well-formed.
        byte[] bytes = Convert.FromBase64String(str);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

}
