/*
 * Controls which of five panels is visible: an intro shown during a download speed test, an error
 * panel, a choice menu, and Cardboard and non-VR start panels. On start it allows portrait
 * autorotation and finds the player, gyro view and speed test. It then either shows the choice
 * menu at once or runs the test and waits for its done or error event. The start methods give the
 * chosen panel to OrientationDetection and enable it, so it can react to rotation. SelectionMenu
 * disables it and the gyro again.
 */
using System.Collections;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class MenuFlowHandler : MonoBehaviour {
	public GameObject IntroWhileSpeedTesting;
	public GameObject SpeedTestErrorMessage;
	public GameObject ChoiceMenu;
	public GameObject CardboardStart;
	public GameObject NonVRStart;
	private DownloadSpeedTest speedTest;
	public float IntroDisplayTime = 4.0f;
	float introTimer;
	MediaPlayer mp;
	OrientationDetection orientationControl;
	gyroView gyroView;

	void Start () {
		mp = (MediaPlayer)FindObjectOfType (typeof(MediaPlayer));
		orientationControl = GetComponent<OrientationDetection> ();
		gyroView = (gyroView)FindObjectOfType(typeof(gyroView));
		SetOrientation ();
		speedTest = (DownloadSpeedTest)FindObjectOfType (typeof(DownloadSpeedTest));
		startFlow ();
	}

	public void startFlow(){
		if (speedTest == null) {
			//there's no speed test script so go directly into menu
			ChoiceMenu.SetActive (true);
		} else {
			IntroWhileSpeedTesting.SetActive (true);
			SpeedTestErrorMessage.SetActive (false);
			ChoiceMenu.SetActive (false);
			CardboardStart.SetActive (false);
			NonVRStart.SetActive (false);
			// The start time is kept so the choice menu appears no sooner than IntroDisplayTime
			// after this point, even if the test finishes early.
			introTimer = Time.time;
			speedTest.ErrorEvent.AddListener (SpeedTestError);
			speedTest.DoneEvent.AddListener (SpeedChoiceMenu);
			speedTest.doSpeedTest();
		}
	}
	public void SelectionMenu(){
		// If the player or its control is missing, the exception is logged and the menu still
		// resets.
		try{
		if (mp.Control.IsPaused()) {
			mp.Control.Stop ();
			mp.Control.Rewind();
		}
		}
		catch(System.NullReferenceException e){
			Debug.Log (e);
		}
		gyroView.disableGyro ();
		orientationControl.enabled=false;
		IntroWhileSpeedTesting.SetActive (false);
		SpeedTestErrorMessage.SetActive (false);
		ChoiceMenu.SetActive (true);
		CardboardStart.SetActive (false);
		NonVRStart.SetActive (false);
	}
	public void StartCardboard(){
		
			IntroWhileSpeedTesting.SetActive (false);
		SpeedTestErrorMessage.SetActive (false);
		ChoiceMenu.SetActive (false);
			CardboardStart.SetActive (true);
		NonVRStart.SetActive (false);
		orientationControl.menuObject = CardboardStart;
		orientationControl.vrMode = true;
		orientationControl.enabled=true;
	}
	public void StartNonVR(){
		
			IntroWhileSpeedTesting.SetActive (false);
		SpeedTestErrorMessage.SetActive (false);
		ChoiceMenu.SetActive (false);
		CardboardStart.SetActive (false);
			NonVRStart.SetActive (true);
		gyroView.enableGyro ();
		orientationControl.menuObject = NonVRStart;
		orientationControl.vrMode = false;
		orientationControl.enabled=true;
	}
	void SetOrientation(){
		Screen.autorotateToPortrait = true;
		Screen.autorotateToLandscapeLeft = false; 
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	void SpeedTestError(){
		Debug.Log ("Triggered Speed Test Error");
		IntroWhileSpeedTesting.SetActive (false);
		SpeedTestErrorMessage.SetActive (true);
	}
	IEnumerator activateAfterDelay(GameObject o, float startTime, float seconds){
		// If the delay has already passed, the object is switched on the coroutine's first run
		// without waiting.
		while (Time.time - startTime < seconds) {
			yield return new WaitForSeconds (0.1f);
		}
		o.SetActive (true);
	}
	IEnumerator deactivateAfterDelay(GameObject o, float startTime, float seconds){
		while (Time.time - startTime < seconds) {
			yield return new WaitForSeconds (0.1f);
		}
		o.SetActive (false);
	}
	/// <summary>
	/// For example, if the test starts at 10 s with IntroDisplayTime 4 and finishes at 12 s, the
	/// intro and menu swap near 14 s, within the 0.1 s poll. If it finishes at 15 s, they swap at
	/// once.
	/// </summary>
	void SpeedChoiceMenu(){
		Debug.Log ("Triggered Speed Test Done");
		StartCoroutine(deactivateAfterDelay(IntroWhileSpeedTesting, introTimer, IntroDisplayTime));
		SpeedTestErrorMessage.SetActive (false);
		StartCoroutine(activateAfterDelay(ChoiceMenu, introTimer, IntroDisplayTime));
	}

	// Update is called once per frame
	void Update () {

	}
}
