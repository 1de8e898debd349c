/*
 * Each frame shows the timeline and buffering indicator that match VrTimeline, which
 * OrientationDetection sets, and hides the other pair. A touch that begins, or Fire1 held, shows
 * the matching timeline, and nothing here hides it afterwards. The buffering panels follow the
 * player's buffering state.
 */
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class TimelineBehaviour : MonoBehaviour {
	public GameObject Timeline2D, TimelineVR;
	public GameObject buffering2D, bufferingVR;
	public bool VrTimeline;

	MediaPlayer mp;

	void Start () {
		mp = (MediaPlayer)FindObjectOfType (typeof(MediaPlayer));
	}

	// Update is called once per frame
	void Update () {
		if (VrTimeline) {
			Timeline2D.SetActive (false);
			buffering2D.SetActive (false);
		} else {
			TimelineVR.SetActive (false);
			bufferingVR.SetActive (false);
		}
		if ((Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) ||						Input.GetButton("Fire1")){
			if (VrTimeline) {
				TimelineVR.SetActive (true);	
			} else {
				Timeline2D.SetActive (true);
			}
		}
		if (mp.Control.IsBuffering ()) {
			if (VrTimeline) {
				bufferingVR.SetActive (true);	
			} else {
				buffering2D.SetActive (true);
			}
		} else {
			bufferingVR.SetActive (false);
			buffering2D.SetActive (false);
		}
	}
}
