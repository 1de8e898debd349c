/*
 * Picks a video file for the media player from measured download speed and steps to lower entries
 * when playback errors. On enable it waits while a DownloadSpeedTest is enabled, then reads the
 * server root and speed from PlayerPrefs and chooses an entry. It never chooses an entry above the
 * saved fallback index. Each error moves one entry down, saves that index as UseFallback and
 * reopens the video, so the choice persists across runs.
 */
using RenderHeads.Media.AVProVideo;
using System.Collections;
using UnityEngine;

public class VideoContentHandler : MonoBehaviour {
	MediaPlayer mp;

	[System.Serializable]
	public struct VideoChoiceThresholds {
		public float requiredSpeed;
		public string videoFile;
		public VideoChoiceThresholds (float f, string v) {
			requiredSpeed = f;
			videoFile = v;
		}
	}

	[Tooltip("List from highest res to lowest.  Last video should have a required speed of 0")]
	public VideoChoiceThresholds[] videoFormats = { new VideoChoiceThresholds(0, "1024") };

	public int videoChoice;
	public bool startOnLoad= true;

	public bool isStreaming;
	public string StreamingServerRoot = "not set!";
	int useFallback;
	DownloadSpeedTest speedTest;

	void Awake () {
		if(PlayerPrefs.HasKey ("UseFallback"))
			useFallback = PlayerPrefs.GetInt ("UseFallback");
			else{
			PlayerPrefs.SetInt ("UseFallback", 0);
		}
		if (mp == null)
			mp = GetComponent<MediaPlayer> ();
		speedTest = (DownloadSpeedTest)FindObjectOfType (typeof(DownloadSpeedTest));
		mp.Events.AddListener (OnVideoEvent);
	}
	void OnEnable () {
		StartCoroutine (getServerRootThenPlay ());
	}
	IEnumerator getServerRootThenPlay (){

		if (speedTest != null) {
			while (speedTest.enabled) {	//wait for speed test scripts to run if there are any
				Debug.Log ("waiting for server info");
				yield return new WaitForSeconds (0.1f);
			}
		}
		if (!PlayerPrefs.HasKey ("StreamingServerRoot") || !PlayerPrefs.HasKey("StreamingSpeed") ) {
			Debug.Log ("Speed not set!");
			enabled = false;
		}
			StreamingServerRoot = PlayerPrefs.GetString ("StreamingServerRoot");
			findVideo (PlayerPrefs.GetFloat ("StreamingSpeed"));
		
		// For example, if the speed picks index 0 but the saved fallback is 2, index 2 plays.
		if (useFallback > videoChoice) {
			videoChoice = useFallback;
		}
		startVideo (startOnLoad);
	}

	void startVideo(bool startImmediately){
		var vidFile = videoFormats [videoChoice].videoFile;
		Debug.Log ("Content Handler trying video: " + vidFile);
		if (isStreaming) {
			// The file name is appended directly to the root, so the root must end with any
			// separator it needs.
			mp.OpenVideoFromFile (MediaPlayer.FileLocation.AbsolutePathOrURL, StreamingServerRoot + vidFile, startImmediately);
		} else {
			mp.OpenVideoFromFile (MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, vidFile, startImmediately);
		}
	}

	public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode ec) {

		if (et == MediaPlayerEvent.EventType.Error){
			if (videoChoice < videoFormats.Length - 1) {
				Debug.Log (et.ToString () + ec.ToString ());
				Debug.Log ("Error playing video " + videoFormats[videoChoice].videoFile + " trying fallback");
				videoChoice++;
				useFallback = videoChoice;
				// Because the index is saved, the next launch starts at this lower entry through
				// Awake and the fallback check.
				PlayerPrefs.SetInt ("UseFallback", videoChoice);
				startVideo (true);
			}
			// The listener is removed once the lowest level has failed too.
			else
				mp.Events.RemoveListener (OnVideoEvent);
		}
	}

	void OnDisable () {
		mp.Control.Stop ();
		mp.Control.CloseVideo ();
	}

	void findVideo(float mbps){
		// For example, with speeds {5, 2, 0} and 3 Mbps, index 1 is chosen. Strict
		// greater-than means a speed exactly equal to a threshold does not qualify.
		videoChoice = videoFormats.Length - 1;
		for (int i=0; i< videoFormats.Length - 1; i ++){
			if(videoFormats[i].requiredSpeed < mbps){
				videoChoice = i;
				break;
			}
		}
	}

}
