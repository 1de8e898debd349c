/*
 * Activates the timeline object while Fire1 is held; nothing here deactivates it.
 */
using UnityEngine;

public class GearVRTimelineActivator : MonoBehaviour
{
    public GameObject timeline;
    
    void Update()
    {
        if(Input.GetButton("Fire1"))//Tap on device
        {
            timeline.SetActive(true);
        }
    }
}
