/*
 * Dims a screen fader while the media player seeks, using an endless coroutine that starts only if
 * a player is assigned or found on this object. Each round waits for a seek to begin and fades to
 * fadeLevel. It fades back in once the seek ends or the reported time changes.
 */
using System.Collections;
using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class SeekFader : MonoBehaviour
{
	[Tooltip("The media player instance to track")]
	public MediaPlayer mediaPlayer;

	[Tooltip("A screen fader to fade in and out while sekeing")]
	public Fader fader;

	[Tooltip("Level to fade to while seeking")]
	public float fadeLevel;

	void Start ()
	{
		if (mediaPlayer == null) {
			mediaPlayer = GetComponent<MediaPlayer> ();
			if (mediaPlayer == null) {
				Debug.LogError ("No media player instance detected, fading won't happen.");
				return;
			}
		}
		StartCoroutine (FadeWhileSeeking ());
	}

	IEnumerator FadeWhileSeeking ()
	{
		while (true) {
			yield return new WaitUntil (() => mediaPlayer.Control != null && mediaPlayer.Control.IsSeeking ());
			fader.FadeTo (fadeLevel);
			var currentTime = mediaPlayer.Control.GetCurrentTimeMs ();
			yield return new WaitWhile (() => mediaPlayer.Control.GetCurrentTimeMs () == currentTime && mediaPlayer.Control.IsSeeking ());
			fader.FadeIn ();
		}
	}
}
