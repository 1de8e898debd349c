// The phone app's jobs, through scene 0 as the example builds it.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

/// <summary>
/// These tests drive scene 0, mostly through PlayPhone and LoadPhone, and check the objects,
/// PlayerPrefs and the captured output.
/// </summary>
public class PhoneTests : AppTest
{
    [Fact]
    public void TheSpeedTestStoresTheServerThatAnsweredAndRaisesDone()
    {
        // Nothing is served under missing/, so the first server answers 404 and the stored root
        // must be the second.
        Scenes.servers = new[] { root + "missing/", root };
        EngineLoop.Load(0);
        bool done = false;
        Find<DownloadSpeedTest>().DoneEvent.AddListener(() => done = true);
        Until(() => done);
        Assert.Equal(root, PlayerPrefs.GetString("StreamingServerRoot"));
        Assert.True(PlayerPrefs.GetFloat("StreamingSpeed") > 0);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void WhenNoServerSendsTheRightSizeTheErrorPanelShows(int scene)
    {
        // Ten bytes instead of testImageSize, so the size check fails on the one server that
        // answers; the theory runs this in scenes 0 and 1.
        files[new DownloadSpeedTest().testImage] = new byte[10];
        Scenes.servers = new[] { root, root + "missing/" };
        EngineLoop.Load(scene);
        bool failed = false;
        Find<DownloadSpeedTest>().ErrorEvent.AddListener(() => failed = true);
        Until(() => failed);
        Assert.False(PlayerPrefs.HasKey("StreamingServerRoot"));
        Assert.True(Named("Speed Test Error").activeSelf);
        Assert.False(Named("Intro").activeSelf);
    }

    [Fact]
    public void TheMenuShowsTheIntroWhileTestingThenTheChoiceOfStarts()
    {
        EngineLoop.Load(0);
        // The speed test is finished here, yet the intro still shows. The menu appears only after
        // 4 s more, which is 240 frames.
        Until(() => !Find<DownloadSpeedTest>().enabled);
        Assert.True(Named("Intro").activeSelf);
        Assert.False(Named("Choice Menu").activeSelf);
        Run(4);
        Assert.False(Named("Intro").activeSelf);
        Assert.True(Named("Choice Menu").activeSelf);

        var orientation = Find<OrientationDetection>();
        // Each click runs within Type, with no frame stepped, and the asserts follow at once.
        Type("click MenuFlowHandler.StartCardboard");
        Assert.True(Named("Cardboard Start").activeSelf && orientation.enabled && orientation.vrMode);
        Assert.False(Named("Choice Menu").activeSelf);
        Type("click MenuFlowHandler.SelectionMenu");
        Assert.True(Named("Choice Menu").activeSelf);
        Assert.False(Named("Cardboard Start").activeSelf || orientation.enabled);
        Type("click MenuFlowHandler.StartNonVR");
        Assert.True(Named("Non-VR Start").activeSelf && orientation.enabled && Input.gyro.enabled);
        Assert.False(orientation.vrMode);
    }

    /// <summary>Scene 0 with a stored speed, its speed test left out.</summary>
    void LoadAtSpeed(float speed)
    {
        // The values are stored before Load so the scene finds them; the speed test object is
        // switched off right after Load, so no measurement replaces them.
        PlayerPrefs.SetString("StreamingServerRoot", root);
        PlayerPrefs.SetFloat("StreamingSpeed", speed);
        EngineLoop.Load(0);
        Find<DownloadSpeedTest>().gameObject.SetActive(false);
    }

    [Fact]
    public void AVideoThatFailsFallsBackALevelAndLaterLoadsStartThere()
    {
        // Only medium is served. A speed of 100 is expected to pick high, which 404s, so playback
        // ends on index 1 and UseFallback is stored as 1.
        files["video_medium.mp4"] = new byte[1];
        LoadAtSpeed(100);
        Until(() => Player.IsPlaying());
        Assert.Equal(1, Find<VideoContentHandler>().videoChoice);
        Assert.Equal(1, PlayerPrefs.GetInt("UseFallback"));

        // With high now served, the second load still starts at index 1 because the stored
        // fallback wins.
        files["video_high.mp4"] = new byte[1];
        LoadAtSpeed(100);
        Until(() => Player.IsPaused());
        Assert.Equal(1, Find<VideoContentHandler>().videoChoice);
    }

    [Fact]
    public void ASpeedAtAThresholdDoesNotQualifyAndEachErrorFallsBackToTheLowest()
    {
        // A speed of 20 does not reach the high format: with medium served, choice 1 is expected.
        files["video_medium.mp4"] = new byte[1];
        LoadAtSpeed(20);
        Until(() => Player.IsPaused());
        Assert.Equal(1, Find<VideoContentHandler>().videoChoice);

        // With nothing served, every format fails. The test waits for the stored fallback to reach
        // 2, then steps one second of frames, and expects the lowest index, 2.
        files.Clear();
        LoadAtSpeed(21);
        Until(() => PlayerPrefs.GetInt("UseFallback") == 2);
        Run(1);
        Assert.Equal(2, Find<VideoContentHandler>().videoChoice);
    }

    [Fact]
    public void LandscapePlaysInCardboardAndPortraitBringsTheMenuBack()
    {
        PlayPhone("StartCardboard");
        var orientation = Find<OrientationDetection>();
        Assert.False(Named("Cardboard Start").activeSelf);
        Assert.True(Player.IsPlaying() && XRDevice.isPresent && Named("Overlays VR").activeSelf && orientation.videoRenderer.enabled);
        Assert.Equal("cardboard", XRSettings.loadedDeviceName);
        Assert.Equal(OrientationDetection.mode.VR, orientation.playMode);

        // Portrait brings back the start panel, pauses the player and drops the headset.
        Type("orientation Portrait");
        Run(0.5f);
        Assert.True(Named("Cardboard Start").activeSelf && Player.IsPaused());
        Assert.False(XRDevice.isPresent || orientation.videoRenderer.enabled);
    }

    [Fact]
    public void AnotherLandscapeIsInvertedAndTheVideoMirrorsTheHeadsetsYaw()
    {
        PlayPhone("StartCardboard", "LandscapeRight");
        // A yaw of 30 in LandscapeRight gives the video a yaw of 330, which is 360 − 30.
        Type("look 0 30 0");
        Assert.Equal(OrientationDetection.mode.VR_inverted, Find<OrientationDetection>().playMode);
        AssertAngles(Named("Video").transform, 0, 330, 0);
    }

    [Fact]
    public void InMonoTheVideoTurnsWithTheCameraAQuarterTurnRolled()
    {
        PlayPhone("StartNonVR");
        // The reading has the sine and cosine of 15 degrees, a 30-degree turn about x; the video
        // is expected at 60, 0, 270, with 270 as the quarter-turn roll.
        Type("gyro 0.258819 0 0 0.9659258");
        Assert.Equal(OrientationDetection.mode.mono, Find<OrientationDetection>().playMode);
        AssertAngles(Named("Video").transform, 60, 0, 270);
    }

    [Fact]
    public void TheGyroTurnsTheRigWithoutAHeadsetAndTheMenuRestoresIt()
    {
        PlayPhone("StartNonVR");
        Type("gyro 0.258819 0 0 0.9659258");
        AssertAngles(Named("Camera Rig").transform, 60, 0, 0);
        // The menu click resets the rig to zero and turns the gyro off.
        Type("click MenuFlowHandler.SelectionMenu");
        AssertAngles(Named("Camera Rig").transform, 0, 0, 0);
        Assert.False(Input.gyro.enabled);
    }

    [Fact]
    public void TheGyroIsIgnoredWhileAHeadsetIsPresent()
    {
        PlayPhone("StartCardboard");
        // The gyro is switched on and turned, but with the cardboard headset present the rig stays
        // at zero.
        Type("click gyroView.enableGyro", "gyro 0.258819 0 0 0.9659258");
        AssertAngles(Named("Camera Rig").transform, 0, 0, 0);
    }

    [Fact]
    public void TheTimelineShowsTheTimesAndSeeksVideoAndAudioOnRelease()
    {
        PlayPhone("StartNonVR");
        Run(2);
        var timeline = Find<MediaPlayerTimeline>();
        Assert.Equal("00:00:02", timeline.currentTime.text);
        // The served clip reads as one minute long.
        Assert.Equal("00:01:00", timeline.totalTime.text);
        // The drag target is in milliseconds; after 0.5 s of frames both clocks are expected
        // between 30 and 31 seconds.
        Type("drag 30000");
        Run(0.5f);
        Assert.Equal("00:00:30", timeline.currentTime.text);
        Assert.InRange(Player.GetCurrentTimeMs(), 30000, 31000);
        Assert.InRange(Find<AudioSource>().time, 30, 31);
    }

    [Fact]
    public void AudioWaitsForTheVideoKeepsInStepAndResumesOnTheFirstFrameAfterASeek()
    {
        LoadPhone();
        var audio = Find<AudioSource>();
        Assert.False(audio.isPlaying);
        Type("click MenuFlowHandler.StartNonVR", "orientation LandscapeLeft");
        Run(0.5f);
        Assert.True(audio.isPlaying);
        // Moving the audio 5 s ahead must be corrected within one second of frames, to within 20
        // ms of the video.
        audio.time += 5;
        Run(1);
        Assert.InRange(audio.time * 1000 - Player.GetCurrentTimeMs(), -20, 20);

        // Right after the drag the audio is stopped and the player sits at exactly 30000 ms. One
        // frame later the audio plays again, and the assert checks 30 s to one decimal place.
        Type("drag 30000", "show");
        Assert.False(audio.isPlaying || Player.IsSeeking());
        Assert.Equal(30000, Player.GetCurrentTimeMs());
        Run(1 / 60f);
        Assert.True(audio.isPlaying);
        Assert.Equal(30, audio.time, 1);
    }

    /// <summary>
    /// No videos are served here, so callers decide what exists. The helper sets hold after the
    /// speed test has finished, so only the video request is held.
    /// </summary>
    void HoldTheVideo()
    {
        EngineLoop.Load(0);
        Until(() => !Find<DownloadSpeedTest>().enabled);
        hold = true;
        Until(() => Named("Buffering 2D").activeSelf);
    }

    [Fact]
    public void ATapShowsTheModesTimelineAndBufferingShowsItsIcon()
    {
        ServeVideos();
        HoldTheVideo();
        Type("tap");
        Assert.True(Named("Timeline 2D").activeSelf);
        Assert.False(Named("Timeline VR").activeSelf || Named("Buffering VR").activeSelf);
        // Releasing hold lets the video answer, so the icon goes and the player ends paused and
        // ready.
        hold = false;
        Until(() => !Named("Buffering 2D").activeSelf);
        Assert.True(Player.IsPaused());
    }

    [Fact]
    public void TheBufferingIconTurns400DegreesASecond()
    {
        HoldTheVideo();
        var icon = Named("Buffering 2D").transform;
        var start = icon.eulerAngles.z;
        Run(0.5f);
        // Half a second at 400 degrees a second is 200 degrees, taken mod 360 and compared to one
        // decimal place.
        Assert.Equal((start + 200) % 360, icon.eulerAngles.z, 1);
    }

    [Fact]
    public void TheFaderFadesOutToSolidToALevelAndBackInToHidden()
    {
        EngineLoop.Load(0);
        Run(0.1f);
        var overlay = Find<Fader>().GetComponent<Renderer>();
        Type("click Fader.FadeOut");
        Run(0.5f);
        Assert.Equal(1, overlay.material.color.a);
        // FadeTo 0.4 ends at an alpha of 0.6, compared to three places.
        Type("click Fader.FadeTo 0.4");
        Run(0.5f);
        Assert.Equal(0.6, overlay.material.color.a, 3);
        Type("click Fader.FadeIn");
        Run(0.5f);
        Assert.Equal(0, overlay.material.color.a);
        // Fully faded in, the overlay renderer is switched off, not only transparent.
        Assert.False(overlay.enabled);
    }

    [Fact]
    public void TheScreenDimsWhileSeeking()
    {
        PlayPhone("StartNonVR");
        var overlay = Find<Fader>().GetComponent<Renderer>();
        Type("drag 10000");
        Run(1);
        Assert.False(overlay.enabled);
        // This is checked with no frame in between: the dim comes on as soon as a seek starts.
        Type("drag 30000");
        Assert.True(overlay.enabled);
    }

    [Fact]
    public void ALevelChangeFadesToDarkThenLoadsTheScene()
    {
        EngineLoop.Load(0);
        Run(2.5f);
        // The material comes from the first scene and is still read after the load.
        var fade = Find<ScreenFadeControl>().fadeMaterial;
        Assert.Equal(0, fade.color.a);
        Type("click loadLevel.NextLevelButton 1");
        // 1.9 s after the click, scene 0 is still loaded with the fade nearly dark; by 2.1 s scene
        // 1 is loaded and the alpha is 1.
        Run(1.9f);
        Assert.Equal(0, EngineLoop.loadedScene);
        Assert.InRange(fade.color.a, 0.9, 1);
        Run(0.2f);
        Assert.Equal(1, EngineLoop.loadedScene);
        Assert.Equal(1, fade.color.a);
    }

    [Fact]
    public void WithoutAFadeTheLevelLoadsAtOnce()
    {
        EngineLoop.Load(0);
        Run(0.1f);
        Find<loadLevel>().fadeOut = false;
        Type("click loadLevel.NextLevelButton 2");
        // No frame is stepped: without the fade, the load happens inside the click.
        Assert.Equal(2, EngineLoop.loadedScene);
    }

    [Fact]
    public void SharingSendsTheImageAsAJpegWithTheTextOrTheTextAlone()
    {
        EngineLoop.Load(0);
        Type("click SocialShare.Share hello");
        var image = Path.Combine(Application.persistentDataPath, "shareImage.jpg");
        // FF D8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(image).Take(2));
        Assert.Contains("Share: hello\nShare file: " + image, output.ToString());

        Find<SocialShare>().shareImage = null;
        // Output is cleared so the second checks see only the second share.
        output.GetStringBuilder().Clear();
        Type("click SocialShare.Share bye");
        Assert.Contains("Share: bye", output.ToString());
        Assert.DoesNotContain("Share file", output.ToString());
    }
}
