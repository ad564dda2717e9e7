/*
 * Chooses one of the screen, VR, mobile and AR player rigs, switches between them and moves the
 * player around the model. Awake maps the "experience" preference to a Mode. Start activates that
 * mode's root object and records its camera and interaction objects. UpdateModeType does the same
 * at runtime after deactivating the old rig. Outside VR, the VRTK canvases on the main menu are
 * switched off. MovePlayer hides the active rig's Controller child, then a coroutine glides the
 * player toward the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour {

    public enum Mode { Screen, Vr, Mobile, Ar };

    //Current Mode Settings
    [Header("Current Mode Settings")]
    public Mode mode = Mode.Screen;
    public GameObject playerCam;
    public GameObject interaction;

    //Test Mode
    [Header("Test Mode")]
    public bool TestMode = true;

    //Screen Mode Settings
    [Header("Screen Mode Settings")]
    public GameObject ScreenObj;
    public GameObject ScreenCam;
    public GameObject ScreenInteraction;
    public GameObject ScreenController;

    //VR Mode Settings
    [Header("VR Mode Settings")]
    public GameObject VrObj;
    public GameObject VrCam;
    public GameObject VrInteraction;
    public GameObject VrController;

    //Mobile Mode Settings
    [Header("Mobile Mode Settings")]
    public GameObject MobileObj;
    public GameObject MobileCam;
    public GameObject MobileInteraction;
    public GameObject MobileController;

    //AR Mode Settings
    [Header("AR Mode Settings")]
    public GameObject ArObj;
    public GameObject ArCam;
    public GameObject ArInteraction;
    public GameObject ArController;

    public bool autoExpandMenu = false;

    //Center User
    public bool MoveToCenterDisabled = false;

    /// <summary>
    /// The mode is set in Awake so that other components' Start methods, such as GB_ArrowsContainer
    /// and GV_DisplayGenes, can read it.
    /// </summary>
    void Awake() {
        SetModeType(PlayerPrefs.GetString("experience"));
    }

    void Start() {
        EnableViewMode();
        if (mode != Mode.Vr) {
            disableVrCanvas();
            print("Disable VR");
        }
    }
    void Update() {
    }

    /// <summary>
    /// Any string other than the four names leaves mode unchanged, so the inspector default or the
    /// previous mode stays.
    /// </summary>
    void SetModeType(string experience) {
        if (experience == "VR") {
            mode = Mode.Vr;
        } else if (experience == "2D") {
            mode = Mode.Screen;
        } else if (experience == "Mobile") {
            mode = Mode.Mobile;
        } else if (experience == "AR") {
            mode = Mode.Ar;
            if (!TestMode) {
                GenomeManager.Instance.GenomeScale = GenomeManager.Instance.GenomeScale_AR;
            }
        }

        if (!TestMode) {
            GenomeManager.Instance.render.Setup();
        }
    }

    public void UpdateModeType(string experience) {
        PlayerPrefs.SetString("experience", experience);
        GenomeManager.Instance.DebugManager.DebugText("Experience : " + experience);
        // The old rig must be deactivated before mode changes, because GetActiveModeObj reads the
        // current mode.
        GetActiveModeObj().SetActive(false);
        SetModeType(experience);
        EnableViewMode();
        if (mode != Mode.Vr) {
            disableVrCanvas();
        }
    }

    void EnableViewMode() {
        switch (mode) {
            // Only the new mode's root is activated; this method never deactivates the other
            // roots.
            default:
                break;
            case Mode.Screen:
                ScreenObj.SetActive(true);
                playerCam = ScreenCam;
                interaction = ScreenInteraction;
                break;
            case Mode.Vr:
                VrObj.SetActive(true);
                playerCam = VrCam;
                interaction = VrInteraction;
                break;
            case Mode.Mobile:
                MobileObj.SetActive(true);
                playerCam = MobileCam;
                interaction = MobileInteraction;
                if (autoExpandMenu) GenomeManager.Instance.UIManager.ExpandPanel();

                break;
            case Mode.Ar:
                ArObj.SetActive(true);
                playerCam = ArCam;
                interaction = ArInteraction;
                if (autoExpandMenu) GenomeManager.Instance.UIManager.ExpandPanel();
                break;
        }
    }


    /// <summary>
    /// Callers compare these strings; for example, GV_DisplayGenes checks for "Vr".
    /// </summary>
    public string GetModeType() {
        switch (mode) {
            default:
                return "null";
            case Mode.Screen:
                return "Screen";
            case Mode.Vr:
                return "Vr";
            case Mode.Mobile:
                return "Mobile";
            case Mode.Ar:
                return "Ar";
        }
    }

    public GameObject GetActiveModeObj() {
        switch (mode) {
            default:
                return null;
            case Mode.Screen:
                return ScreenObj;
            case Mode.Vr:
                return VrObj;
            case Mode.Mobile:
                return MobileObj;
            case Mode.Ar:
                return ArObj;
        }
    }

    //Lock Mode
    public bool ToggleLockMode() {
        // Every mode toggles the PlayerControllerScreen on ScreenController, which holds the lock
        // state; mobile and AR also pass the new state to their MobileControler. Returns the state
        // after toggling, or false for a value outside the enum.
        switch (mode) {
            case Mode.Screen:
                print("Screen");
                ScreenController.GetComponent<PlayerControllerScreen>().ToggleLockMode();
                return ScreenController.GetComponent<PlayerControllerScreen>().lockedMode;
            case Mode.Vr:
                print("Vr");
                ScreenController.GetComponent<PlayerControllerScreen>().ToggleLockMode();
                return ScreenController.GetComponent<PlayerControllerScreen>().lockedMode;
            case Mode.Mobile:
                print("Mobile");
                ScreenController.GetComponent<PlayerControllerScreen>().ToggleLockMode();
                bool lockedMode_Mobile = ScreenController.GetComponent<PlayerControllerScreen>().lockedMode;
                MobileController.GetComponent<MobileControler>().ToggleLockMode_Mobile(lockedMode_Mobile);

                return lockedMode_Mobile;
            case Mode.Ar:
                print("Ar");
                ScreenController.GetComponent<PlayerControllerScreen>().ToggleLockMode();
                bool lockedMode_Ar = ScreenController.GetComponent<PlayerControllerScreen>().lockedMode;
                ArController.GetComponent<MobileControler>().ToggleLockMode_Ar(lockedMode_Ar);

                return lockedMode_Ar;
        }
        return false;
    }

    public void disableVrCanvas() {
        GameObject mainmenu = GenomeManager.Instance.MainMenu;
        if (mainmenu != null) {
            // Skipped when GenomeManager has no MainMenu; otherwise every entry in VRObjs must
            // carry a VRTK_UICanvas.
            for (int i = 0; i < mainmenu.GetComponent<GV_MainMenu>().VRObjs.Length; i++) {
                mainmenu.GetComponent<GV_MainMenu>().VRObjs[i].GetComponent<VRTK.VRTK_UICanvas>().enabled = false;
            }
        }
    }

    public void enableVrCanvas() {
        GameObject mainmenu = GenomeManager.Instance.MainMenu;
        if (mainmenu != null) {
            for (int i = 0; i < mainmenu.GetComponent<GV_MainMenu>().VRObjs.Length; i++) {
                mainmenu.GetComponent<GV_MainMenu>().VRObjs[i].GetComponent<VRTK.VRTK_UICanvas>().enabled = true;
            }
        }
    }

    //Center User
    public void MoveToCenter() {
        LogSystem.Instance.Log("<b>[Move To Center]</b>");
        // AR moves the AR camera through MoveToBottom. Other modes move the whole player to the
        // center of the model renderer's bounds. If MoveToCenterDisabled is set or no model is
        // loaded, only the log is written.
        if (GenomeManager.Instance.Player.mode == Player.Mode.Ar) {
            LogSystem.Instance.Log("<b>[Move To Center : Bottom]</b>");
            MoveToBottom();
        } else {
            if (MoveToCenterDisabled == false) {
                LogSystem.Instance.Log("<b>[Move To Center : Bottom MoveToCenterDisabled false]</b>");
                if (GenomeManager.Instance.currentModelObj != null) {
                    Vector3 center = GenomeManager.Instance.currentModelObj.GetComponent<Renderer>().bounds.center;
                    GenomeManager.Instance.Player.transform.position = center;
                    return;
                }
            } else {
                LogSystem.Instance.Log("<b>[Move To Center : Bottom MoveToCenterDisabled true]</b>");
                MoveToCenterDisabled = true;
            }

        }
    }


    public void MoveToBottom() {
        if (MoveToCenterDisabled == false) {
            // Needs a loaded model with a Renderer; it places the AR camera, not the player root,
            // at the bounds center.
            Vector3 center = GenomeManager.Instance.currentModelObj.GetComponent<Renderer>().bounds.center;
            GenomeManager.Instance.Player.ArCam.transform.position = center;
        } else {
            MoveToCenterDisabled = true;
            return;
        }
    }

    public void MoveToPosition(GameObject obj, Vector3 position, float timeToMove) {
        StartCoroutine(MoveToPosition_enum(obj, position, timeToMove));
    }

    IEnumerator MoveToPosition_enum(GameObject obj, Vector3 position, float timeToMove) {
        // The start position is captured once, so the move is a straight lerp from there. t grows
        // by deltaTime / timeToMove, so 1.5 s at 60 fps takes about 90 frames. Lerp clamps t, so
        // the last frame lands exactly on the target.
        var currentPos = obj.transform.position;
        var t = 0f;
        while (t < 1) {
            t += Time.deltaTime / timeToMove;
            obj.transform.position = Vector3.Lerp(currentPos, position, t);
            yield return null;
        }
    }

    public void MovePlayer(Vector3 targetPosition) {
        //Remove Controller when Moving
        if (GenomeManager.Instance.Player.mode == Player.Mode.Ar) {
            // AR uses an offset ten times smaller and moves ArObj rather than the player root.
            var multiplier = 0.97f;
            var offset = new Vector3(0.02f, 0.02f, 0.02f);
            var currentPos = GenomeManager.Instance.Player.transform.position;
            var newPos = targetPosition;
            newPos = currentPos + (multiplier * (newPos - currentPos - offset));
            // The active rig must have a child named Controller; it is hidden for the move, and
            // this method does not show it again.
            GenomeManager.Instance.Player.GetActiveModeObj().transform.Find("Controller").gameObject.SetActive(false);
            GenomeManager.Instance.Player.MoveToPosition(GenomeManager.Instance.Player.ArObj, newPos, 1.5f);
        } else {
            var multiplier = 0.97f;
            var offset = new Vector3(0.2f, 0.2f, 0.2f);
            var currentPos = GenomeManager.Instance.Player.transform.position;
            var newPos = targetPosition;
            // Stops 97% of the way to the target minus a small diagonal offset: from (0,0,0)
            // toward (10,0,0) with the 0.2 offset gives (9.506, -0.194, -0.194).
            newPos = currentPos + (multiplier * (newPos - currentPos - offset));
            GenomeManager.Instance.Player.GetActiveModeObj().transform.Find("Controller").gameObject.SetActive(false);

            GenomeManager.Instance.Player.MoveToPosition(GenomeManager.Instance.Player.gameObject, newPos, 1.5f);
        }




    }
}
