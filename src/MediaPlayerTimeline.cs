/*
 * Mirrors the playing video's position on a slider and two time labels, and seeks the video and
 * any synced audio when the slider is released. While the slider is held, the label follows the
 * slider rather than the video.
 */
using RenderHeads.Media.AVProVideo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MediaPlayerTimeline : MonoBehaviour
{
	public Text currentTime;
	public Text totalTime;
	public Slider videoPosition;
	private float total;
	private MediaPlayer mp;
	private bool sliderInUse;

	[Tooltip("The audio track sync control")]
	public SyncedAudioPlayback audioPlayback;

	void Start () {
		mp = (MediaPlayer)FindObjectOfType(typeof(MediaPlayer));
	}

	void Update () {

		if (mp.Control.IsPlaying ()) {

			// The duration is read once, on the first frame the video is playing.
			if (total == 0)
			{
				total = mp.Info.GetDurationMs ();
				videoPosition.minValue = 0;
				videoPosition.maxValue = total;
				totalTime.text = readableTime (total);
			}

			if (!sliderInUse) {
				var current = mp.Control.GetCurrentTimeMs ();
				currentTime.text = readableTime (current);
				videoPosition.value = current;
			} else {
				currentTime.text = readableTime (videoPosition.value);
			}
		}

	}

	private String readableTime(float ms)
	{
		var t = TimeSpan.FromMilliseconds (ms);
		// For example, 3723000 ms shows as 01:02:03, and whole days are dropped.
		return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
	}

	public void sliderGrabbed()
	{
		sliderInUse = true;
	}

	public void sliderReleased()
	{
		var newpos = videoPosition.value;
		mp.Control.Seek(newpos);
		if (audioPlayback != null)
			audioPlayback.SeekTo(newpos);
		
		sliderInUse = false;
	}
}
