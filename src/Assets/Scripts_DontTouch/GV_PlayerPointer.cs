/*
 * Turns mouse, touch or VR controller rays that strike the genome model into a highlighted hover
 * section and, on click, into saved hover objects with data panels. A mode string read in Awake
 * picks one hover routine and one click routine per frame in Update. Hover runs first and sets the
 * hovering flags and the bp_Start/bp_End range that the click routine then reads. To build a
 * hover, the code maps the hit to the nearest model segment, interpolates a base pair, builds a
 * spline mesh over a window around it and shows it on that mode's hover object. Saved hovers are
 * keyed by their base-pair range in savedHovers, which blocks duplicate ranges and lets panel
 * deletion find them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using VRTK;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GenomeBrowser
{
    [RequireComponent(typeof(VRTK_ControllerEvents))]
    public class GV_PlayerPointer : MonoBehaviour
    {
        // ####################################
        // Universal
        // ####################################

      [Header("Player")]
        public GameObject Player;
        /// <summary>
        /// One of "Screen", "Vr", "Mobile" or "Ar"; mode-based dispatch compares against these
        /// exact, case-sensitive strings.
        /// </summary>
        [SerializeField]
        private string mode;

        /// <summary>
        /// Width of the selected window in base pairs, with half on each side of the hovered base
        /// pair. CreateHoverMesh(float, GV_Segment) overwrites it with the "Sequence Selection"
        /// setting times 2000, so a setting of 3 gives 6000.
        /// </summary>
        public int width;

        [Header("Hover prefab object")]
        public GameObject hoverPrefab;

        [Header("Hover selection")]
        public GV_Segment touched;

        /// <summary>
        /// Cleared whenever the screen or touch hover is hidden.
        /// </summary>
        public GV_Segment touchedSegment_2D;
        public GV_Segment touchedSegment_VR_Left;
        public GV_Segment touchedSegment_VR_Right;
        /// <summary>
        /// Base-pair range of the latest hover, written by CalculateBasePairsImplicatedByHover and
        /// used on click as the panel range and as the savedHovers key.
        /// </summary>
        public int bp_Start;
        public int bp_End;
        //Gen list to remove dataPanels
        public Dictionary<string, GameObject> savedHovers = new Dictionary<string, GameObject>();

        // ####################################
        // Mobile
        // ####################################

        [Header("Mobile")]
        public MobileHover MobileHover;
        /// <summary>
        /// Hover feedback driven in Ar mode in place of MobileHover.
        /// </summary>
        public MobileHover ArHover;

        [Header("Mouse controller / hover")]
        public GameObject mouseHover;
        /// <summary>
        /// True while the single screen or touch hover object shows a mesh; the Screen, Mobile and
        /// Ar click checks all require it.
        /// </summary>
        public bool isHoveringMouse;

        [Header("VR - Left controller / hover")]
        private GameObject leftHover;
        /// <summary>
        /// Set when the left controller's hover mesh is built; a left touchpad release saves a
        /// hover only while it is true.
        /// </summary>
        public bool isHoveringLeft;
        public VRTK_StraightPointerRenderer pointerRendererLeft;
        public VRTK_Pointer pointerLeft;
        public VRTK_ControllerEvents controllerEventsLeft;

        [Header("VR - Right controller / hover")]
        private GameObject rightHover;
        /// <summary>
        /// Right controller's hover flag, read by the right touchpad release handler and by the
        /// MenuR click check.
        /// </summary>
        public bool isHovering;
        public VRTK_StraightPointerRenderer pointerRenderer;
        public VRTK_Pointer pointer;
        public VRTK_ControllerEvents controllerEvents;

        /// <summary>
        /// Must carry a GV_DataPanelManager, which is looked up on each panel creation.
        /// </summary>
        public GameObject panelMan;

        [Header("Interaction Input")]
        private int fingerID = -1;

        // Moblie Timing Variales
        public bool inputOnDown = false;
        /// <summary>
        /// These input flags are written only by RunInputListener, from the phase of touch 0.
        /// </summary>
        public bool inputOnUp = false;
        public bool inputIsDown = false;
        public bool inputIsUp = false;
        /// <summary>
        /// When true, Awake leaves mode at its serialized value instead of asking the Player
        /// component.
        /// </summary>
        public bool NewScene = false;

        // Handeling Previous Input State
        private bool clicked = false;
        /// <summary>
        /// While false, Update clears gene highlights at the start of every frame.
        /// </summary>
        private bool TestMode = false;
        // ****
        // End Of Mobile Fields
        // ****

        public static bool VRControllerClick_left;
        /// <summary>
        /// Static touchpad-down flags per hand, true between press and release events and shared by
        /// all instances.
        /// </summary>
        public static bool VRControllerClick_right;

        /// <summary>
        /// Sets one-frame down/up flags and held flags from the phase of touch 0; with no touches
        /// only inputOnUp is reset. It is called once from Start in Mobile mode, so the flags
        /// describe that frame.
        /// </summary>
        private void RunInputListener()
        {
            print("###RunInputListener");
            if (Input.touchCount == 0)
            {
                print("###ENDEDDD");
                inputOnUp = false;
                return;
            }
            Touch input = Input.GetTouch(0);

            // Check Touch Input
            if (input.phase == TouchPhase.Began)
            {
                print("###BEGAN");
                // Time to handle the timeing issue
                inputOnDown = true; // On Down
                inputOnUp = false;

                // For Update
                inputIsDown = true;
                inputIsUp = false;
            } else {
                inputOnDown = false;
            }

            // Check Touch Output
            if (input.phase == TouchPhase.Ended)
            {
                print("###ENDED");
                inputOnDown = false;
                inputOnUp = true; // On Up

                // For Update
                inputIsDown = false;
                inputIsUp = true;
            }
            else
            {
                print("###ENDEDD");
                inputOnUp = false;
            }
            print("###ENDEDDDD" + Input.touchCount);
        }

        private void Awake()
        {
            // mode must be known before Start builds hover objects and listeners from it; Awake
            // runs first, so it is read here.
            if (!NewScene) {
                mode = Player.GetComponent<Player>().GetModeType();
            }
            fingerID = 0;
        }

        // ---- START ****
        private void Start()
        {
            // The spline has to exist before Update builds any hover mesh.
            InitializeSpline();

            // Touchpad listeners are wired only in VR; the other modes poll input in Update.
            if (mode == "Vr")
            {
                VRControlListeners();
            }

            SetupHoverObjects();

            if (mode == "Mobile") {
                RunInputListener();
            }
        }

        // ---- UPDATE ****
        private void Update()
        {
            if (!TestMode)
            {
                // Highlights are cleared every frame and re-shown by CreateHoverMesh only while a
                // ray still hits the model, so they vanish as soon as hovering stops.
                GenomeManager.Instance.GV_DisplayGenes.ClearHighlightedGenes();
            }
            // Hover must run before the click check because it sets the hovering flags and
            // bp_Start/bp_End that the click uses. On Mobile and Ar it also clears isHoveringMouse
            // when no finger is down, which keeps the click check from reading a touch that does
            // not exist.
            HoverEffectUniversal();
            CheckClick();
        }

        // --- HELPER ****
        private void CheckClick()
        {
            // A mode matching no case handles no clicks.
            switch (mode)
            {
                case "Screen":
                    CheckClick_Screen();
                    break;
                case "Vr":
                    CheckClick_VR();
                    break;
                case "Mobile":
                    CheckClick_Mobile();
                    break;
                case "Ar":
                    CheckClick_Ar();
                    break;
            }
        }


        // Check to see if clicked. Make sure we're hovering over a model
        // Also we should make sure that the cursor is not touching a UI object
        private void CheckClick_Screen()
        {
            // GetMouseButtonDown is true only on the press frame, so one press gives one click;
            // presses over any EventSystem raycast result are ignored.
            if (Input.GetMouseButtonDown(0) && isHoveringMouse && !IsPointerOverUIObject())
            {
                RunClickAction();
            }
        }

        // Check Click - VR
        private void CheckClick_VR()
        {
            // Polls the "MenuR" input button; the touchpad path saves hovers through the release
            // listeners instead.
            if (isHovering && Input.GetButtonDown("MenuR"))
            {
                RunClickAction();
            }
        }


        /// <summary>
        /// A click fires on the frame a single finger lifts while the model is still hovered and
        /// the finger is not over UI; two or more fingers create no panel.
        /// </summary>
        private void CheckClick_Mobile()
        {
            print("***CheckClick_Mobile1");
            // isHoveringMouse is false whenever no finger is down, because HoverEffect_Mobile
            // clears it, so the short-circuit keeps IsTouchOverUIObject and GetTouch(0) from
            // running with zero touches.
            if (isHoveringMouse && !(IsTouchOverUIObject()))
            {
                print("***CheckClick_Mobile2");
                // It seems that in new releases of Unity, Input.GetTouch(0) locks the app into the first touched finger until after a touchUp event.
                // If DataPanel UI buttons are pressed after a long enough time after the first touch, Input.GetTouch(0) would then refer to the touch on that button
                // and it would replace the finger used for the input tracking code, leaving this board unable to be added to the screen.
                // Input.GetTouch(0) is therefore used directly on up, assuming we should not capture a board creation with more than one finger on the screen at once
                var input = Input.GetTouch(0);
                if(Input.touchCount == 1){
                    print("***CheckClick_Mobile3");
                    if(input.phase == TouchPhase.Ended && input.phase != TouchPhase.Began){
                        print("***CheckClick_Mobile4");
                        RunClickAction();
                    }
                }
            }
        }


        /// <summary>
        /// Applies the same release-to-click rule as CheckClick_Mobile in Ar mode, where
        /// HoverEffect_Ar maintains the hover flag.
        /// </summary>
        private void CheckClick_Ar()
        {
            print("***CheckClick_Ar");
            if (isHoveringMouse && !(IsTouchOverUIObject()))
            {
                print("***CheckClick_Ar");
                // It seems that in new releases of Unity, Input.GetTouch(0) locks the app into the first touched finger until after a touchUp event.
                // If DataPanel UI buttons are pressed after a long enough time after the first touch, Input.GetTouch(0) would then refer to the touch on that button
                // and it would replace the finger used for the input tracking code, leaving this board unable to be added to the screen.
                // Input.GetTouch(0) is therefore used directly on up, assuming we should not capture a board creation with more than one finger on the screen at once
                var input = Input.GetTouch(0);
                if(Input.touchCount == 1){
                    print("***CheckClick_Mobile3");
                    if(input.phase == TouchPhase.Ended && input.phase != TouchPhase.Began){
                        print("***CheckClick_Mobile4");
                        RunClickAction();
                    }
                }
            }
        }

        /// <summary>
        /// GenerateMesh copies the current screen hover into a new object, and the copy is then
        /// registered under the bp_Start-bp_End key; this path relies on mouseHover, which exists
        /// only in non-VR modes.
        /// </summary>
        private void RunClickAction()
        {
            // If we've clicked and are hovering over a model, generate a hovered mesh
            generateDataPanelAndHover(GenerateMesh(), bp_Start, bp_End);
        }

        // -- HOVER ****
        // Write hover codes for HUD and VR

        // ====
        // Check Hover - Screen
        // ====
        // Peforms the code will run the hover part of Phase Two
        private void HoverEffectUniversal()
        {
            switch (mode)
            {
                case "Screen":
                    HoverEffect_Screen();
                    break;
                case "Vr":
                    HoverEffect_VR();
                    break;
                case "Mobile":
                    HoverEffect_Mobile();
                    break;
                case "Ar":
                    HoverEffect_Ar();
                    break;
            }

        }

        // Perform Hover - Screen
        private void HoverEffect_Screen()
        {

            // Only colliders whose parent is named "ModelVisuals" count as the model; any other
            // hit, or no hit, hides the hover mesh.
            RaycastHit hit = GetHitPoint("Screen");
            if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
            {
                isHoveringMouse = true;
                CreateHoverMesh(hit, mode);
            }
            else {
                isHoveringMouse = false;
                mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                touchedSegment_2D = null;
            }
        }

        // Perform Hover - VR: Pointer Controller
        //
        private void HoverEffect_VR()
        {
            // The left and right controllers are tested one after the other each frame, each with
            // its own hover object. Both hits run CreateHoverMesh, so when both controllers hit,
            // bp_Start/bp_End come from the right controller.
            if (mode == "Vr")
            {
                RaycastHit hit = GetHitPoint("Vr/Left");
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    isHovering = true;
                    CreateHoverMesh(hit, "Vr/Left");
                }
                else
                {
                    isHoveringLeft = false;
                    leftHover.GetComponent<MeshFilter>().sharedMesh = null;
                }

                hit = GetHitPoint("Vr/Right");
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    isHovering = true;
                    CreateHoverMesh(hit, "Vr/Right");
                }
                else
                {
                    isHovering = false;
                    rightHover.GetComponent<MeshFilter>().sharedMesh = null;
                }
            }
        }

        // Perform Hodm - Mobile: Screen Up
        private bool HoverEffect_MobilePanels() {
            // Returns true when touch hover must be suppressed: a panel was just dropped, a panel
            // is selected, or touch pointer 0 is over a UI object.
            int pointerId = 0;
            // The dropped flag is consumed here, so only the frame that sees it is suppressed for
            // the drop.
            if (GenomeManager.Instance.GV_DataPanelManager.selectedPanelDropped) {
                GenomeManager.Instance.GV_DataPanelManager.selectedPanelDropped = false;
                return true;
            }
            if (GenomeManager.Instance.GV_DataPanelManager.selectedPanel != null) {
                return true;
            }
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(pointerId)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Touch hover is suppressed while panels are in use, raycast while exactly one finger is
        /// down and cleared with no fingers. With two or more fingers neither branch runs, so the
        /// previous hover state is kept.
        /// </summary>
        private void HoverEffect_Mobile() {
            // If a panel is being manipulated
            if (HoverEffect_MobilePanels() || GenomeManager.Instance.GV_DataPanelManager.selectedPanel != null)
            {
                print("**** B");
                isHoveringMouse = false;
                mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                touchedSegment_2D = null;
                // HoverEffectDisabled is used for panel use and for no touch, and HoverEffectOff
                // for a touch that misses the model.
                MobileHover.HoverEffectDisabled();
                return;
            }

            // Perform this if hovering on 3D model
            if (Input.touchCount == 1)
            {
                print("**** C");
                RaycastHit hit = GetHitPoint("Mobile");
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    print("**** C1");
                    isHoveringMouse = true;
                    CreateHoverMesh(hit, mode);
                    MobileHover.HoverEffectOn();
                // Perform this if not hovering on 3D model
                }
                else {
                    print("**** C2");
                    isHoveringMouse = false;
                    mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                    touchedSegment_2D = null;
                    MobileHover.HoverEffectOff();
                }
            }
            // Perform this if no touch is occuring
            else if (Input.touchCount == 0)
            {
                print("**** D");
                isHoveringMouse = false;
                mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                touchedSegment_2D = null;
                MobileHover.HoverEffectDisabled();
            }
        }

        // Perform Hodm - AR: Screen Up
        private void HoverEffect_Ar() {
            // If a panel is being manipulated
            if (HoverEffect_MobilePanels() || GenomeManager.Instance.GV_DataPanelManager.selectedPanel != null)
            {
                print("**** B");
                isHoveringMouse = false;
                mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                touchedSegment_2D = null;
                // Mirrors HoverEffect_Mobile but drives ArHover and raycasts through
                // GetHitPoint("Ar").
                this.ArHover.HoverEffectDisabled();
                return;
            }

            // Perform this if hovering on 3D model
            if (Input.touchCount == 1)
            {
                print("**** C");
                RaycastHit hit = GetHitPoint("Ar");
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    print("**** C1");
                    isHoveringMouse = true;
                    CreateHoverMesh(hit, mode);
                    this.ArHover.HoverEffectOn();
                // Perform this if not hovering on 3D model
                }
                else {
                    print("**** C2");
                    isHoveringMouse = false;
                    mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                    touchedSegment_2D = null;
                    this.ArHover.HoverEffectOff();
                }
            }
            // Perform this if no touch is occuring
            else if (Input.touchCount == 0)
            {
                print("**** D");
                isHoveringMouse = false;
                mouseHover.GetComponent<MeshFilter>().sharedMesh = null;
                touchedSegment_2D = null;
                this.ArHover.HoverEffectDisabled();
            }
        }

        /// <summary>
        /// Routes by mode string: the three VR names go to the controller pointers, Mobile and Ar
        /// cast from touch 0, and anything else casts from the mouse.
        /// </summary>
        private RaycastHit GetHitPoint(string m, string controller = "Screen")
        {
            if (m == "Vr" || m == "Vr/Left" || m == "Vr/Right")
            {
                return GetHitPointVR(m);
            }
            else if (m == "Mobile") {
                return GetHitPointMobile();
            } else if (m == "Ar") {
                return GetHitPointAr();
            }
            else {
                return GetHitPointScreen();
            }
        }
        private RaycastHit GetHitPointScreen()
        {
            RaycastHit hit = new RaycastHit();
            // Casts from the main camera through the mouse position; with no hit the default
            // RaycastHit has a null collider, which callers test.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    Vector3 hitPoint = hit.point;
                }
            }
            return hit;
        }
        private RaycastHit GetHitPointMobile() {
            RaycastHit hit = new RaycastHit();
            // Input.GetTouch(0) needs at least one touch; HoverEffect_Mobile calls this only when
            // touchCount is 1.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))
            {
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    Vector3 hitPoint = hit.point;
                }
            }
            return hit;
        }
        // AR
        private RaycastHit GetHitPointAr() {
            RaycastHit hit = new RaycastHit();
            // Same touch-0 cast as the Mobile path; HoverEffect_Ar calls it only when exactly one
            // finger is down.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))
            {
                if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
                {
                    Vector3 hitPoint = hit.point;
                }
            }
            return hit;
        }

        private RaycastHit GetHitPointVR(string controller)
        {
            RaycastHit hit;
            if (controller == "Vr/Left")
            {
                // Uses the pointer renderer's current destination hit instead of a new physics
                // raycast.
                hit = pointerRendererLeft.GetDestinationHit();
            } else {
                hit = pointerRenderer.GetDestinationHit();
            }

            if (hit.collider != null && hit.collider.transform.parent.name == "ModelVisuals")
            {
                if (hit.collider != null)
                {
                    Vector3 hitPoint = hit.point;
                }
            }
            else
            {
                rightHover.GetComponent<MeshFilter>().sharedMesh = null;
                isHovering = false;
            }
            return hit;
        }

        /// <summary>
        /// Builds the hover for one hit. It finds the model segment under the hit, highlights its
        /// genes, derives the base-pair window, builds the mesh and shows it on the hover object
        /// that the controller argument selects.
        /// </summary>
        private void CreateHoverMesh(RaycastHit hit, string controller)
        {
            // A hit without a collider means nothing was struck, so no hover is built.
            if (!hit.collider)
            {
                return;
            }

            Vector3 hitPos = hit.point;

            // Determine segment data
            GV_Segment segment = new GV_Segment();
            segment.sourceFile = GenomeManager.Instance.enabledModel;
            List<GV_DataPoint> points = GenomeManager.Instance.enabledModelClass.Points;
            List<GV_DataPoint> pointList = new List<GV_DataPoint>();
            // Points are copied with positions multiplied by the "Model Scale" setting so they
            // share the hit point's space; for example, a point at (1,2,0) with scale 2 becomes
            // (2,4,0). The model's own points are left as they are.
            foreach (GV_DataPoint point in points)
            {
                GV_DataPoint scaledPoint = new GV_DataPoint();
                scaledPoint.Bp_index = point.Bp_index;
                scaledPoint.Index = point.Index;
                scaledPoint.SourceFile = point.SourceFile;
                scaledPoint.Position = point.Position * (PlayerPrefs.GetInt("Model Scale"));
                pointList.Add(scaledPoint);
            }
            // The hit lies on one of the two segments that meet at the closest point, and
            // closestIsBefore picks which one. The first point always pairs with its successor and
            // the last with its predecessor, so both indices stay in range for two or more points.
            GV_DataPoint closestPoint = FindClosestDataPoint(hitPos, pointList);
            GV_DataPoint firstPoint;
            GV_DataPoint secondPoint;
            if (closestIsBefore(hitPos, closestPoint, pointList))
            {
                firstPoint = closestPoint;
                secondPoint = pointList[pointList.IndexOf(closestPoint) + 1];
            }
            else
            {
                firstPoint = pointList[pointList.IndexOf(closestPoint) - 1];
                secondPoint = closestPoint;
            }
            segment.start = firstPoint;
            segment.end = secondPoint;

            // Show genes of selected section
            GenomeManager.Instance.GV_DisplayGenes.ShowHighlightedGenes(segment, hit);

            // Create hover mesh
            Matrix4x4 localSpaceMat =
                Matrix4x4.TRS(GenomeManager.Instance.currentModelObj.transform.position, Quaternion.identity, Vector3.one);

            // t is the hit's relative position along the segment. For example, start (0,0,0), end
            // (2,0,0) and hit (1.5,1,0) project to a length of 1.5, giving t = 0.75.
            float t = GetProjectedRelativeDistance(hit, segment);
            // bp_Start and bp_End are computed with width as it stands before the mesh call on the
            // next line reloads it from PlayerPrefs.
            CalculateBasePairsImplicatedByHover(t, firstPoint, secondPoint, pointList);
            Mesh outputMesh = CreateHoverMesh(t, segment);

            // Each triangle is appended again with its second and third vertices swapped, which
            // reverses the winding so the mesh shows from both sides under back-face culling; the
            // triangle count doubles.
            List<int> triangles = new List<int>(outputMesh.triangles);
            for (int i = 0; i < outputMesh.triangles.Length / 3; i++)
            {
                triangles.Add(outputMesh.triangles[3 * i]);
                triangles.Add(outputMesh.triangles[3 * i + 2]);
                triangles.Add(outputMesh.triangles[3 * i + 1]);
            }
            outputMesh.triangles = triangles.ToArray();
            // touched keeps the latest hovered segment from any controller.
            touched = segment;
            // The controller string picks the target object; Screen, Mobile and Ar pass mode, so
            // they fall to the default screen hover.
            switch (controller)
            {
                case "Vr/Left":
                    leftHover.GetComponent<MeshFilter>().sharedMesh = outputMesh;
                    leftHover.GetComponent<HoverElement>().hitPosition = hitPos;
                    isHoveringLeft = true;
                    break;
                case "Vr/Right":
                    rightHover.GetComponent<MeshFilter>().sharedMesh = outputMesh;
                    rightHover.GetComponent<HoverElement>().hitPosition = hitPos;
                    isHovering = true;
                    break;
                default:
                    mouseHover.GetComponent<MeshFilter>().sharedMesh = outputMesh;
                    mouseHover.GetComponent<HoverElement>().hitPosition = hitPos;
                    isHoveringMouse = true;
                    break;
            }
        }

        // -- POINTING ACTION ****

        // Check to see if Pointer is over UI Object
        // This method can only be used in screen mode or vr mode
        // It cannot be used in mobile because it will say that it's over UI elements
        // Pointer over UI Elements prevents the data panel from being instantitiated
        private bool IsPointerOverUIObject()
        {
            // Raycasts every EventSystem raycaster at the mouse position; any result at all counts
            // as being over UI.
            PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        // Airtight checker for mobile UI clicking:
        // This method can only be used in mobile mode
        // It cannot be used in screen and vr because it does not pplay with mouse as a touch
        // We only want to exit out of this method if it's a mobile UI element click
        // Otherwise, this board will stop working in mobile mode
        private bool IsTouchOverUIObject()
        {
            // Runs the same test at the position of touch 0, so callers must ensure a touch
            // exists.
            PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            Touch input = Input.GetTouch(0);
            eventDataCurrentPosition.position = new Vector2(input.position.x, input.position.y);
            List<RaycastResult> results = new List<RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        // -- HOVER FOR VR CONTROL ****

        // VR: Setup the click event Listeners
        // Resource: https://vrtoolkit.readme.io/docs/controller-events
        // Setup the mode chage value in thie method
        private void VRControlListeners()
        {
            // Subscribed once in Start and never removed. A press only records the button state,
            // and a release saves a hover.
            controllerEvents.TouchpadPressed += VRClickPressed_right;
            controllerEvents.TouchpadReleased += VRClickReleased_right;
            controllerEventsLeft.TouchpadPressed += VRClickPressed_left;
            controllerEventsLeft.TouchpadReleased += VRClickReleased_left;
        }

        private void VRClickPressed_left(object sender, ControllerInteractionEventArgs e)
        {
            VRControllerClick_left = true;
        }
        private void VRClickReleased_left(object sender, ControllerInteractionEventArgs e)
        {
            VRControllerClick_left = false;
            // The left flag from the last hover frame decides whether this release saves the left
            // hover.
            if (isHoveringLeft)
            {
                RunClickActionVR(leftHover);
            }

        }
        private void VRClickPressed_right(object sender, ControllerInteractionEventArgs e)
        {
            VRControllerClick_right = true;

        }
        private void VRClickReleased_right(object sender, ControllerInteractionEventArgs e)
        {
            VRControllerClick_right = false;
            // The right flag from the last hover frame decides whether this release saves the
            // right hover.
            if (isHovering)
            {
                RunClickActionVR(rightHover);

            }
        }

        /// <summary>
        /// Copies the given controller's hover mesh and hit position into a new "saved" object
        /// under HoverVisuals, then registers it under the current bp_Start-bp_End key.
        /// </summary>
        private void RunClickActionVR(GameObject hoverObj)
        {
            GameObject savedHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
            savedHover.name = "saved";
            savedHover.GetComponent<MeshFilter>().sharedMesh = hoverObj.GetComponent<MeshFilter>().sharedMesh;
            savedHover.GetComponent<HoverElement>().hitPosition = hoverObj.GetComponent<HoverElement>().hitPosition;
            // A range that is already saved is refused and the copy destroyed, so that range gets
            // no second entry or panel here.
            if (!savedHovers.TryAdd((bp_Start).ToString() + "-" + (bp_End).ToString(), savedHover))
            {
                Destroy(savedHover);
                return;
            }

            // Exceptions from panel creation are swallowed, and the hover stays registered in
            // savedHovers even when no panel was made.
            try
            {
                panelMan.GetComponent<GV_DataPanelManager>().GenerateDataPanel(bp_Start, bp_End, savedHover, "Pointer", "");
            }
            catch (Exception ) { }
        }

        // ---- START ****
        // -- SetupHoverObjects ****
        // Create the Hover objects
        // Instantiate the prefabs as objects and set the game object's name to a string that
        // identifies its expected content. DO NOT USE `mode` bracket call for setting up the hover
        // object bodies
        //
        // In Update(), these objects will be positioned and shaped
        private void SetupHoverObjects()
        {
            // Needs a scene object named "HoverVisuals" as parent. VR gets one hover per hand,
            // Mobile, Ar and Screen each get the single mouseHover, and any other mode creates
            // none.
            if (mode == "Vr")
            {
                leftHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
                leftHover.name = "LeftHover";
                rightHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
                rightHover.name = "RightHover";
            }
            else if (mode == "Mobile") {
                mouseHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
                mouseHover.name = "MouseHover";
            }
            else if (mode == "Ar") {
                mouseHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
                mouseHover.name = "MouseHover";
            }
            else if (mode == "Screen")
            {
                mouseHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
                mouseHover.name = "MouseHover";
            }
        }

        public void deleteSavedHovers()
        {
            // Each saved object is destroyed before the dictionary is replaced, so the collection
            // is not changed while it is enumerated.
            foreach (GameObject g in savedHovers.Values)
            {
                Destroy(g);
            }
            savedHovers = new Dictionary<string, GameObject>();
        }

        public void dataPanelDeleted(int s, int e)
        {
            Debug.Log("data panel deleted");
            // The key is rebuilt as "start-end", so 0 and 4500 give "0-4500"; a range that was
            // never saved makes the indexer throw KeyNotFoundException.
            Destroy(savedHovers[s + "-" + e]);
            savedHovers.Remove(s + "-" + e);            
        }

        public void generateDataPanelAndHover(GameObject hover, int start, int end)
        {
            // Keys look like "1500-7500"; a duplicate range destroys the passed hover and returns
            // without a panel.
            if (!savedHovers.TryAdd((start).ToString() + "-" + (end).ToString(), hover))
            {
                Destroy(hover);
                return;
            }
            try
            {
                panelMan.GetComponent<GV_DataPanelManager>().GenerateDataPanel(start, end, hover, "Pointer", "");
            }
            catch (Exception ) { }
        }

        public void generateDataPanelAndHover_GeneSearch(GameObject hover, int start, int end, string key)
        {
            // Dictionary.Add throws ArgumentException for a range that is already present, and
            // because it sits outside the try, that exception reaches the caller.
            savedHovers.Add((start).ToString() + "-" + (end).ToString(), hover);
            try
            {
                panelMan.GetComponent<GV_DataPanelManager>().GenerateDataPanel(start, end, hover, "GeneSearch", key);
            }
            catch (Exception ) { }
        }

        private GameObject GenerateMesh()
        {
            GameObject savedHover = Instantiate(hoverPrefab, GameObject.Find("HoverVisuals").transform);
            savedHover.name = "saved";
            // The saved object takes mouseHover's current mesh and hit position, so this must run
            // in a mode that created mouseHover.
            savedHover.GetComponent<MeshFilter>().sharedMesh=mouseHover.GetComponent<MeshFilter>().sharedMesh;
            savedHover.GetComponent<HoverElement>().hitPosition = mouseHover.GetComponent<HoverElement>().hitPosition;
            return savedHover;
            
        }

        // -- Hover HELPered METHODS ****

        private GV_DataPoint FindClosestDataPoint(Vector3 pos, List<GV_DataPoint> points)
        {
            // Starts from a large sentinel distance; an empty list returns a new default point.
            float minDistance = 1e9f;
            GV_DataPoint closestPoint = new GV_DataPoint();

            foreach (GV_DataPoint p in points)
            {
                float distance = Vector3.Distance(pos, p.Position);
                if (distance < minDistance)
                {
                    closestPoint = p;
                    minDistance = distance;
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Returns true when the hit lies on the segment from the closest point to the next one,
        /// and false for the segment from the previous point. Endpoints are forced: index 0 can
        /// only pair forward and the last index only backward.
        /// </summary>
        private bool closestIsBefore(Vector3 pos, GV_DataPoint closest, List<GV_DataPoint> points)
        {
            int ix = points.IndexOf(closest);
            if (ix == 0)
            {
                return true;
            }
            else if (ix == points.Count - 1)
            {
                return false;
            }
            GV_DataPoint before = points[ix - 1];
            GV_DataPoint after = points[ix + 1];
            Vector3 beforeDirection = (closest.Position - before.Position).normalized;
            Vector3 afterDirection = (closest.Position - after.Position).normalized;
            Vector3 currentDirection = (closest.Position - pos).normalized;
            // Compares unit directions, since closest-minus-before and closest-minus-hit point the
            // same way when the hit lies between before and closest. For example, with before
            // (0,0,0), closest (1,0,0), after (2,0,0) and hit (0.7,0.1,0), currentDirection is
            // near (1,0,0) like beforeDirection, so false is returned.
            if (Vector3.Distance(beforeDirection, currentDirection) < Vector3.Distance(afterDirection, currentDirection))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Divides the length of the hit's projection onto the segment by the segment's length.
        /// Because it uses a magnitude, the ratio is non-negative even when the hit projects behind
        /// the start, and it exceeds 1 past the end.
        /// </summary>
        public static float GetProjectedRelativeDistance(RaycastHit hit, GV_Segment segment)
        {
            Vector3 projectedHitPos = Vector3.Project(hit.point - segment.start.Position,
                segment.end.Position - segment.start.Position);
            return projectedHitPos.magnitude / (segment.end.Position - segment.start.Position).magnitude;
        }

        private void CalculateBasePairsImplicatedByHover(float t, GV_DataPoint firstPoint, GV_DataPoint secondPoint, List<GV_DataPoint> points)
        {
            // Interpolates the hovered base pair and centres the window on it, clamped to 0 and to
            // the last point's Bp_index. For example, Bp_index values 1000 and 3000 with t 0.25
            // give 1500; a width of 6000 then gives bp_Start -1500, clamped to 0, and bp_End 4500
            // unless the last point lies below that.
            int interpolatedBasePair = System.Convert.ToInt32(firstPoint.Bp_index + (secondPoint.Bp_index - firstPoint.Bp_index) * t);
            bp_Start = interpolatedBasePair - (width / 2);
            if (bp_Start < 0)
            {
                bp_Start = 0;
            }
            bp_End = interpolatedBasePair + (width / 2);
            if (bp_End > points[points.Count - 1].Bp_index)
            {
                bp_End = points[points.Count - 1].Bp_index;
            }
        }

        private GV_Spline spline;
        private void InitializeSpline()
        {
            // Built once in Start; the second argument scales with the genome's scale.
            spline = new GV_Spline(5, 0.012f * GenomeManager.Instance.GenomeScale);
        }

        /// <summary>
        /// Reloads width from the "Sequence Selection" setting, rounds the interpolated base pair
        /// and requests the mesh over that window. Mathf.Lerp clamps t to 0..1, and the window's
        /// lower end is floored at 0 while the upper end is not capped here.
        /// </summary>
        private Mesh CreateHoverMesh(float t, GV_Segment segment)
        {
            width = PlayerPrefs.GetInt("Sequence Selection") * 2000;
            int basePair = Mathf.RoundToInt(Mathf.Lerp(segment.start.Bp_index, segment.end.Bp_index, t));

            return RenderMeshPartial(Mathf.Max(0, basePair - (width / 2)), basePair + (width / 2), GenomeManager.Instance.enabledModelClass, scale: 1.8f);
        }

        /// <summary>
        /// Finds the segments that contain the two window ends and expresses each end as a fraction
        /// of its segment. It then hands the spline the control points spanning them, plus one
        /// extra neighbour on each side where one exists.
        /// </summary>
        private Mesh RenderMeshPartial(int bpStart, int bpEnd, GV_Model model, float scale)
        {
            float unitScale = 1f;
            int startIndex = BinarySearchRenderedPoints(bpStart, model);
            int endIndex = BinarySearchRenderedPoints(bpEnd, model);
            GV_DataPoint dataPointOne = model.Points[startIndex];
            GV_DataPoint dataPointTwo = model.Points[startIndex + 1];
            GV_DataPoint dataPointThree = model.Points[endIndex];
            GV_DataPoint dataPointFour = model.Points[endIndex + 1];
            // For example, a bpStart of 1500 inside a segment from 1000 to 2000 gives a
            // startInterp of 0.5.
            float startInterp = (float)(bpStart - dataPointOne.Bp_index) / (dataPointTwo.Bp_index - dataPointOne.Bp_index);
            float endInterp = (float)(bpEnd - dataPointThree.Bp_index) / (dataPointFour.Bp_index - dataPointThree.Bp_index);


            // Spline interpolation is not easy to make only a piece of the model. Because of this, we use points in an array to represent the spline within our window. The number of points adjacent to those rendered is determined by the game specifications set in the UnityEngine Editor.
            List<Vector3> pointList = new List<Vector3>();
            bool dataPointPrior = false;
            bool dataPointAfter = false;
            // For example, with startIndex 4 and endIndex 6 out of 20 points, point 3 is added
            // here, the loop adds points 4 through 7, and point 8 is added below. Both flags are
            // then true, telling the spline that the outer points are only neighbours.
            if (startIndex > 0)
            {
                dataPointPrior = true;
                pointList.Add(model.Points[startIndex - 1].Position * unitScale);
            }
            for (int i = 0; i < endIndex - startIndex + 2; i++)
            {
                pointList.Add(model.Points[startIndex + i].Position * unitScale);
            }
            if (endIndex < model.Points.Count - 2)
            {
                dataPointAfter = true;
                pointList.Add(model.Points[endIndex + 2].Position * unitScale);
            }
            // The step count comes from the scene's "RenderSystem" object, which is looked up on
            // every call.
            int steps = GameObject.Find("RenderSystem").GetComponent<GV_RenderSystem>().interpolateSteps;

            return spline.CreateMesh(pointList.ToArray(), steps, startInterp, endInterp, dataPointPrior, dataPointAfter, scale);
        }

        /// <summary>
        /// Finds i with points[i].Bp_index &lt;= position &lt; points[i+1].Bp_index over i in
        /// 0..Count-2, assuming Bp_index ascends. A position below the first point ends at 0 and
        /// one at or past the last point ends at Count-2, so with two or more points the result can
        /// be paired with i+1.
        /// </summary>
        public static int BinarySearchRenderedPoints(int position, GV_Model model)
        {
            List<GV_DataPoint> points = model.Points;
            int first = 0;
            int last = points.Count - 2;
            int ix = 0;

            while (first <= last)
            {
                ix = (last + first) / 2;
                if (position < points[ix].Bp_index)
                {
                    last = ix - 1;
                }
                else if (position >= points[ix + 1].Bp_index)
                {
                    first = ix + 1;
                }
                else
                {
                    return ix;
                }
            }
            return ix;
        }
    }
}
