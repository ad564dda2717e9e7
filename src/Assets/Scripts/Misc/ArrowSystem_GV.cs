using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one arrow anchored at the screen's bottom-left and holds the camera for the canvas.
/// </summary>
public class ArrowSystem_GV : MonoBehaviour
{
    [Header("Objects to Track")]
    public List<GameObject> TrackingObjects = new List<GameObject>();

    [Header("Arrows for Tracking")]
    public List<GameObject> TrackingArrows = new List<GameObject>();

    [Header("Camera")]
    public Camera MainCamera; // Reference to main camera component.

    //! Value settings
    [Header("Offset Arrows (for VR)")]
    public bool OffsetArrows;

    //! Arrow References
    [Header("Arrow References")]
    public GameObject ArrowElement;


    // Start is called before the first frame update
    public void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // Re-anchors every frame, so a resized screen keeps the origin at the corner.
        UpdateArrowPosition();
    }


    public void Setup(Camera cam)
    {
        SetCamera(cam);
        EnableVrMode(true); // Default the arrows for VR environment
    }

    private void UpdateArrowPosition()
    {
        float x = Screen.width / -2;
        float y = Screen.height / -2;
        float z = 0;

        ArrowElement.transform.localPosition = new Vector3(x, y, z);
    }

    private void SetCamera(Camera cam)
    {
        MainCamera = cam;
        // This GameObject must carry a Canvas.
        this.GetComponent<Canvas>().worldCamera = cam;
        SetArrow();
    }

    private void EnableVrMode(bool b)
    {
        OffsetArrows = b; // Enables offset arrows around the screen
    }

    private void SetArrow()
    {
        ArrowElement.transform.localPosition = GetScreenCenterPosition();
    }

    private Vector3 GetScreenCenterPosition()
    {
        // Despite the name, this returns the offset to the bottom-left corner. For 1920x1080 it
        // gives (-960, -540, 0).
        return new Vector3(Screen.width / -2, Screen.height / -2, 0);
    }
}
