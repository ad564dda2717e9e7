/*
 * Drives one screen arrow that points toward a tracked object while it is out of view. Setup
 * stores the object and an aspect-ratio scale. Each frame, while tracking is enabled, Update
 * anchors the container at the bottom-left corner, reads the object's Renderer visibility, then
 * either shrinks the arrow or puts it on the screen edge toward the object. It also tells
 * ArrowSystem_Manager which feedback button to show.
 */
using UnityEngine;
using VRTK;

public class ArrowElement_GV : MonoBehaviour
{
    [Header("Camera")]
    public Camera MainCamera; // Reference to main camera component.

    [Header("Container References")]
    public ArrowSystem_Manager ArrowSystem_Manager;
    public GameObject ArrowContainer;
    public GameObject ArrowElement;

    //! Value Setting
    [Header("Screen Dimensions")]
    public float Height;
    public float Width;
    public float Scale;

    //! Values for Arrows
    [Header("Tracking Object")]
    public GameObject TrackingObject; // Reference to the object being tracked by this arrow
    public bool TrackingObjectEnabled;
    public bool TrackingObjectVisible;
    public Vector3 TrackingObjectCenter; // World position
    public Vector3 TrackingObjectScreenPoint; // Screen position

    //! Values for Arrows (VR)
    [Header("OffsetArrows (VR)")]
    public bool OffsetEnabled;
    public int Offset; // Offset from edge of screen

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // SetObjectVisible must run first, because PositionArrows and the button choice below both
        // read TrackingObjectVisible.
        if (TrackingObjectEnabled)
        {
            UpdateArrowContainer();
            SetObjectVisible();
            PositionArrows();

            // A visible object shows the Off button; a hidden one shows On.
            if (TrackingObjectVisible)
            {
                ArrowSystem_Manager.EnableFeedbackButtons(false);

            }
            else
            {
                ArrowSystem_Manager.EnableFeedbackButtons(true);
            }
        }
    }

    public void Setup()
    {

    }

    private void UpdateArrowContainer()
    {
        // Minus half the screen size makes the arrow's local coordinates count from the
        // bottom-left corner, matching the pixel values from PositionArrows. The int division
        // truncates before the float conversion.
        float x = Screen.width / -2;
        float y = Screen.height / -2;
        float z = 0;

        ArrowContainer.transform.localPosition = new Vector3(x, y, z);
    }

    public void Setup(GameObject trackingObject, bool offsetEnabled, bool trackingObjectEnabled = true)
    {
        Height = Screen.height;
        Width = Screen.width;
        // Aspect ratio is used as a uniform arrow scale, e.g. 1920x1080 gives about 1.78.
        Scale = (Width / Height);
        ArrowElement.transform.localScale = new Vector3(Scale, Scale, Scale);

        TrackingObject = trackingObject;

        OffsetEnabled = offsetEnabled;
        if (OffsetEnabled) { Offset = 500; }
        else { Offset = 50; }
        OffsetEnabled = false;
        Offset = 50;


        // GetObjectCenter needs a Renderer on the tracked object; without one this throws.
        TrackingObjectCenter = GetObjectCenter(TrackingObject);
        TrackingObjectEnabled = trackingObjectEnabled;
    }

    private void PositionArrows()
    {
        if (!TrackingObjectEnabled)
        {
            return;
        }

        if (TrackingObjectVisible)
        {
            // A visible object shrinks the arrow to near zero instead of deactivating it, leaving
            // EnableTracking's active state alone.
            ArrowElement.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            return;
        }
        
        TrackingObjectCenter = GetObjectCenter(TrackingObject);
        TrackingObjectScreenPoint = MainCamera.WorldToViewportPoint(TrackingObjectCenter);
        ArrowElement.transform.localScale = new Vector3(Scale, Scale, Scale);

        // Subtracting 0.5 centers the viewport point. A negative z means the object is behind the
        // camera, where the projection is mirrored, so the whole vector is negated.
        TrackingObjectScreenPoint -= new Vector3(0.5f, 0.5f, 0);
        if (TrackingObjectScreenPoint.z < 0)
        {
            TrackingObjectScreenPoint = -TrackingObjectScreenPoint;
        }

        float x;
        float y;



        float angle = Mathf.Atan2(TrackingObjectScreenPoint.y, TrackingObjectScreenPoint.x) * Mathf.Rad2Deg;
        // With the angle in [0, 360), each 90° sector below picks one screen edge, and right
        // covers 315 through 45.
        if (angle < 0) { angle = 360 + angle; }

        if (angle >= 45 && angle < 135)
        {
            //UP
            y = Height - Offset;
            // Along the top, 45° puts x at the right edge, 90° at the middle and 135° at the left.
            // Each branch then recomputes the angle from the screen center to the edge point,
            // adding Offset back.
            x = Width * (1 - (angle - 45) / 90);
            angle = Mathf.Atan2((y + Offset) - Height / 2, x - Width / 2) * Mathf.Rad2Deg;
        }
        else if (angle >= 135 && angle < 225)
        {
            //LEFT
            x = Offset;
            // The left edge runs from the top at 135° to the bottom at 225°, and the bottom edge
            // from left at 225° to right at 315°.
            y = Height * (1 - (angle - 135) / 90);
            angle = Mathf.Atan2(y - Height / 2, (x - Offset) - Width / 2) * Mathf.Rad2Deg;
        }
        else if (angle >= 225 && angle < 315)
        {
            //DOWN
            y = Offset;
            x = Width * (((angle - 225) / 90));
            angle = Mathf.Atan2((y - Offset) - Height / 2, x - Width / 2) * Mathf.Rad2Deg;
        }
        else
        {
            //RIGHT
            x = Width - Offset;
            // 315° gives y = 0, 0° gives Height/2 and 45° gives Height; the two formulas join
            // across the wrap at 360.
            if (angle >= 315) { y = Height * (((angle - 315) / 90)); }
            else { y = Height * (((45 + angle) / 90)); }
            angle = Mathf.Atan2(y - Height / 2, (x + Offset) - Width / 2) * Mathf.Rad2Deg;
        }

        // Only the lower bounds are clamped, keeping the arrow at least Offset from the left and
        // bottom edges.
        if (x < Offset)
        {
            x = Offset;
        }
        if (y < Offset)
        {
            y = Offset;
        }

        if (angle < 0) { angle = 360 + angle; }
        angle = angle + 90;

        ArrowElement.transform.localRotation = Quaternion.Euler(0, 0, angle);
        ArrowElement.transform.localPosition = new Vector3(x, y, 0);

        
        if(OffsetEnabled)
        {
            SetOffsetPosition_Ar(x, y);
        }
    }

    private void SetOffsetPosition(float x, float y)
    {
        Transform playArea = VRTK_DeviceFinder.PlayAreaTransform();
        Transform headSet = VRTK_DeviceFinder.HeadsetTransform();


        if ((playArea != null) && (headSet != null))
        {
            Debug.Log("we in here");
            ArrowElement.transform.localPosition = headSet.forward * 0.5f;
            ArrowElement.transform.localPosition = new Vector3(ArrowElement.transform.localPosition.x, 0f, 0f);
            ArrowElement.transform.localPosition += new Vector3(x, y, 0f);
        }
    }

    /// <summary>
    /// Keeps only the x part of half the camera's forward vector, then adds the edge position.
    /// </summary>
    private void SetOffsetPosition_Ar(float x, float y)
    {
        Transform headSet = MainCamera.transform;

        Debug.Log("we in here");
        ArrowElement.transform.localPosition = headSet.transform.forward * 0.5f;
        ArrowElement.transform.localPosition = new Vector3(ArrowElement.transform.localPosition.x, 0f, 0f);
        ArrowElement.transform.localPosition += new Vector3(x, y, 0f);
    }

    private Vector3 GetObjectCenter(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.center;
    }

    private void SetObjectVisible()
    {
        // Renderer.isVisible is true when any camera renders the object, not only MainCamera.
        if (TrackingObject.GetComponent<Renderer>().isVisible)
        {
            TrackingObjectVisible = true;
        }
        else
        {
            TrackingObjectVisible = false;
        }
    }

    public void EnableTracking(bool b)
    {
        TrackingObjectEnabled = b;
        ArrowElement.SetActive(b);
    }

}
