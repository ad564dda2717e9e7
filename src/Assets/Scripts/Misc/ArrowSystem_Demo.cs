/*
 * Demo driver for one ArrowElement_GV: each frame it enables the arrow while TrackingObject is
 * assigned and disables it otherwise.
 */
using UnityEngine;

public class ArrowSystem_Demo : MonoBehaviour
{
    [Header("Single Arrow Reference")]
    public GameObject ArrowElement;
    public GameObject TrackingObject;

    [Header("Auto Enable Tracking")]
    public bool AutoEnableTracking;

    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        if(TrackingObject != null)
        {
            EnableArrowTracking();
        }
        else
        {
            DisableArrowTracking();
        }
    }

    public void SetupArrowTracking()
    {
        // Passing false for tracking leaves the arrow off after setup; the next Update turns it on
        // if a target exists.
        ArrowElement.GetComponent<ArrowElement_GV>().Setup(TrackingObject,false,false);
    }

    public void EnableArrowTracking()
    {
        ArrowElement.GetComponent<ArrowElement_GV>().EnableTracking(true);
    }

    public void DisableArrowTracking()
    {
        ArrowElement.GetComponent<ArrowElement_GV>().EnableTracking(false);
    }

}
