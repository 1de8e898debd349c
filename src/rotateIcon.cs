using UnityEngine;

public class rotateIcon : MonoBehaviour {
	RectTransform rc;

	// Use this for initialization
	void Start () {
		rc = GetComponent<RectTransform> ();

	}
	
	// Update is called once per frame
	void Update () {
		// 400 degrees per second, about 1.1 turns per second, the same at any frame rate.
		rc.Rotate (0, 0, 400 * Time.deltaTime);
	}
}
