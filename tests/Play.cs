using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine's world is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test ends the world it made, as quitting the game does.</summary>
public abstract class World : IDisposable
{
    private static readonly TextWriter stdout = Console.Out, stderr = Console.Error;

    public void Dispose()
    {
        Application.Quit();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Console.SetOut(stdout);
        Console.SetError(stderr);
    }
}

public static class Play
{
    private static readonly string prefs = Path.GetTempFileName();

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>A fresh server stand-in on loopback, with the game's addresses pointed at it.</summary>
    public static HttpListener Server()
    {
        string prefix = "http://127.0.0.1:" + FreePort() + "/";
        Environment.SetEnvironmentVariable("WEB_URL_MAP", "https://api.game.example/=" + prefix + " https://rank.game.example/=" + prefix);
        return GameServer.Program.Serve(prefix);
    }

    public static void Device(string androidId, int best)
    {
        Environment.SetEnvironmentVariable("ANDROID_ID", androidId);
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefs);
        File.WriteAllText(prefs, "Best=" + best + "\n");
    }

    /// <summary>The Logo scene's network objects wake, sign in and upload; then the leaderboard is fetched again.</summary>
    public static void SignIn(string androidId, int best)
    {
        Device(androidId, best);
        new GameObject().AddComponent<HttpWork>();
        new GameObject().AddComponent<UserDataMgr>();
        Assert.True(Until(() => UserDataMgr.Instance.self != null));
        Assert.True(Fetch());
    }

    public static bool Fetch()
    {
        bool? fetched = null;
        UserDataMgr.Instance.GetRankData(isSuccess => fetched = isSuccess);
        Assert.True(Until(() => fetched != null));
        return fetched.Value;
    }

    public static StringWriter Capture()
    {
        var log = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(log));
        Console.SetError(Console.Out);
        return log;
    }

    /// <summary>Runs frames in real time until done, false after the given seconds.</summary>
    public static bool Until(Func<bool> done, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Application.RunFrame(Host.FrameTime);
            Thread.Sleep(5);
        }
        return true;
    }

    /// <summary>Runs frames of a fixed length, as fast as they go.</summary>
    public static void Frames(float seconds, float deltaTime = 0.05f)
    {
        for (float time = 0; time < seconds - deltaTime / 2; time += deltaTime)
            Application.RunFrame(deltaTime);
    }
}
