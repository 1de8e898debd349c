// The host's part: what Unity's scenes would hold. Each builder makes one scene's objects from the scripts
// in src/ and wires their fields; EngineLoop loads them by build index.
using System;
using RenderHeads.Media.AVProVideo;
using TBE;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The content servers' roots: DownloadSpeedTest times them, and the video streams from the fastest.</summary>
    public static string[] servers = { "http://127.0.0.1:8000/" };
    /// <summary>The media's length in seconds, which the video and audio stand-ins report.</summary>
    public static float length = 60;

    /// <summary>
    /// An action's place in the array is its build index: 0 Phone, 1 GearVR, 2 GearVRObb. The
    /// --scene option and SceneManager.LoadScene choose from these.
    /// </summary>
    public static void Register() => EngineLoop.scenes = new Action[] { Phone, GearVR, GearVRObb };

    /// <summary>
    /// A panel is made inactive before any frame, so it sends no OnDisable, and its components get
    /// no Awake or Start until a script activates it.
    /// </summary>
    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Each component gets a new object of its own, named after its role; Show prints that name.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static void SpeedTest()
    {
        var speedTest = Add<DownloadSpeedTest>("Speed Test");
        // The same array object is handed over, so the speed test sees the servers chosen in
        // Program.
        speedTest.serverroot = servers;
        speedTest.TestOnCreation = false;
    }

    static MediaPlayer Video(bool startOnLoad)
    {
        var player = Add<MediaPlayer>("Video");
        // The length is given in milliseconds: the default 60 s gives 60000.
        player.durationMs = length * 1000;
        var content = player.gameObject.AddComponent<VideoContentHandler>();
        content.videoFormats = new[]
        {
            new VideoContentHandler.VideoChoiceThresholds(20, "video_high.mp4"),
            new VideoContentHandler.VideoChoiceThresholds(8, "video_medium.mp4"),
            new VideoContentHandler.VideoChoiceThresholds(0, "video_low.mp4"),
        };
        content.isStreaming = true;
        // Phone passes false here and GearVR passes true.
        content.startOnLoad = startOnLoad;
        // Phone hands this renderer to OrientationDetection as its videoRenderer.
        player.gameObject.AddComponent<MeshRenderer>();
        return player;
    }

    static TimelineBehaviour Timelines()
    {
        var timelines = Add<TimelineBehaviour>("Timelines");
        timelines.Timeline2D = Panel("Timeline 2D");
        timelines.TimelineVR = Panel("Timeline VR");
        timelines.buffering2D = Panel("Buffering 2D");
        timelines.bufferingVR = Panel("Buffering VR");
        foreach (var icon in new[] { timelines.buffering2D, timelines.bufferingVR })
        {
            // Adding a RectTransform replaces the icon's plain Transform, so transform on these
            // icons is a RectTransform.
            icon.AddComponent<RectTransform>();
            icon.AddComponent<rotateIcon>();
        }
        return timelines;
    }

    /// <summary>Scene 0, the phone app: the menu, Cardboard and gyro modes.</summary>
    public static void Phone()
    {
        SpeedTest();
        var menu = Add<MenuFlowHandler>("Menu");
        menu.IntroWhileSpeedTesting = Panel("Intro");
        menu.SpeedTestErrorMessage = Panel("Speed Test Error");
        menu.ChoiceMenu = Panel("Choice Menu");
        menu.CardboardStart = Panel("Cardboard Start");
        menu.NonVRStart = Panel("Non-VR Start");
        var orientation = menu.gameObject.AddComponent<OrientationDetection>();
        // While disabled, it still gets Awake at the first frame but no OnEnable, Start or Update
        // until a script enables it.
        orientation.enabled = false;

        var rig = Add<gyroView>("Camera Rig");
        var camera = Add<Camera>("Main Camera").gameObject;
        // The camera's local rotation, which the "look" command sets, is relative to this rig.
        camera.transform.parent = rig.transform;
        // Alpha 1 is a dark screen. ScreenFader starts with fadeIn set and a fadeTime of 2 s, so
        // it lowers alpha by 1/120 each frame and the screen clears after 120 frames.
        camera.AddComponent<ScreenFadeControl>().fadeMaterial = new Material { color = new Color(0, 0, 0, 1) };
        camera.AddComponent<ScreenFader>();

        var player = Video(false);
        var video = player.gameObject;
        video.AddComponent<CameraTransformModes>().orientationDetection = orientation;
        var audio = video.AddComponent<AudioSource>();
        // The clip holds one sample per channel every 1/48000 s: 60 s gives 2,880,000 samples, in
        // 2 channels.
        audio.clip = AudioClip.Create("Audio", (int)(length * 48000), 2, 48000, false);
        var audioPlayback = video.AddComponent<SyncedAudioPlayback>();
        audioPlayback.mediaPlayer = player;
        audioPlayback.audioSource = audio;
        audioPlayback.syncFrequency = 1;
        var seekFader = video.AddComponent<SeekFader>();
        seekFader.mediaPlayer = player;
        seekFader.fadeLevel = 0.3f;
        // The seek overlay is an object of its own, and a MeshRenderer is added to it below.
        seekFader.fader = Add<Fader>("Seek Overlay");
        seekFader.fader.fadeTime = 0.5f;
        seekFader.fader.fadeColour = new Color(0, 0, 0, 1);
        seekFader.fader.gameObject.AddComponent<MeshRenderer>();

        // Timelines() builds the four overlay panels and hands back their TimelineBehaviour.
        orientation.overlays = Timelines();
        orientation.Overlays2D = Panel("Overlays 2D");
        orientation.OverlaysVR = Panel("Overlays VR");
        orientation.videoRenderer = video.GetComponent<MeshRenderer>();
        var timeline = Add<MediaPlayerTimeline>("Timeline Controls");
        timeline.currentTime = Add<Text>("Current Time");
        timeline.totalTime = Add<Text>("Total Time");
        timeline.videoPosition = Add<Slider>("Position");
        // The timeline is given the same SyncedAudioPlayback that is wired to the player and the
        // audio source above.
        timeline.audioPlayback = audioPlayback;

        Add<SocialShare>("Share").shareImage = new Texture2D(256, 128) { name = "Share Image" };
        Add<loadLevel>("Level Loader");
    }

    /// <summary>Scene 1, the Gear VR app: it plays once the speed test is done.</summary>
    public static void GearVR()
    {
        // This is the same speed test as in scene 0.
        SpeedTest();
        var flow = Add<GearVRBehaviour>("Gear VR");
        flow.IntroWhileSpeedTesting = Panel("Intro");
        flow.SpeedTestErrorMessage = Panel("Speed Test Error");
        flow.overlays = Timelines();
        // The timelines object is deactivated before any frame, so TimelineBehaviour gets no Awake
        // until something activates it.
        flow.overlays.gameObject.SetActive(false);
        Video(true);

        var timeline = flow.overlays.TimelineVR;
        // The VR timeline panel hangs under a pivot object of its own.
        timeline.transform.parent = new GameObject("Timeline Pivot").transform;
        var activate = Add<GearVRTimelineActivate>("Timeline Activation");
        activate.reticle = Panel("Reticle");
        activate.VRTimeline = timeline;
        // TimelinePosition is added to the VR timeline panel, which the activation script also
        // holds.
        activate.timelinePosition = timeline.AddComponent<TimelinePosition>();
        activate.hideTimeout = 3;
        // The activator and the activation script are given the same panel.
        Add<GearVRTimelineActivator>("Timeline Activator").timeline = timeline;
        Add<Camera>("Main Camera");
        Add<OvrAvatarTouchController>("Controller");
    }

    /// <summary>Scene 2, the Gear VR app playing video and spatial audio from the OBB.</summary>
    public static void GearVRObb()
    {
        // This scene has no speed test and no VideoContentHandler; its player is built directly.
        var player = Add<MediaPlayer>("Video");
        player.durationMs = length * 1000;
        var video = player.gameObject;
        // ExtractObbVideo and PlayOBBFile are given the same file name.
        video.AddComponent<ExtractObbVideo>().videoPath = "video.mp4";
        var obb = video.AddComponent<PlayOBBFile>();
        obb.buildVersion = 1;
        obb.videoName = "video.mp4";
        obb.errorMessage = Panel("OBB Error");
        obb.message = Add<Text>("OBB Error Message");
        var decoder = video.AddComponent<SpatDecoderFile>();
        decoder.file = "audio.tbe";
        // Like the video's, the decoder's duration comes from length.
        decoder.durationMs = length * 1000;
        var audioPlayback = video.AddComponent<SyncedAudioPlayback>();
        audioPlayback.mediaPlayer = player;
        audioPlayback.syncFrequency = 1;
        Add<Camera>("Main Camera");
    }
}
