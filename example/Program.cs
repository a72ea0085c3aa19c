// The engine's part, done by a small host (not Unity): it builds the Logo and Game scenes in code
// (the scene files are not written), runs the frames in real time, clicks the buttons named on
// standard input and prints the screen: each active Text and each Image that shows a sprite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public const float FrameTime = 1f / 60;
    private static string loadedScene;

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Click(line.Trim()))
                Console.WriteLine(Screen());
        }
        Application.Quit();
    }

    /// <summary>Loads the Logo scene and runs until the Game scene has been up for a second.</summary>
    public static void Start()
    {
        AddScenes();
        loadedScene = null;
        SceneManager.LoadScene("Logo");
        while (loadedScene != "Game")
            Run(FrameTime);
        Run(1);
    }

    public static void Run(float seconds)
    {
        for (float time = 0; time < seconds; time += FrameTime)
        {
            Application.RunFrame(FrameTime);
            Thread.Sleep(16);
        }
    }

    /// <summary>Taps the active button of that name and runs a second; false when there is none.</summary>
    public static bool Click(string buttonName)
    {
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == buttonName);
        if (!button)
        {
            Console.WriteLine("No button " + buttonName + " on the screen");
            return false;
        }
        Console.WriteLine("Click " + buttonName);
        button.onClick.Invoke();
        Run(1);
        return true;
    }

    /// <summary>What the canvases show, in hierarchy order.</summary>
    public static string Screen()
    {
        var lines = new List<string> { "---- screen ----" };
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
        {
            foreach (Component component in canvas.GetComponentsInChildren<Component>())
            {
                if (component is Text text)
                    lines.Add(text.name + ": " + text.text);
                else if (component is Image image && image.sprite)
                    lines.Add(image.name + ": " + image.sprite.name);
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    public static void AddScenes()
    {
        AddScene("Logo", BuildLogo);
        AddScene("Game", BuildGame);
    }

    private static void AddScene(string sceneName, Action build)
    {
        SceneManager.AddScene(sceneName, () =>
        {
            Console.WriteLine("Scene loaded: " + sceneName);
            loadedScene = sceneName;
            build();
        });
    }

    private static void BuildLogo()
    {
        Add<LogoScene>("LogoScene", null);
        Add<HttpWork>("HttpWork", null);
        Add<UserDataMgr>("UserDataMgr", null);
    }

    private static void BuildGame()
    {
        Add<MenuController>("MenuController", null).rankSprite = new[]
        {
            new Sprite { name = "rank1" }, new Sprite { name = "rank2" }, new Sprite { name = "rank3" }
        };
        Canvas canvas = Add<Canvas>("MainCanvas", null);
        Transform ui = canvas.transform;
        MainCanvas main = canvas.gameObject.AddComponent<MainCanvas>();
        Add<RawImage>("Bg", ui).gameObject.AddComponent<BgMove>();
        main.btn_MyInfo = Add<Button>("btn_MyInfo", ui);
        main.btn_Rank = Add<Button>("btn_Rank", ui);
        Add<Button>("btn_Private", ui).onClick.AddListener(main.ShowPrivatePanel);
        main.myInfo = Make("myInfo", ui);
        main.txt_ID = Add<Text>("txt_ID", main.myInfo.transform);
        main.myInfo.SetActive(false);

        PrivatePanel privatePanel = Add<PrivatePanel>("PrivatePanel", ui);
        Add<Text>("txt_Private", privatePanel.transform).text = "Privacy policy: the game keeps your device's id and your best score for the leaderboard.";
        Add<Button>("btn_ClosePrivate", privatePanel.transform).onClick.AddListener(privatePanel.ClosePrivatePanel);
        main.PrivatePanel = privatePanel.gameObject;
        main.PrivatePanel.SetActive(false);

        RankPanel rankPanel = Add<RankPanel>("RankPanel", ui);
        rankPanel.btn_close = Add<Button>("btn_close", rankPanel.transform);
        rankPanel.Content = Make("Content", rankPanel.transform).transform;
        rankPanel.selfItem = Row("selfItem", rankPanel.transform);
        // A prefab is an asset, not on a canvas: it shows nothing until instantiated under one.
        rankPanel.RankItemPrefab = Row("RankItemPrefab", null).gameObject;
        main.RankPanel = rankPanel.gameObject;
        main.RankPanel.SetActive(false);

        Add<CameraController>("Main Camera", null).target = Make("Player", null).transform;
    }

    private static RankItem Row(string name, Transform parent)
    {
        RankItem item = Add<RankItem>(name, parent);
        item.img_Rank = Add<Image>("img_Rank", item.transform);
        item.txt_Rank = Add<Text>("txt_Rank", item.transform);
        item.txt_ID = Add<Text>("txt_ID", item.transform);
        item.txt_Score = Add<Text>("txt_Score", item.transform);
        return item;
    }

    private static GameObject Make(string name, Transform parent)
    {
        var gameObject = new GameObject { name = name };
        gameObject.transform.parent = parent;
        return gameObject;
    }

    private static T Add<T>(string name, Transform parent) where T : Component => Make(name, parent).AddComponent<T>();
}
