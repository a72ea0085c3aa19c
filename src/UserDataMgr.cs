/*
 * Manages the player's online identity and leaderboard data through a singleton that talks to the
 * server via HttpWork. On Awake it gets a device ID, logs in with it to obtain a token and app ID,
 * and then fetches the rank list. A successful login also uploads the locally stored best score.
 * The token kept from login is sent as a bearer header on the rank fetch and score upload. Each
 * request parses a JSON reply, branches on code 200, and on failure logs the reply and shows a
 * network error message.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class UserDataMgr : UnitySingleton<UserDataMgr>
{
    private string androidid = "";
    /// <summary>
    /// Set only by a successful login; until then the rank calls send a header with no token after
    /// "Bearer".
    /// </summary>
    private string userToken;
    private AndroidJavaObject _ajc;

    public List<RankItemData> rankItemDatas = new List<RankItemData>();
    /// <summary>
    /// The caller's own leaderboard row, filled by GetRankData.
    /// </summary>
    public RankItemData self;
    public string ID;
    /// <summary>
    /// On Android, reads the ID from the native plugin; elsewhere it returns a fixed literal so
    /// editor and desktop runs still have an ID to log in with.
    /// </summary>
    public string GetAndroidID()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // A new Java object is made on each call, and GetPhoneBaseData depends on it being set
            // first.
            _ajc = new AndroidJavaObject("com.selviro.adunitylib.Unity2AndroidAD");
            GetPhoneBaseData();
            return androidid;
        }
        return "1e7a826c152bbdc0";
    }


    private void GetPhoneBaseData()
    {
        // The plugin returns comma-separated fields, and only the first is kept as the Android ID.
        var strs = _ajc.Call<string>("GetPhoneBaseData").Split(',');
        androidid = strs[0];
    }

    public override void Awake()
    {
        base.Awake();
        SelfLoginToServer(GetAndroidID(), (bool isSuccess, string errorInfo) =>
        {
            // The rank fetch starts whether login succeeded or not, because the callback ignores
            // its arguments.
            GetRankData(null);
        });
    }

    public void SelfLoginToServer(string androidID, Action<bool, string> callBack = null)
    {
        UnitySingleton<HttpWork>.Instance.NetGet(WebURL.GetSelfToServer(androidID), null, null,
           new string[] { "androidid", }, new string[] { androidID }, (string serverData) =>
            {
                var jsonData = Newtonsoft.Json.Linq.JObject.Parse(serverData);

                if ((int)jsonData["code"] == 200)
                {
                    userToken = jsonData["data"]["token"].ToString();
                    ID = jsonData["data"]["appid"].ToString();

                    int best = PlayerPrefs.GetInt("Best", 0);

                    // Sends the stored best score, or 0 when none is saved, as soon as the token
                    // is known.
                    UnitySingleton<UserDataMgr>.Instance.SetRankData(best);
                    
                    if (callBack != null)
                        callBack(true, null);
                }
                else
                {
                    Debug.LogError(string.Format("请求失败，错误代码{0}，错误信息：{1}", jsonData["code"], jsonData["message"]));
                    Debug.LogError(serverData);
                    var msg = jsonData["message"].ToString();
                    if (callBack != null)
                        callBack(false, msg);
                    AndroidMgr.ShowAndroidMessage("网络错误");
                }
            });
    }

    public void GetRankData(Action<bool> callBack = null)
    {
        UnitySingleton<HttpWork>.Instance.NetGet(WebURL.GetRankListInfo("com.selviro.cqyx", 1, 20), WebURL.Authorization, WebURL.GetHeaderToken(userToken),
           new string[] { "packagename", "currentPage", "pageSize" }, new string[] { "com.selviro.cqyx", "1", "20" }, (string serverData) =>
            {
                var jsonData = Newtonsoft.Json.Linq.JObject.Parse(serverData);

                if ((int)jsonData["code"] == 200)
                {
                    // The existing list is cleared and refilled rather than replaced, so other
                    // code holding this list sees the new entries.
                    if (rankItemDatas == null)
                    {
                        rankItemDatas = new List<RankItemData>();
                    }
                    else
                    {
                        rankItemDatas.Clear();
                    }
                    // currentSize decides how many rows go into rankItemDatas; for example, 20
                    // reads mlist[0] to mlist[19].
                    var dataCount = (int)jsonData["data"]["currentSize"];
                    for (int i = 0; i < dataCount; i++)
                    {
                        RankItemData item = new RankItemData(jsonData["data"]["mlist"][i]["orderid"].ToString(),
                                                             jsonData["data"]["mlist"][i]["appid"].ToString(),
                                                             jsonData["data"]["mlist"][i]["amount"].ToString());
                        rankItemDatas.Add(item);
                    }
                    // The entry at index currentSize, one past the listed rows, is read as the
                    // caller's own row; with currentSize 20 this is mlist[20].
                    self = new RankItemData(jsonData["data"]["mlist"][dataCount]["orderid"].ToString(),
                                                             jsonData["data"]["mlist"][dataCount]["appid"].ToString(),
                                                             jsonData["data"]["mlist"][dataCount]["amount"].ToString());

                    Debug.Log(serverData);
                    if (callBack != null)
                        callBack(true);
                }
                else
                {
                    Debug.LogError(string.Format("请求失败，错误代码{0}，错误信息：{1}", jsonData["code"], jsonData["message"]));
                    Debug.LogError(serverData);
                    var msg = jsonData["message"].ToString();
                    if (callBack != null)
                        callBack(false);
                    AndroidMgr.ShowAndroidMessage("网络错误");
                }
            });
    }

    /// <summary>
    /// count is sent as the amount field for this package, and the server's reply is only logged.
    /// </summary>
    public void SetRankData(int count, Action<bool> callBack = null)
    {
        UnitySingleton<HttpWork>.Instance.NetPost(WebURL.UpdateSelfData, WebURL.Authorization, WebURL.GetHeaderToken(userToken),
           new string[] { "packagename", "amount", }, new string[] { "com.selviro.cqyx", count.ToString() }, (string serverData) =>
            {
                var jsonData = Newtonsoft.Json.Linq.JObject.Parse(serverData);

                if ((int)jsonData["code"] == 200)
                {
                    Debug.Log(serverData);
                    if (callBack != null)
                        callBack(true);
                }
                else
                {
                    Debug.LogError(string.Format("请求失败，错误代码{0}，错误信息：{1}", jsonData["code"], jsonData["message"]));
                    Debug.LogError(serverData);
                    var msg = jsonData["message"].ToString();
                    if (callBack != null)
                        callBack(false);
                    AndroidMgr.ShowAndroidMessage("网络错误");
                }
            });
    }
}
