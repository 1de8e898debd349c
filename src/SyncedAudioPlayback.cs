/*
 * Keeps audio in step with the media player's video, through a SpatDecoderFile on this object, an
 * AudioSource, or both. The decoder opens its file from streaming assets after any OBB extraction.
 * Once video time passes zero, audio starts, and SyncAudio sets it to the video time every
 * syncFrequency seconds. SeekTo halts syncing and audio until the video seek completes and time
 * advances, then restarts both at the seek time.
 */
using System.Collections;
using System.IO;
using RenderHeads.Media.AVProVideo;
using TBE;
using UnityEngine;

public class SyncedAudioPlayback : MonoBehaviour
{
	[Tooltip("The media player to synchronise audio with")]
	public MediaPlayer mediaPlayer;

	[Tooltip("An AudioSource to synchronise with the video")]
	public AudioSource audioSource;

	[Tooltip("How often to try to sync the audio to the video (seconds)")]
	public float syncFrequency;

	SpatDecoderFile spatDecoder;
	Coroutine syncRoutine;

	float audioTime
	{
		get
		{
			if (spatDecoder != null)
				return (float)spatDecoder.getElapsedTimeInMs();
			if (audioSource != null)
				return audioSource.time * 1000;
			// With neither source, audio time reads 0, so the logged difference equals the full
			// video time.
			return 0;
		}
	}

	float videoTime
	{
		// Reads 0 before the control exists, which keeps SyncAudioStart waiting.
		get { return mediaPlayer != null && mediaPlayer.Control != null ? mediaPlayer.Control.GetCurrentTimeMs() : 0; }
	}

	IEnumerator Start()
	{
		spatDecoder = (SpatDecoderFile) GetComponent (typeof(SpatDecoderFile));
		if(spatDecoder != null)
		{
			var files = new string[] {spatDecoder.file};
			if(ObbExtractor.streamingAssetsAreInObb ())
			{
				// Extraction must finish before the path below is opened.
				yield return ObbExtractor.extractFromObb (files, false);
			}
			var audioPath = ObbExtractor.getStreamingAssetsPath () + Path.DirectorySeparatorChar + spatDecoder.file;
			Debug.LogFormat("Opening and playing audio from {0}", audioPath);
			spatDecoder.open (audioPath, ChannelMap.TBE_8_2);
		}

		if (audioSource == null)
			audioSource = GetComponent<AudioSource> ();

		// Stopped here so it starts only when SyncAudioStart sees the video running.
		if (audioSource != null)
			audioSource.Stop ();

		if (audioSource != null || spatDecoder != null)
		{

			StartCoroutine(SyncAudioStart());

		}
		else
		{
			Debug.Log("No audio sources configured, audio will not be synced");
		}
	}

	IEnumerator SyncAudioStart()
	{
		Debug.Log ("Waiting for video to start playing");
		yield return new WaitUntil (() => videoTime > 0);
		Debug.Log ("Video is playing, starting audio");
		if(spatDecoder != null)
		{
			spatDecoder.play ();
			Debug.LogFormat ("Audio length: {0:0.00}s", spatDecoder.getAssetDurationInMs () / 1000.0);
		}

		if (audioSource != null)
		{
			audioSource.Play ();
			Debug.LogFormat ("Audio length: {0:0.00}s", audioSource.clip.length);
		}
		Debug.Log ("Beginning to sync audio");
		syncRoutine = StartCoroutine(SyncAudio());
	}

	IEnumerator SyncAudio ()
	{
		while (true)
		{
			if (audioSource)
				audioSource.time = videoTime / 1000;
			if (spatDecoder)
				spatDecoder.seekToMs (videoTime);
			Debug.LogFormat ("Syncing audio (audio difference: {0:0.00}ms)", videoTime - audioTime);
			yield return new WaitForSeconds (syncFrequency);
		}
	}

	Coroutine seekRoutine;
	public void SeekTo(float seekTime)
	{
		// A second seek cancels the first, so only the latest seek time resumes audio.
		if (seekRoutine != null)
			StopCoroutine (seekRoutine);
		seekRoutine = StartCoroutine (DoSeek (seekTime));
	}

	IEnumerator DoSeek(float seekTime)
	{
		Debug.Log ("Stopping sync while seeking");
		if (syncRoutine != null)
			StopCoroutine (syncRoutine);
		if(spatDecoder != null)
			spatDecoder.pause();
		if(audioSource != null)
			audioSource.Pause ();
		Debug.Log ("Waiting for seek");
		yield return new WaitWhile(() => mediaPlayer.Control.IsSeeking());
		Debug.Log ("Seeking finished, starting audio again");
		var currentTime = mediaPlayer.Control.GetCurrentTimeMs();
		// Waits until the reported time moves off its post-seek value, so audio resumes while the
		// video is actually advancing.
		yield return new WaitWhile(() => mediaPlayer.Control.GetCurrentTimeMs() == currentTime);
		if(spatDecoder != null)
		{
			spatDecoder.play ();
			spatDecoder.seekToMs (seekTime);
		}

		if(audioSource != null)
		{
			audioSource.Play ();
			audioSource.time = seekTime/1000;
		}

		syncRoutine = StartCoroutine (SyncAudio ());
		seekRoutine = null;
	}
}
