/*
 * Switches between a menu and video playback by checking device orientation each frame. Turning to
 * portrait pauses the video and shows menuObject. Turning away hides it, plays the video and shows
 * the overlays. In VR mode each switch also loads or unloads the Cardboard XR device. The
 * transitioning flag, cleared by the switch coroutine, makes the menu coroutine wait for that to
 * finish. The screen is kept awake only during playback.
 */
using RenderHeads.Media.AVProVideo;
using System.Collections;
using UnityEngine;
using UnityEngine.XR;

public class OrientationDetection : MonoBehaviour {
	public GameObject menuObject;
	public GameObject Overlays2D, OverlaysVR;
	public MeshRenderer videoRenderer;
	public TimelineBehaviour overlays;
	public enum mode { mono, mono_inverted, VR, VR_inverted };
	public mode playMode;
	public bool vrMode = true;

	MediaPlayer mp;
	bool wasPortrait;

	bool transitioning;
	CameraTransformModes facebook360tracker;

	void Start () {
		facebook360tracker = (CameraTransformModes)FindObjectOfType(typeof(CameraTransformModes));
		mp = (MediaPlayer)FindObjectOfType (typeof(MediaPlayer));
		SetOrientation ();
	}

	void SetOrientation(){
		Screen.autorotateToPortrait = false;
		Screen.autorotateToLandscapeLeft = false; 
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortraitUpsideDown = false;
		// Locks the screen to the current portrait orientation; any other device orientation sets
		// Unknown.
		Screen.orientation = Input.deviceOrientation == DeviceOrientation.Portrait ? ScreenOrientation.Portrait : Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown ? ScreenOrientation.PortraitUpsideDown : ScreenOrientation.Unknown;
	}

	// Update is called once per frame
	void Update () {
		// wasPortrait makes each coroutine start only on a change, not every frame; orientations
		// such as face up or unknown count as not portrait.
		if (!wasPortrait && 
			(Input.deviceOrientation == DeviceOrientation.Portrait ||
				Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown ) ) {

			wasPortrait = true;
			StartCoroutine (ActivateMenu ());
		}
		else if ( wasPortrait && (Input.deviceOrientation != DeviceOrientation.Portrait &&
			Input.deviceOrientation != DeviceOrientation.PortraitUpsideDown))
		{
			wasPortrait = false;
			StartCoroutine (DeactivateMenu ());
			}

	}

	IEnumerator ActivateMenu(){
		Overlays2D.SetActive (false);
		OverlaysVR.SetActive (false);
		videoRenderer.enabled = false;
		transitioning = true;
		if (vrMode) {
			StartCoroutine (SwitchOutOfVr ());
			while (transitioning) {
				yield return new WaitForSeconds (0.1f);
			}
		}
		menuObject.SetActive (true);
		try{
			mp.Control.Pause ();
		}
		catch(System.NullReferenceException e){
			Debug.Log (e);
		}
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	IEnumerator DeactivateMenu(){
		
		menuObject.SetActive (false);
		transitioning = true;
		if (vrMode) {
			StartCoroutine (SwitchToVR ());
			while (transitioning) {
				yield return new WaitForSeconds (0.1f);
			}
		}
		if (vrMode) {
			// Any orientation other than LandscapeLeft, including flat or unknown, picks the
			// inverted mode.
			playMode = Input.deviceOrientation == DeviceOrientation.LandscapeLeft ? mode.VR : mode.VR_inverted;
		} else {
			playMode = Input.deviceOrientation == DeviceOrientation.LandscapeLeft ? mode.mono : mode.mono_inverted;
		}

		videoRenderer.enabled = true;
		try{
			mp.Control.Play ();
		}
		catch(System.NullReferenceException e){
			Debug.Log (e);
		}
		Overlays2D.SetActive (true);
		OverlaysVR.SetActive (true);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	IEnumerator SwitchToVR() {
		XRSettings.LoadDeviceByName ("cardboard");
		overlays.VrTimeline = true;
		yield return null;
		XRSettings.enabled = true;
		// The flag is cleared only after XR is enabled, so DeactivateMenu shows the video after
		// the switch completes.
		transitioning = false;
	}

	IEnumerator SwitchOutOfVr(){
		XRSettings.LoadDeviceByName ("");
		overlays.VrTimeline = false;
		yield return null;
		// After leaving VR, eye cameras go back to zero position and rotation, and the screen is
		// locked to portrait again.
		ResetCameras ();
		SetOrientation ();
		transitioning = false;

	}
	void ResetCameras(){
		Camera[] cameras =  Camera.allCameras;
		for (int i = 0; i < cameras.Length; ++i) {
			var cam = cameras [i];
			// Only enabled cameras that render to an eye are reset; the others keep their
			// transforms.
			if (cam.enabled && cam.stereoTargetEye != StereoTargetEyeMask.None) {
				cam.transform.localRotation = Quaternion.identity;
				cam.transform.localPosition = Vector3.zero;
				cam.ResetAspect ();
			}
			
		}
	}

	void Awake(){	//normally I'd want to do this in start but there can be a flicker on the first letterboxed frame
		// With no XR device loaded, the non-VR overlays and camera reset are applied right away.
		if (XRSettings.loadedDeviceName == string.Empty) {
			StartCoroutine (SwitchOutOfVr ());
		}
	}
}
