/*
 * Drives whole scenes through the host's frame loop and button clicks and checks the text dump
 * that Host.Screen returns after each step, or reads components found with FindObjectsOfType. Some
 * tests first sign devices in against a fresh loopback server, so leaderboard contents depend on
 * the IDs and best scores that server holds. Other tests load the Game scene, or build bare
 * objects, and advance frames by fixed steps so that movement can be checked against worked
 * numbers.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests : World
{
    /// <summary>
    /// The dump always starts with the header line, so calling this with no lines gives the empty
    /// screen, meaning no panel is open.
    /// </summary>
    private static string Screen(params string[] lines) => string.Join("\n", new[] { "---- screen ----" }.Concat(lines));

    [Fact]
    public void LeaderboardShowsARowPerPlayerAndTheOwnRow()
    {
        using var server = Play.Server();
        Play.Device("own-device", 150);
        Host.Start();
        Host.Click("btn_Rank");
        string id = UserDataMgr.Instance.ID;
        // The own ID is shown masked: its first three characters, three stars, then everything
        // from index 5 on. An eight-digit ID 12345678 becomes ID:123***678.
        string own = "txt_ID: ID:" + id.Substring(0, 3) + "***" + id.Substring(5);
        // Only this device has uploaded, so it is rank 1. Its row appears once in the list and
        // once more as the own row under it.
        Assert.Equal(Screen("img_Rank: rank1", own, "txt_Score: 150", "img_Rank: rank1", own, "txt_Score: 150"), Host.Screen());

        Host.Click("btn_close");
        // The loop ends with own-device, so after it the current ID is the own one again and the
        // masked own string built earlier still applies.
        foreach (var (device, best) in new[] { ("device-1", 300), ("device-2", 200), ("device-3", 160), ("own-device", 150) })
        {
            Play.Device(device, best);
            string before = UserDataMgr.Instance.ID;
            UserDataMgr.Instance.SelfLoginToServer(device);
            // The new ID is set just before the saved best is read for the upload.
            Assert.True(Play.Until(() => UserDataMgr.Instance.ID != before));
        }
        Host.Click("btn_Rank");
        // The top three rows carry rank images, and the fourth shows its rank as text. The other
        // players' IDs are matched only by the masked digit pattern, because the server assigns
        // them.
        Assert.Matches(new Regex(@"^---- screen ----
img_Rank: rank1
txt_ID: ID:\d{3}\*\*\*\d{3}
txt_Score: 300
img_Rank: rank2
txt_ID: ID:\d{3}\*\*\*\d{3}
txt_Score: 200
img_Rank: rank3
txt_ID: ID:\d{3}\*\*\*\d{3}
txt_Score: 160
" + Regex.Escape("txt_Rank: 4\n" + own + "\ntxt_Score: 150\ntxt_Rank: 4\n" + own + "\ntxt_Score: 150") + "$"), Host.Screen());

        Host.Click("btn_close");
        // Closing the panel returns to the empty screen.
        Assert.Equal(Screen(), Host.Screen());
    }

    [Fact]
    public void LeaderboardOpensEmptyWhenSignInFailed()
    {
        using var server = Play.Server();
        // An empty device ID makes sign-in fail, so the leaderboard has no data to show.
        Play.Device("", 0);
        Host.Start();
        // Capture starts before the click so that the toast written during it is caught.
        var log = Play.Capture();
        Host.Click("btn_Rank");
        Assert.Contains("Toast: 网络错误", log.ToString());
        // The panel still opens, with the rank, ID and score fields left blank.
        Assert.Equal(Screen("txt_Rank: ", "txt_ID: ", "txt_Score: "), Host.Screen());
    }

    [Fact]
    public void MyInfoTogglesThePlayerId()
    {
        using var server = Play.Server();
        Play.Device("info-device", 10);
        Host.Start();
        Host.Click("btn_MyInfo");
        Assert.Equal(Screen("txt_ID: ID:" + UserDataMgr.Instance.ID), Host.Screen());
        // A second click on the same button hides the ID again.
        Host.Click("btn_MyInfo");
        Assert.Equal(Screen(), Host.Screen());
    }

    [Fact]
    public void PrivacyPanelOpensAndCloses()
    {
        using var server = Play.Server();
        Host.Start();
        Host.Click("btn_Private");
        Assert.Contains("txt_Private: Privacy policy", Host.Screen());
        Host.Click("btn_ClosePrivate");
        Assert.Equal(Screen(), Host.Screen());
    }

    /// <summary>
    /// The scene is built at the end of the frame, so one frame must run before its objects exist.
    /// </summary>
    private static void LoadGame()
    {
        Host.AddScenes();
        SceneManager.LoadScene("Game");
        Application.RunFrame(0.05f);
    }

    [Fact]
    public void BackgroundScrollsAFifthOfItsWidthASecond()
    {
        LoadGame();
        Play.Frames(2);
        // Forty frames of 0.05 s add up to 2 s, and at a fifth of the width per second the offset
        // is 0.4. It is compared to three decimal places.
        Assert.Equal(0.4f, Object.FindObjectsOfType<RawImage>().Single().uvRect.x, 3);
    }

    [Fact]
    public void CameraEasesTowardItsTargetAndKeepsItsDepth()
    {
        LoadGame();
        CameraController camera = Object.FindObjectsOfType<CameraController>().Single();
        camera.transform.position = new Vector3(0, 0, -10);
        camera.target.position = new Vector3(10, 4, 0);
        Application.RunFrame(0.1f);
        // After one 0.1 s frame the camera has covered half the x and y distance, from (0,0) to
        // (5,2). Its z stays at -10 rather than moving toward the target's 0.
        Assert.Equal(new Vector3(5, 2, -10), camera.transform.position);

        var log = Play.Capture();
        camera.target = null;
        Application.RunFrame(0.1f);
        Assert.Contains("Please Assign all the variables", log.ToString());
    }

    [Fact]
    public void SegmentMarkersAnswerTheirPositions()
    {
        ChallengeInfo segment = new GameObject().AddComponent<ChallengeInfo>();
        segment.transform.position = new Vector3(1, 2, 0);
        // Before endPos is assigned, GetEndPos answers zero.
        Assert.Equal(Vector3.zero, segment.GetEndPos());
        segment.endPos = new GameObject().transform;
        segment.endPos.position = new Vector3(5, 2, 0);
        // One frame runs before the start position is read.
        Application.RunFrame(0.05f);
        Assert.Equal(new Vector3(1, 2, 0), segment.GetStartPos());
        Assert.Equal(new Vector3(5, 2, 0), segment.GetEndPos());
    }

    /// <summary>
    /// This receives the Over message by name, which is why a private method is enough.
    /// </summary>
    private class Runner : MonoBehaviour
    {
        public bool over;

        private void Over() => over = true;
    }

    [Fact]
    public void TriggerEntrySendsOverToTheRoot()
    {
        Runner runner = new GameObject().AddComponent<Runner>();
        var sensor = new GameObject();
        sensor.transform.parent = runner.transform;
        // The physics engine's trigger message.
        sensor.AddComponent<CollisionSensor>().SendMessage("OnTriggerEnter2D", SendMessageOptions.RequireReceiver);
        // The sensor sits on a child object, yet Over reaches the runner at the root.
        Assert.True(runner.over);
    }

    /// <summary>
    /// An empty subclass is enough to check that the generic singleton hands out one shared
    /// instance.
    /// </summary>
    private class Registry : Singleton<Registry>
    {
    }

    [Fact]
    public void SingletonsKeepOneInstance()
    {
        Assert.Same(Registry.instance, Registry.instance);
        MenuController first = new GameObject().AddComponent<MenuController>();
        MenuController second = new GameObject().AddComponent<MenuController>();
        // The duplicate is removed during the frame. A destroyed object then tests false, which
        // the last assertion checks.
        Application.RunFrame(0.05f);
        Assert.Same(first, MenuController.Instance);
        Assert.True(first);
        Assert.False(second);
    }
}
