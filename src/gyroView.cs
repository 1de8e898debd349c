using UnityEngine;

/// <summary>
/// Turns this object from the phone gyro when no headset is present.
/// </summary>
public class gyroView: MonoBehaviour {
	bool gyroActive;
    /// <summary>
    /// Kept so disableGyro can restore the pose set in the prefab.
    /// </summary>
    private Quaternion cameraStartRotation; //camera is child of object in prefab, we don't want to affect this
    void Start () {

        cameraStartRotation = transform.rotation;
    }
    void OnDestroy(){
        if (SystemInfo.supportsGyroscope)
        {
            Input.gyro.enabled = false;
        }

    }
    public void disableGyro(){
        gyroActive = false;
        transform.rotation = cameraStartRotation;
        if (SystemInfo.supportsGyroscope)
		{
            Input.gyro.enabled = false;
        }
    }
    public void enableGyro(){
        gyroActive = true;
        if (SystemInfo.supportsGyroscope)
		{
			Input.gyro.enabled = true;
        }

    }
    void Update () { //apply gyro
        // When an XR device is present, the headset drives the view and the gyro is ignored.
        if (!UnityEngine.XR.XRDevice.isPresent && SystemInfo.supportsGyroscope && gyroActive)
		{ 
			// only for devices without HMD
			transform.localRotation = Quaternion.Euler (90, 0, 0) * GyroToUnity(Input.gyro.attitude); //apply rotation
		}
    }
    /// <summary>
    /// Negates z and w to turn the gyro's right-handed attitude into Unity's left-handed frame.
    /// </summary>
    private static Quaternion GyroToUnity(Quaternion q) {
        return new Quaternion (q.x, q.y, -q.z, -q.w);
    }
}
