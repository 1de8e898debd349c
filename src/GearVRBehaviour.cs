/*
 * Runs startup. If a DownloadSpeedTest exists in the scene, shows an intro object and runs the
 * test; on DoneEvent it hides the intro and starts the video with overlays, and on ErrorEvent it
 * shows an error message instead. Without a speed test the video starts immediately. The
 * MediaPlayer and DownloadSpeedTest are looked up once in Start, and startFlow relies on those
 * lookups.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TBE;
using RenderHeads.Media.AVProVideo;
using UnityEngine.Events;

public class GearVRBehaviour : MonoBehaviour
{
    public GameObject IntroWhileSpeedTesting;
    public GameObject SpeedTestErrorMessage;
    public TimelineBehaviour overlays;
    public float IntroDisplayTime = 4; // seconds
    DownloadSpeedTest speedTest;
    float introTimer;
    MediaPlayer mp;

    void Start()
    {
        mp = FindObjectOfType<MediaPlayer>();
        overlays.VrTimeline = true;
        speedTest = FindObjectOfType<DownloadSpeedTest>();

        startFlow();
    }
    public void startFlow()
    {
        if(speedTest == null)
        {
            startVideo();
            return ;
        }

        // show intro
        IntroWhileSpeedTesting.SetActive(true);
        SpeedTestErrorMessage.SetActive(false);
        introTimer = Time.time;

        // Each startFlow call adds these handlers again, so calling it repeatedly makes each event
        // run its handler more than once.
        speedTest.ErrorEvent.AddListener(SpeedTestError);
        speedTest.DoneEvent.AddListener(SpeedChoiceMenu);

        speedTest.doSpeedTest();
    }
    void startVideo()
    {
        overlays.gameObject.SetActive(true);
        mp.Control.Play();
    }
    void SpeedTestError()
    {
        Debug.Log("Triggered Speed Test Error");
        IntroWhileSpeedTesting.SetActive(false);
        SpeedTestErrorMessage.SetActive(true);

    }
    /// <summary>
    /// Checks every 0.1 s until the given seconds have passed since startTime, so activation can
    /// lag by up to about 0.1 s.
    /// </summary>
    IEnumerator activateAfterDelay(GameObject o, float startTime, float seconds)
    {
        while(Time.time - startTime < seconds)
            yield return new WaitForSeconds(0.1f);
        o.SetActive(true);
    }

    IEnumerator deactivateAfterDelay(GameObject o, float startTime, float seconds)
    {
        while(Time.time - startTime < seconds)
            yield return new WaitForSeconds(0.1f);
        o.SetActive(false);
    }

    void SpeedChoiceMenu()
    {
        Debug.Log("Triggered Speed Test Done");
        IntroWhileSpeedTesting.SetActive(false);
        SpeedTestErrorMessage.SetActive(false);

        startVideo();
    }
}
