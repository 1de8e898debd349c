/*
 * Turns the parent to the main camera's yaw, ignoring pitch and roll.
 */
using UnityEngine;

public class TimelinePosition : MonoBehaviour {
	
	public OrientationDetection orientationDetection;

	public void UpdatePosition(){
		gameObject.transform.parent.rotation =  Quaternion.AngleAxis (Camera.main.transform.rotation.eulerAngles.y, Vector3.up);
	}
}
