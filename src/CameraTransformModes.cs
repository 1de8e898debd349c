/*
 * Each frame, copies the main camera's rotation onto this object, adjusted for the playMode that
 * the assigned OrientationDetection reports. The mono modes add a roll of -90 degrees (mono) or
 * +90 degrees (mono_inverted). VR copies the rotation unchanged, and VR_inverted negates the yaw.
 */
using UnityEngine;

public class CameraTransformModes : MonoBehaviour
{
	public OrientationDetection orientationDetection;
	Transform mainCameraTransform;

	// Use this for initialization
	void Start()
	{
		// Disabling stops Update from running without an OrientationDetection, but Start still
		// goes on to cache the camera transform.
		if (orientationDetection == null)
		{
			this.enabled = false;
		}

		mainCameraTransform = Camera.main.gameObject.transform; //camera game object transform
	}

	void Update()
	{
		//update this gameObject's parent's rotation to reflect mode
		//orientationDetection switches these enums
		switch (orientationDetection.playMode)
		{
			case OrientationDetection.mode.mono:
				// Rebuilding from eulerAngles gives the camera's rotation; multiplying on the
				// right applies the roll about the camera's own forward axis.
				this.transform.rotation = Quaternion.Euler(mainCameraTransform.eulerAngles.x, mainCameraTransform.eulerAngles.y, mainCameraTransform.eulerAngles.z) * Quaternion.Euler(0, 0, -90);
				break;
			case OrientationDetection.mode.mono_inverted:
				this.transform.rotation = Quaternion.Euler(mainCameraTransform.eulerAngles.x, mainCameraTransform.eulerAngles.y, mainCameraTransform.eulerAngles.z) * Quaternion.Euler(0, 0, 90);
				break;
			case OrientationDetection.mode.VR:
				this.transform.rotation = Quaternion.Euler(mainCameraTransform.eulerAngles.x, mainCameraTransform.eulerAngles.y, mainCameraTransform.eulerAngles.z);
				break;
			case OrientationDetection.mode.VR_inverted:
				// Negating only y mirrors the yaw, so a camera yaw of 30 becomes -30, while pitch
				// and roll are copied as they are.
				this.transform.rotation = Quaternion.Euler(mainCameraTransform.eulerAngles.x, -mainCameraTransform.eulerAngles.y, mainCameraTransform.eulerAngles.z);
				break;
			default:
				break;
		}
	}
}
