/*
 * Times a download of one known image from every server in serverroot in parallel, picks the
 * server that finished fastest, and stores its root URL and a megabits-per-second figure in
 * PlayerPrefs. doSpeedTest resets the per-server arrays and a pending counter, then starts one
 * DownloadTest coroutine per server plus SetFastest. SetFastest polls the counter until every
 * download has reported. Each DownloadTest writes only its own slot of downloadTime, so
 * findFastest can compare them once the counter reaches zero. Listeners learn the outcome through
 * DoneEvent or ErrorEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TBE;
using UnityEngine.Events;
using System;

public class DownloadSpeedTest : MonoBehaviour
{
    public string testImage = "Scenes/Scene1+-+Welcome+to+Campus/Scene01_Poster.jpg"; //realitive to the serverroot
    /// <summary>
    /// A response counts as a success only when its byte count equals this value exactly, so it
    /// must match the file on every server.
    /// </summary>
    public int testImageSize = 543292; // exact bytes
    public string[] serverroot = { "http://content.example/campus360content/AppAssets/" };   // server list to test
    public string StreamingServerRoot = "detecting...";
    public bool forceRetest = true;
    public bool TestOnCreation = true;

    float[] downloadStart;
    /// <summary>
    /// Elapsed seconds per server, so smaller is faster. Failures hold float.MaxValue.
    /// </summary>
    float[] downloadTime;
    /// <summary>
    /// Pending downloads: each DownloadTest decrements it exactly once, whether it succeeds or
    /// fails, and SetFastest waits for it to reach zero.
    /// </summary>
    int downloading;

    public UnityEvent ErrorEvent;
    public UnityEvent DoneEvent;

    void Start()
    {
        if(TestOnCreation) doSpeedTest();
    }

    public void doSpeedTest()
    {
        // findFastest reads downloadTime[0], so at least one server is required.
        if(serverroot.Length < 1)
            throw new UnityException("Not enough server or speed threshold info!");

        if(ErrorEvent == null)
            ErrorEvent = new UnityEvent();
        
        if(DoneEvent == null)
            DoneEvent = new UnityEvent();
        
        downloadTime = new float[serverroot.Length];
        downloadStart = new float[serverroot.Length];
        
        downloading = serverroot.Length; // number of threads to wait for
        
        if(forceRetest)
        {
            PlayerPrefs.DeleteKey("StreamingServerRoot");
            PlayerPrefs.DeleteKey("StreamingSpeed");
        }
        else if(PlayerPrefs.HasKey("StreamingServerRoot") && PlayerPrefs.HasKey("StreamingSpeed"))
        {
            this.enabled = false;
        }

        for(int i = 0; i < serverroot.Length; i++)
            StartCoroutine(DownloadTest(i));

        StartCoroutine(SetFastest());
    }

    IEnumerator DownloadTest(int i)
    {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

        downloadStart[i] = Time.realtimeSinceStartup;
        // The current UTC time in the query string makes each request URL distinct, so a cache
        // along the way does not serve an earlier copy.
        WWW www = new WWW(serverroot[i] + testImage + "?dontcache=" + (DateTime.UtcNow.ToString()));
        yield return www;
        Destroy(tex);

        if(string.IsNullOrEmpty(www.error) && www.bytesDownloaded == testImageSize)
        {
            downloadTime[i] = Time.realtimeSinceStartup - downloadStart[i];
            Debug.Log("Speed Test from " + serverroot[i] + ", time: " + downloadTime[i]);
            downloading -= 1;
            www.Dispose();
        }
        else
        {
            // float.MaxValue marks a failure, so findFastest prefers any real time over it.
            downloadTime[i] = float.MaxValue;
            Debug.Log("Speed Test from " + serverroot[i] + ", failed!");
            downloading -= 1;
            www.Dispose();
            yield break;
        }

    }

    IEnumerator SetFastest()
    {
        while(downloading > 0)
            yield return new WaitForSeconds(0.1f);

        int serverIndex = findFastest();
        // findFastest returns index 0 even when every slot failed, so this check is what separates
        // success from error.
        if( downloadTime[serverIndex] != float.MaxValue )
        {
            PlayerPrefs.SetString("StreamingServerRoot", serverroot[serverIndex]);
            StreamingServerRoot = PlayerPrefs.GetString("StreamingServerRoot");
            Debug.Log("Fastest: " + StreamingServerRoot);

            // Mbps = (bits/1,048,576) / seconds
            float downloadMegaBits = testImageSize / downloadTime[serverIndex] / 1048576f * 8;
            PlayerPrefs.SetFloat("StreamingSpeed", downloadMegaBits);
            Debug.Log("Best download speed: " + downloadMegaBits);

            DoneEvent.Invoke();
            this.enabled = false;
        }
        else
        {
            Debug.Log("Connection Error! Can't find a server!");
            // On failure nothing is written to PlayerPrefs, and ErrorEvent listeners decide what
            // happens next.
            ErrorEvent.Invoke();
        }
    }

    int findFastest()
    {   // return the index with the fastest speed result

        float min = downloadTime[0];
        int index = 0;


        for(int i = 1; i < serverroot.Length; i++)
        {
            // Strict less-than keeps the earliest index when two times tie.
            if(downloadTime[i] < min)
            {
                min = downloadTime[i];
                index = i;
            }
        }

        return index;

    }
}
