/*
 * Runs the game's network code against a loopback server that Play.Server starts, with the game's
 * two base addresses mapped onto it. It checks sign-in, score upload and leaderboard ranking, then
 * the logging and toasts that follow error codes. Further tests cover image download success and
 * failure, the reachability watch, and the signing helpers: key ordering, mismatched key and value
 * lists, and the digest. Each test leaves the world with Application.Quit through World.Dispose.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ServerTests : World
{
    [Fact]
    public void SignsInUploadsTheBestScoreAndFetchesTheLeaderboard()
    {
        using var server = Play.Server();
        Play.SignIn("device-1", 120);
        UserDataMgr data = UserDataMgr.Instance;
        // The server hands out eight-digit IDs.
        Assert.Matches(@"^\d{8}$", data.ID);
        Assert.Equal(data.ID + ":120", data.self.id + ":" + data.self.score);
    }

    [Fact]
    public void LeaderboardHoldsEveryDeviceInRankOrderAndTheCallersOwnEntry()
    {
        using var server = Play.Server();
        Play.SignIn("device-a", 50);
        // Quitting ends the first device's objects, but the same server keeps its entry, so the
        // second sign-in sees both players.
        Application.Quit();
        Play.SignIn("device-b", 120);
        UserDataMgr data = UserDataMgr.Instance;
        // The ranks follow the scores in descending order: 120 first, then 50.
        Assert.Equal(new[] { "1:120", "2:50" }, data.rankItemDatas.Select(d => d.index + ":" + d.score));
        Assert.Equal(data.ID, data.rankItemDatas[0].id);
        Assert.Equal("1:" + data.ID, data.self.index + ":" + data.self.id);
    }

    [Fact]
    public void AnswerWithAnErrorCodeIsLoggedAndToasted()
    {
        using var server = Play.Server();
        Play.SignIn("device-e", 10);
        StringWriter log = Play.Capture();
        bool? signedIn = null;
        // The server rejects an empty device ID with code 400.
        UserDataMgr.Instance.SelfLoginToServer("", (isSuccess, message) => signedIn = isSuccess);
        Assert.True(Play.Until(() => signedIn != null));
        Assert.False(signedIn);
        Assert.Contains("错误代码400", log.ToString());
        Assert.Contains("Toast: 网络错误", log.ToString());
        // A server that does not know the token.
        using (Play.Server())
            Assert.False(Play.Fetch());
        Assert.Contains("错误代码401", log.ToString());
        // The Android call is only logged as text here.
        AndroidMgr.CallAndroidMethod("vibrate", 200);
        Assert.Contains("UnityPlayerActivity.vibrate(200)", log.ToString());
    }

    [Fact]
    public void DownloadsAnImageAndGivesNullForAnAddressThatFails()
    {
        // One response is served from this port, then the listener is disposed at the end of the
        // test.
        string address = "http://127.0.0.1:" + Play.FreePort() + "/";
        using var images = new HttpListener();
        images.Prefixes.Add(address);
        images.Start();
        Task.Run(() =>
        {
            HttpListenerResponse response = images.GetContext().Response;
            response.OutputStream.Write(Bitmap(3, 2));
            response.Close();
        });
        Texture2D image = null;
        bool failed = false;
        HttpWork http = new GameObject().AddComponent<HttpWork>();
        http.NetGetTexture(address + "logo.bmp", texture => image = texture);
        // Nothing listens on this second free port, so the download fails and the callback
        // receives null.
        http.StartCoroutine(http.NetGetTextureCor("http://127.0.0.1:" + Play.FreePort() + "/none.bmp", texture => failed = texture == null));
        Assert.True(Play.Until(() => image != null && failed));
        Assert.Equal("3x2", image.width + "x" + image.height);
    }

    [Fact]
    public void NetworkWatchFollowsTheReachability()
    {
        HttpWork http = new GameObject().AddComponent<HttpWork>();
        Application.internetReachability = NetworkReachability.NotReachable;
        // Over two seconds of frames run before isConnect is read, giving the watch time to see
        // the change.
        Play.Frames(2.1f);
        Assert.False(http.isConnect);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Play.Frames(2.1f);
        Assert.True(http.isConnect);
    }

    [Fact]
    public void SigningRules()
    {
        using var server = Play.Server();
        HttpWork http = new GameObject().AddComponent<HttpWork>();
        // The keys come back sorted, whatever order they were passed in. Lists of different
        // lengths give null.
        Assert.Equal(new[] { "a", "b", "c" }, http.GetDictionaryString(new[] { "c", "a", "b" }, new[] { "3", "1", "2" }).Keys);
        Assert.Null(http.GetDictionaryString(new[] { "a" }, new string[0]));
        // This is the well-known MD5 digest of "abc", in uppercase hex.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HttpWork.UserMd5("abc"));

        StringWriter log = Play.Capture();
        bool answered = false;
        // Two keys with only one value must stop the request before it is sent.
        http.NetPost(WebURL.UpdateSelfData, null, null, new[] { "packagename", "amount" }, new[] { "p" }, text => answered = true);
        // Waiting one second without an answer shows that the callback is never called.
        Play.Until(() => answered, 1);
        Assert.False(answered);
        Assert.Contains("键值的数量不一致", log.ToString());
        Assert.DoesNotContain("POST", log.ToString());
    }

    /// <summary>
    /// This builds a minimal 24-bit bitmap: a 54-byte header followed by zeroed pixels, with each
    /// row padded to a multiple of 4 bytes. For 3x2, a row is (9+3)/4*4 = 12 bytes, so the file is
    /// 54+24 = 78 bytes.
    /// </summary>
    private static byte[] Bitmap(int width, int height)
    {
        int row = (width * 3 + 3) / 4 * 4;
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write((short)0x4D42);
        writer.Write(54 + row * height);
        writer.Write(0);
        writer.Write(54);
        writer.Write(40);
        writer.Write(width);
        writer.Write(height);
        writer.Write((short)1);
        writer.Write((short)24);
        // The remaining 24 header bytes are zeros, followed by the pixel rows.
        writer.Write(new byte[24 + row * height]);
        return stream.ToArray();
    }
}
