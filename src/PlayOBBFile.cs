using RenderHeads.Media.AVProVideo;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

//This script will play a video from content found in an .obb file next to the game APk in a Gear VR build.

//It will try playing from the most common locations, and will display an error if nothing is found.

//This script can be tested otherwise by copying the file to the correct location, which is represented in the OBBpaths array

public class PlayOBBFile : MonoBehaviour {

	//Remember to increment this every time you publish an update on the OVR Portal otherwise the video will fail to load for your users

	public int buildVersion;

	/// <summary>
	/// Tries each OBB path in turn when the player reports an error, and shows the error panel when
	/// all have been tried.
	/// </summary>
	public UnityEngine.GameObject errorMessage;
	public Text message;
	/// <summary>
	/// Read as an asset path inside the archive.
	/// </summary>
	public string videoName;	//assume the same filename every build, as driven by UnityDataRoot being assigned "assets"

	string[] OBBpaths;
	string firstError = string.Empty;
	MediaPlayer mp;
	/// <summary>
	/// At -1 the first error moves to index 0, the first path.
	/// </summary>
	int tryindex = -1;
	bool fileFound;
	bool fileContentFound;
	bool accessError;
	string accessErrorMsg = string.Empty;

	// Use this for initialization
	void Start () {
		mp = GetComponent<MediaPlayer> ();
		mp.Events.AddListener (OnVideoEvent);
		Debug.Log ("build id: " + Application.identifier);
		OBBpaths = new string[] {
			//Add as many options as you like here
			//They're in an array so the script can try each option in turn until we identify the correct ones.
			"/sdcard/" + "Android/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/storage/sdcard0/" + "Android/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/storage/sdcard1/" + "Android/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/storage/emulated/0/" + "Android/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/storage/emulated/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/mnt/storage/emulated/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/mnt/shell/storage/emulated/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",
			"/storage/emulated/legacy/Android/obb/" + Application.identifier + "/main." + buildVersion + "." + Application.identifier+ ".obb",

		};
	}

	public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode ec) {

		if (et == MediaPlayerEvent.EventType.Error){
			message.text = et.ToString () + " " + ec.ToString ();
			// Each error moves past the path that just failed, so a path is never tried twice.
			tryindex ++;
			//Check the next archive location
			while (tryindex < OBBpaths.Length && !fileExists(OBBpaths[tryindex])){
				Debug.Log ("no obb or file for " + OBBpaths[tryindex] + "!/assets/" + videoName + ", trying next");
				tryindex ++;
			}
			//the file is there, so open it.
			if (tryindex < OBBpaths.Length) {
				playVideo (OBBpaths [tryindex]);
			} else {	//we haven't found the file

				// Access errors override the not-found message because they are set last.
				if (!fileFound) {
					message.text = "Unable to load video: Archive not found on device";
				}
				if (accessError)
					message.text = accessErrorMsg;
				errorMessage.SetActive (true);
				
			}
		}
	}

	bool fileExists(string filepath){
		bool exists = false;
		try{
			exists = File.Exists(filepath);
			Debug.Log("File " + filepath + " exists: " + exists);
			if (exists)
				fileFound = true;
		}
		catch(Exception ex){
			accessError = true;
			accessErrorMsg = ex.Message;
		}
		return exists;
	}
	bool OBBContentExists(string filepath){
		bool exists = File.Exists(filepath);
		Debug.Log("File " + filepath + " exists: " + exists);
		if (exists)
			fileContentFound = true;
		return exists;
	}

	void playVideo(string path){
		// The jar:file URL reads the asset from inside the zip archive at path.
		mp.OpenVideoFromFile (MediaPlayer.FileLocation.AbsolutePathOrURL, "jar:file://" + path + "!/assets/" + videoName);

	}

}
