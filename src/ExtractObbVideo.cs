/*
 * Opens a video from StreamingAssets in the MediaPlayer on the same object. It first extracts the
 * file when TBE's ObbExtractor reports that streaming assets are packed in an OBB. Start is a
 * coroutine so that playback is requested only after extraction has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using TBE;

public class ExtractObbVideo : MonoBehaviour
{
    public string videoPath; // relative to StreamingAssets
    // Use this for initialization
    IEnumerator Start()
    {
        MediaPlayer mediaPlayer = GetComponent<MediaPlayer>();
        
        string[] files = {videoPath};
        if(TBE.ObbExtractor.streamingAssetsAreInObb())
        {
            Debug.Log("Extracting from OBB");
            yield return TBE.ObbExtractor.extractFromObb(files, false);
        }

        string absVideoPath = TBE.ObbExtractor.getStreamingAssetsPath() + Path.DirectorySeparatorChar + files[0];
        Debug.LogFormat("Extracted path: {0}", absVideoPath);

        mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, absVideoPath, true);
    }
}
