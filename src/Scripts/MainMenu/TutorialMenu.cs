/*
 * Shows one of four control help panels, for VR, 2D, Mobile or AR, and makes the shown panel's
 * button non-interactive while the other three stay clickable. enableControls does all the work;
 * Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

//################################################
//
//  Class: TutorialMenu
//
//----------------------------------------------------
public class TutorialMenu : MonoBehaviour {

    /// <summary>
    /// Each of these objects must carry a Button component, which enableControls fetches with
    /// GetComponent on every call.
    /// </summary>
    [Header("Buttons Menu")]

    public GameObject controlsVR_btn;
    public GameObject controls2D_btn;
    public GameObject controlsMobile_btn;
    public GameObject controlsAR_btn;


    /// <summary>
    /// After any recognised call to enableControls, exactly one of these panels is active.
    /// </summary>
    [Header("Information Panels")]

    public GameObject controlsVR;
    public GameObject controls2D;
    public GameObject controlsMobile;
    public GameObject controlsAR;

    //---------------------------------------------------

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Sets the active status of tutorial controls
    /// </summary>
    /// <param name="ctrl"> Tutorial control name </param>
    public void enableControls(string ctrl) {

        // Names are compared exactly, so "vr" or "Ar" match no branch, and an unknown name leaves
        // every panel and button unchanged. For example, "Mobile" activates controlsMobile, hides
        // the other three panels and disables only controlsMobile_btn.
        if (ctrl == "VR") {
            controlsVR.SetActive(true);
            controls2D.SetActive(false);
            controlsMobile.SetActive(false);
            controlsAR.SetActive(false);

            // The button for the panel just shown is disabled so it cannot be picked again, and
            // the other three stay clickable for switching.
            controlsVR_btn.GetComponent<Button>().interactable = false;
            controls2D_btn.GetComponent<Button>().interactable = true;
            controlsMobile_btn.GetComponent<Button>().interactable = true;
            controlsAR_btn.GetComponent<Button>().interactable = true;
        }
        else if (ctrl == "2D") {
            controlsVR.SetActive(false);
            controls2D.SetActive(true);
            controlsMobile.SetActive(false);
            controlsAR.SetActive(false);

            controlsVR_btn.GetComponent<Button>().interactable = true;
            controls2D_btn.GetComponent<Button>().interactable = false;
            controlsMobile_btn.GetComponent<Button>().interactable = true;
            controlsAR_btn.GetComponent<Button>().interactable = true;
        }
        else if (ctrl == "Mobile") {
            controlsVR.SetActive(false);
            controls2D.SetActive(false);
            controlsMobile.SetActive(true);
            controlsAR.SetActive(false);

            controlsVR_btn.GetComponent<Button>().interactable = true;
            controls2D_btn.GetComponent<Button>().interactable = true;
            controlsMobile_btn.GetComponent<Button>().interactable = false;
            controlsAR_btn.GetComponent<Button>().interactable = true;
        }
        else if (ctrl == "AR") {
            controlsVR.SetActive(false);
            controls2D.SetActive(false);
            controlsMobile.SetActive(false);
            controlsAR.SetActive(true);

            controlsVR_btn.GetComponent<Button>().interactable = true;
            controls2D_btn.GetComponent<Button>().interactable = true;
            controlsMobile_btn.GetComponent<Button>().interactable = true;
            controlsAR_btn.GetComponent<Button>().interactable = false;
        }

    }
}
