// Test helpers: a content server on 127.0.0.1, a temporary folder, and the example's scenes run frame by
// frame, with typed lines as the program takes them. What the app prints is captured in output.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class AppTest : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly TextWriter console = Console.Out;
    /// <summary>What the content server serves, by path; anything else is not found.</summary>
    protected readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
    /// <summary>While set, the server holds back its answers.</summary>
    protected volatile bool hold;
    protected readonly string root, folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter output = new StringWriter();

    protected AppTest()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(root);
        listener.Start();
        Task.Run(Serve);
        var speedTest = new DownloadSpeedTest();
        files[speedTest.testImage] = new byte[speedTest.testImageSize];

        Console.SetOut(TextWriter.Synchronized(output));
        EngineLoop.Reset();
        Scenes.Register();
        Scenes.servers = new[] { root };
        Application.identifier = "com.example.test" + Guid.NewGuid().ToString("N");
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
        Application.streamingAssetsPath = Path.Combine(folder, "assets");
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            while (hold)
                await Task.Delay(10);
            if (files.TryGetValue(context.Request.Url.AbsolutePath.Substring(1), out var body))
                await context.Response.OutputStream.WriteAsync(body);
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        hold = false;
        listener.Close();
        Console.SetOut(console);
        Directory.Delete(folder, true);
    }

    protected static MediaPlayer Player => Find<MediaPlayer>();

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static GameObject Named(string name) => EngineLoop.objects.First(o => o.name == name);

    protected static void Type(params string[] lines) => Array.ForEach(lines, Program.Type);

    /// <summary>Frames of game time, as fast as they run.</summary>
    protected static void Run(float seconds)
    {
        for (int frames = (int)Math.Round(seconds * 60); frames > 0; frames--)
            EngineLoop.Step(1 / 60f);
    }

    /// <summary>Frames at 60 a second in real time, as the program's wait runs them, until done.</summary>
    protected void Until(Func<bool> done)
    {
        for (int frames = 0; !done(); frames++)
        {
            Assert.True(frames < 600, "timed out: " + output);
            EngineLoop.Step(1 / 60f);
            Thread.Sleep(16);
        }
    }

    /// <summary>Every format, since the speed that the test measures decides which one plays.</summary>
    protected void ServeVideos()
    {
        foreach (var video in new[] { "video_high.mp4", "video_medium.mp4", "video_low.mp4" })
            files[video] = new byte[1];
    }

    /// <summary>Scene 0 once the speed test is done and the video is ready.</summary>
    protected void LoadPhone()
    {
        ServeVideos();
        EngineLoop.Load(0);
        Until(() => Player.IsPaused());
    }

    protected void PlayPhone(string start, string orientation = "LandscapeLeft")
    {
        LoadPhone();
        Type("click MenuFlowHandler." + start);
        Run(0.5f);
        Type("orientation " + orientation);
        Run(0.5f);
    }

    protected static void MakeObb(string path, params string[] assets)
    {
        using (var obb = ZipFile.Open(path, ZipArchiveMode.Create))
            foreach (var asset in assets)
                using (var entry = obb.CreateEntry("assets/" + asset).Open())
                    entry.WriteByte(0);
    }

    protected static void AssertAngles(Transform transform, float x, float y, float z)
    {
        var angles = transform.eulerAngles;
        Assert.Equal((x, y, z), (MathF.Round(angles.x) % 360, MathF.Round(angles.y) % 360, MathF.Round(angles.z) % 360));
    }
}
