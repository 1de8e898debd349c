/*
 * Shows the VR timeline and reticle whenever the controller's button One or the GearVR_Tap button
 * is pressed, and hides both after hideTimeout seconds with no further press. Each press restarts
 * the hide countdown. The timeline is repositioned only on the first press after it was hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GearVRTimelineActivate : MonoBehaviour
{
    public GameObject reticle;
    public GameObject VRTimeline;
    public TimelinePosition timelinePosition;
    public float hideTimeout;

    Coroutine closeUIRoutine;
    bool showingTimeline;

    void Start()
    {
        StartCoroutine(WaitForActivate());    
    }

    IEnumerator WaitForActivate()
    {
        while(true)
        {
            // GetButton stays true while the button is held, so holding the tap restarts the
            // countdown every frame.
            yield return new WaitUntil(()=>
            {return OVRInput.GetDown(OVRInput.Button.One,OVRInput.Controller.Active) || Input.GetButton("GearVR_Tap");});

            VRTimeline.SetActive(true);
            reticle.SetActive(true);

            if(!showingTimeline)
            {
                timelinePosition.UpdatePosition();
                showingTimeline = true;
            }
                

            if(closeUIRoutine != null)
                StopCoroutine(closeUIRoutine);

            closeUIRoutine = StartCoroutine(CloseUI());
        }
    }

    IEnumerator CloseUI()
    {        
        yield return new WaitForSeconds(hideTimeout);

        VRTimeline.SetActive(false);
        reticle.SetActive(false);
        closeUIRoutine = null;

        showingTimeline = false;
    }
}
