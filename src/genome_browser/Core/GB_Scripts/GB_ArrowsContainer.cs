/*
 * Sets up the edge-arrow system for the current player mode and passes the enabled model to its
 * arrow. Start picks the camera container that matches Player.mode and gives its camera to the
 * canvas. Each frame ArrowElement is held at minus half the screen size. enableeAll hands the
 * model's mean point, the camera and the VR flag to the GB_ArrowFunction on chrArrow, and
 * disableAll hides that arrow.
 */
using UnityEngine;

public class GB_ArrowsContainer : MonoBehaviour {
    //Camera References
    [Header("Camera References")]
    public GameObject CameraContainerVR;
    public GameObject CameraContainer2D;
    public GameObject CameraContainerMobile;
    public GameObject CameraContainerAr;
    GameObject CameraContainer;


    //Arrow References
    [Header("Arrow References")]
    public GameObject ArrowElement;
    public GameObject chrArrow;
    [Tooltip("Arrow Settings")]
    public string chrArrowSourceFile;
    bool VRmode;


    //UI Feedback
    [Tooltip("UI Feedback")]
    bool EnableMessages = false;
    public GameObject ObjVisibleMessage;
    public GameObject ObjInvisibleMessage;


    /// <summary>
    /// Shows one message and hides the other, but only while EnableMessages is set; otherwise
    /// nothing changes.
    /// </summary>
    public void SetVisibiityMessage(bool b) {
        if (EnableMessages) {
            if (b) {
                ObjVisibleMessage.SetActive(true);
                ObjInvisibleMessage.SetActive(false);
            } else {
                ObjVisibleMessage.SetActive(false);
                ObjInvisibleMessage.SetActive(true);
            }
        }
    }

    public void Start() {
        SetupArrowSystem();
    }
    public void Update() {
        UpdateArrowPosition();
    }

    private void SetupArrowSystem() {
        ArrowElement.transform.localPosition = GetScreenCenterPosition();
        SetupPlayerViewMode();
    }

    private Vector3 GetScreenCenterPosition() {
        // Integer division truncates toward zero, so 1920x1080 gives (-960, -540, 0), and a width
        // of 1921 also gives -960.
        return new Vector3(Screen.width / -2, Screen.height / -2, 0);
    }

    private void SetupPlayerViewMode() {
        if (GenomeManager.Instance.Player.mode == Player.Mode.Vr) {
            VRmode = true;
            CameraContainer = CameraContainerVR;
        } else if (GenomeManager.Instance.Player.mode == Player.Mode.Mobile) {
            VRmode = false;
            CameraContainer = CameraContainerMobile;
        } else if (GenomeManager.Instance.Player.mode == Player.Mode.Ar) {
            VRmode = false;
            CameraContainer = CameraContainerAr;
            // Only AR switches the canvas to screen-space overlay; the world camera is still
            // assigned below.
            GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        } else {
            VRmode = false;
            CameraContainer = CameraContainer2D;
        }

        GetComponent<Canvas>().worldCamera = CameraContainer.GetComponent<Camera>();

    }

    private void UpdateArrowPosition() {
        float offsetPosX = Screen.width / -2;
        float offsetPosY = Screen.height / -2;
        float offsetPosZ = 0f;
        ArrowElement.transform.localPosition = new Vector3(offsetPosX, offsetPosY, offsetPosZ);
    }

    /// <summary>
    /// Start must have run first, because CameraContainer is only set in SetupPlayerViewMode and
    /// changeModel reads its Camera.
    /// </summary>
    public void enableeAll() {
        Vector3 middlePosition = ModelCenterPoint();

        chrArrowSourceFile = GenomeManager.Instance.enabledModel;
        chrArrow.GetComponent<GB_ArrowFunction>().changeModel(CameraContainer, GenomeManager.Instance.currentModelObj, chrArrowSourceFile, VRmode, middlePosition);
        chrArrow.GetComponent<GB_ArrowFunction>().enable();
    }

    public void disableAll() {
        chrArrow.GetComponent<GB_ArrowFunction>().disable();
    }

    Vector3 ModelCenterPoint() {
        var localModel = GenomeManager.Instance.enabledModelClass;
        Vector3 center = Vector3.zero;
        for (int j = 0; j < localModel.Points.Count; j++) {
            var p = localModel.Points[j].Position;
            center += p;
        }
        // This is the mean of all point positions; with no points it is 0/0 and gives NaN
        // components.
        center /= localModel.Points.Count;
        return center;
    }

}
