// The Gear VR app's jobs, through scenes 1 and 2 as the example builds them.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TBE;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests drive scenes 1 and 2 through AppTest's local server, temporary folder and frame
/// stepping, and check the results against object names and the captured output.
/// </summary>
public class GearVrTests : AppTest
{
    /// <summary>
    /// Unlike LoadPhone, which waits for a pause, this expects scene 1 to start playing with no
    /// menu click, within Until's limit of 600 frames.
    /// </summary>
    void PlayGearVr()
    {
        ServeVideos();
        EngineLoop.Load(1);
        Until(() => Player.IsPlaying());
    }

    [Fact]
    public void GearVrShowsTheIntroWhileTestingThenPlaysWithTheOverlays()
    {
        ServeVideos();
        EngineLoop.Load(1);
        // One frame, since 1/60 × 60 rounds to 1, so the first checks see the state before the
        // speed test has finished.
        Run(1 / 60f);
        Assert.True(Named("Intro").activeSelf);
        Assert.False(Named("Timelines").activeSelf);
        Until(() => Player.IsPlaying());
        Assert.False(Named("Intro").activeSelf || Named("Speed Test Error").activeSelf);
        Assert.True(Named("Timelines").activeSelf && Find<TimelineBehaviour>().VrTimeline);
    }

    [Fact]
    public void APressShowsTheTimelineFacingTheCameraAndItHidesAfterTheTimeout()
    {
        PlayGearVr();
        // The look has a pitch of 20 and a yaw of 90, yet the pivot is expected at 0, 90, 0: only
        // the yaw is kept.
        Type("look 20 90 0", "tap");
        Assert.True(Named("Timeline VR").activeSelf && Named("Reticle").activeSelf);
        AssertAngles(Named("Timeline Pivot").transform, 0, 90, 0);
        // 3.1 s is 186 frames, just past a three-second timeout.
        Run(3.1f);
        Assert.False(Named("Timeline VR").activeSelf || Named("Reticle").activeSelf);
    }

    [Fact]
    public void RepeatPressesLeaveTheTimelineInPlaceAndRestartTheHideTimer()
    {
        PlayGearVr();
        Type("look 0 90 0", "tap");
        Run(2);
        // Second press at 2 s with yaw 45: the pivot keeps its yaw of 90. At 4 s it still shows,
        // though that is past 3 s from the first press. It is hidden at 5.1 s, 3.1 s after this
        // press.
        Type("look 0 45 0", "tap");
        AssertAngles(Named("Timeline Pivot").transform, 0, 90, 0);
        Run(2);
        Assert.True(Named("Timeline VR").activeSelf);
        Run(1.1f);
        Assert.False(Named("Timeline VR").activeSelf);
    }

    [Fact]
    public void Fire1ShowsTheTimeline()
    {
        // No videos are served: the button only needs the loaded scene.
        EngineLoop.Load(1);
        Run(1 / 60f);
        // The button stays held from here on; unlike a tap, it leaves the reticle hidden.
        Input.buttons.Add("Fire1");
        Run(1 / 60f);
        Assert.True(Named("Timeline VR").activeSelf);
        Assert.False(Named("Reticle").activeSelf);
    }

    [Fact]
    public void TheObbVideoAndItsSpatialAudioAreExtractedAndPlayInStep()
    {
        var obb = Path.Combine(folder, "main.obb");
        MakeObb(obb, "video.mp4", "audio.tbe");
        Application.streamingAssetsPath = "jar:file://" + obb + "!/assets";
        EngineLoop.Load(2);
        Until(() => Player.IsPlaying());
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "video.mp4")));
        Run(1.5f);
        var audioTime = Find<SpatDecoderFile>().getElapsedTimeInMs();
        Assert.True(audioTime > 1000);
        // After 1.5 s the audio clock is past 1000 ms and within 20 ms of the video clock.
        Assert.InRange(audioTime - Player.GetCurrentTimeMs(), -20, 20);
    }

    [Fact]
    public void AfterAnErrorTheArchivePathsAreTriedUntilOnePlays()
    {
        // A real absolute folder named after this test's unique identifier; finally deletes it so
        // no later test finds an archive there.
        var obbFolder = "/storage/emulated/0/Android/obb/" + Application.identifier;
        Directory.CreateDirectory(obbFolder);
        try
        {
            MakeObb(obbFolder + "/main.1." + Application.identifier + ".obb", "video.mp4");
            EngineLoop.Load(2);
            Until(() => Player.IsPlaying());
            Assert.False(Named("OBB Error").activeSelf);
        }
        finally
        {
            Directory.Delete(obbFolder, true);
        }
    }

    [Fact]
    public void WhenNoArchiveExistsEachPathIsTriedOnceAndThePanelSaysSo()
    {
        EngineLoop.Load(2);
        Until(() => Named("OBB Error").activeSelf);
        Assert.Equal("Unable to load video: Archive not found on device", Named("OBB Error Message").GetComponent<UnityEngine.UI.Text>().text);
        // Each path checked is logged as "File <path> exists: False"; eight matches that are also
        // eight distinct paths means each was tried exactly once.
        var tried = Regex.Matches(output.ToString(), @"File (\S+) exists: False").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(8, tried.Distinct().Count());
        Assert.Equal(8, tried.Count);
    }
}
