/*
 * Places an arrow on the screen edge that points toward a model that is out of view. Each frame,
 * once changeModel has supplied a camera, an edge offset and the model center, PositionArrows
 * checks whether any point of the enabled model projects inside the viewport. If one does, the
 * arrow shrinks to 0.01 and the container is told the model is visible. Otherwise the direction of
 * the model center from the screen middle picks an edge point and a rotation for the arrow. Until
 * changeModel or enable runs, the enabled flag is false and Update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GB_ArrowFunction : MonoBehaviour {
    //Manager References
    private Camera cam;
    [Header("Reference Managers2")]
    public GB_ArrowsContainer GB_ArrowsContainer;


    //Reference Managers
    [Header("Reference Managers")]
    private GameObject associatedModel;
    private string sourcefile;

    //Settings
    [Header("Settings")]
    private bool VRmode;
    bool isEnabled;
    Color color;
    int offset;
    Vector3 middlePosition;

    //Resolution
    [Header("Resolution")]
    public float Width;
    public float Height;

    private void Start() {
        Width = Screen.width;
        Height = Screen.height;
    }
    // Update is called once per frame
    void Update() {
        PositionArrows();
    }

    void PositionArrows() {
        if (!isEnabled) {
            return;
        }
        // Every point position is read each frame from GenomeManager's enabled model, not from the
        // model passed to changeModel.
        List<Vector3> segments = new List<Vector3>(GenomeManager.Instance.enabledModelClass.Points.Count);
        for (int j = 0; j < GenomeManager.Instance.enabledModelClass.Points.Count; j++) {
            segments.Add(GenomeManager.Instance.enabledModelClass.Points[j].Position);
        }

        if (OnScreen(segments)) {
            GB_ArrowsContainer.SetVisibiityMessage(true);
            transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            return;
        }

        GB_ArrowsContainer.SetVisibiityMessage(false);

        Vector3 pos = cam.WorldToViewportPoint(middlePosition);

        // Adapt size of arrows_new
        var h = Screen.currentResolution.height;
        var w = Screen.currentResolution.width;
        // The scale is the aspect ratio Width / Height, so 1920 / 1080 gives about 1.78 on every
        // axis.
        var scaleFactor = Width / Height;
        transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        LogSystem.Instance.Log("<b>[Arrow System - Arrow Local Scale]</b> " + transform.localScale);

        // Shifting by 0.5 puts the origin at the viewport center. A point behind the camera (z <
        // 0) projects mirrored, so the whole vector is negated to flip its direction.
        pos -= new Vector3(0.5f, 0.5f, 0);
        if (pos.z < 0) {
            pos = -pos;
        }


        float angle = Mathf.Atan2(pos.y, pos.x) * 180 / Mathf.PI;
        if (angle < 0) angle = 360f + angle;


        float x = 0f;
        float y = 0f;
        float arrowAngle = 0f;
        // Each 90-degree band centered on an axis picks one screen edge and slides linearly along
        // it. With a 1920x1080 screen and offset 50, angle 90 gives x 960, y 1030 and arrowAngle
        // atan2(540, 0) = 90, so the rotation is 180. Angle 0 falls in the last branch, giving x
        // 1870, y 540 and rotation 90.
        if (angle >= 45 && angle < 135) {
            y = Height - offset;
            x = Width * (1 - ((angle - 45) / 90));
            arrowAngle = Mathf.Atan2(y + offset - Height / 2, x - Width / 2) * Mathf.Rad2Deg;
        } else if (angle >= 135 && angle < 225) {
            x = offset;
            y = Height * (1 - ((angle - 135) / 90));
            arrowAngle = Mathf.Atan2(y - Height / 2, x - offset - Width / 2) * Mathf.Rad2Deg;
        } else if (angle >= 225 && angle < 315) {
            y = offset;
            x = Width * ((angle - 225) / 90);
            arrowAngle = Mathf.Atan2(y - offset - Height / 2, x - Width / 2) * Mathf.Rad2Deg;
        } else {
            x = Width - offset;
            if (angle >= 315) {
                y = Height * ((angle - 315) / 90);
            } else {
                y = Height * ((45 + angle) / 90);
            }
            arrowAngle = Mathf.Atan2(y - Height / 2, x + offset - Width / 2) * Mathf.Rad2Deg;
        }

        //clamp
        if (x < offset) {
            x = offset;
        }
        if (y < offset) {
            y = offset;
        }


        // calculate rotation of arrows_new
        if (arrowAngle < 0)
            arrowAngle = 360f + arrowAngle;
        arrowAngle = arrowAngle + 90;
        transform.localRotation = Quaternion.Euler(0, 0, arrowAngle);


        // When VRTK finds both a play area and a headset, the x part of the headset's forward
        // vector times 0.5 is added to the edge position. Otherwise the plain edge position stays.
        Transform playArea = VRTK.VRTK_DeviceFinder.PlayAreaTransform();
        Transform headset = VRTK.VRTK_DeviceFinder.HeadsetTransform();

        transform.localPosition = new Vector3(x, y, 0);
        if (playArea != null && headset != null) {
            Debug.Log("we in here");
            transform.localPosition = headset.forward * 0.5f;
            transform.localPosition = new Vector3(transform.localPosition.x, 0f, 0);
            transform.localPosition += new Vector3(x, y, 0);
        }
    }

    private bool OnScreen(List<Vector3> segments) {
        foreach (Vector3 s in segments) {
            // Each point is scaled by the "Model Scale" preference before it is projected. It
            // counts only if it is in front of the camera and strictly inside the 0..1 viewport
            // square. An empty list returns false.
            Vector3 point = cam.WorldToViewportPoint(s * PlayerPrefs.GetInt("Model Scale"));
            if ((point.z > 0) && (point.x > 0) && (point.x < 1) && (point.y > 0) && (point.y < 1)) {
                return true;
            }
        }

        return false;
    }

    public void enable() {
        isEnabled = true;
    }

    public void disable() {
        isEnabled = false;
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
    }

    /// <summary>
    /// Must run before the arrow is used, because it supplies the camera that PositionArrows and
    /// OnScreen project with. VR gets an edge offset of 500 and other modes get 50; the scale is
    /// reset to one.
    /// </summary>
    public void changeModel(GameObject CameraContainer, GameObject pAssociatedModel, string pSourceFile, bool pVRmode, Vector3 pMiddlePosition) {
        associatedModel = pAssociatedModel;
        cam = CameraContainer.GetComponent<Camera>(); ;
        sourcefile = pSourceFile;
        transform.localScale = Vector3.one;
        VRmode = pVRmode;
        if (VRmode) { //Different Offset  
            offset = 500;
        } else { //Different Offset              
            offset = 50;
        }

        middlePosition = pMiddlePosition;

        enable();
    }
}
