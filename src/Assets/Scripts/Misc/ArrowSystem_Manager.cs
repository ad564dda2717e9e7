/*
 * Owns one ArrowElement_GV and the On/Off feedback buttons: Setup hands the camera and tracked
 * object to the arrow, Update enables or disables the arrow by whether a target is set, and the
 * arrow calls EnableFeedbackButtons each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowSystem_Manager : MonoBehaviour
{
    [Header("Single Arrow Reference")]
    public GameObject ArrowElement;
    public GameObject TrackingObject;

    [Header("Auto Enable Tracking")]
    public bool AutoEnableTracking;

    [Header("Buttons On / Off")]
    public GameObject On_btn;
    public GameObject Off_btn;

    /// <summary>
    /// Both branches do the same: On is active exactly when b is true, and Off exactly when it is
    /// false.
    /// </summary>
    public void EnableFeedbackButtons(bool b)
    {
        if (b)
        {
            On_btn.SetActive(b);
            Off_btn.SetActive(!b);
        }
        else
        {
            On_btn.SetActive(b);
            Off_btn.SetActive(!b);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (TrackingObject != null)
        {
            EnableArrowTracking();
        }
        else
        {
            DisableArrowTracking();
        }
    }

    public void Setup(GameObject obj, Camera cam)
    {
        SetCamera(cam);
        TrackingObject = obj;
        // Setup leaves tracking disabled; the next Update enables it because TrackingObject is now
        // set.
        ArrowElement.GetComponent<ArrowElement_GV>().Setup(TrackingObject, false, false);
    }

    public void SetCamera(Camera cam)
    {
        ArrowElement.GetComponent<ArrowElement_GV>().MainCamera = cam;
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
