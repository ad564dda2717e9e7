/*
 * Turns VR controller and desktop input into player movement and model scaling. Start detects the
 * headset family from the XR device model and caches the GV_User. Each Update with XR enabled
 * queues a move command built from the trigger axes and reads the touchpads to scale the models
 * container. Without XR, it scales from the mouse wheel unless the right mouse button is held. All
 * scaling goes through one method that adds to the stored model size, clamps it and applies it.
 * The lock mode flag stops movement commands while it is set, and the menu methods open or
 * register the main menu.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;
using VRKeyboard;
using VRTK;
using UnityEngine.Experimental.XR;
using UnityEngine.XR;

namespace GenomeBrowser
{
    public class GV_UserControls : MonoBehaviour
    {
        [HideInInspector]
        public CursorLockMode previousCursorLockMode;

        [Header("Standard Controls")]
        public KeyCode OpenMenuKey = KeyCode.M;
        public KeyCode LockModeKey = KeyCode.Space;
        /// <summary>
        /// frameNumber stops growing once it passes this value, 136 frames after start.
        /// </summary>
        private int openMenuFrame = 135;

        [Header("Prefabs")]
        public GameObject mainMenuPrefab;
        public GameObject modelsContainer;

        /// <summary>
        /// While true, UpdateVRControls queues no movement; flipped by ToggleLockMode.
        /// </summary>
        private bool lockedMode;
        private float positionSpeed;
        private int frameNumber;

        public GameObject userGameObject;
        private GV_User user;
        private VRTK_ControllerReference rightControllerRef;
        private VRTK_ControllerReference leftControllerRef;

        private Vector2 previousTrackPosL;
        private Vector2 previousTrackPosR;

        private string VRmodel;
        private string modelInfo;

        private SteamVR_Controller.Device deviceR;
        private GameObject ControllerL;
        private GameObject ControllerR;
        private SteamVR_Controller.Device deviceL;
        private SteamVR_TrackedObject trackedObjectR;
        private SteamVR_TrackedObject trackedObjectL;

        /// <summary>
        /// Set when a touchpad is not held, so the next ReadTrack call on that side takes its
        /// current position as the baseline instead of measuring a jump from an old position.
        /// </summary>
        Boolean resetPreviousTrackPositionL;
        Boolean resetPreviousTrackPositionR;

        void Start()
        {
            // Any model name that does not contain oculus, including an empty one, is treated as
            // vive.
            modelInfo = XRDevice.model.ToLower();

            if (modelInfo.Contains("oculus"))
            {
                VRmodel = "oculus";
            }
            else
            {
                VRmodel = "vive";
            }

            // Without XR, the stored movespeed is overwritten with 2.5 before it is read.
            if (!XRSettings.enabled)
            {
                PlayerPrefs.SetFloat("movespeed", 2.5f);
            }

            positionSpeed = PlayerPrefs.GetFloat("movespeed");

            user = userGameObject.GetComponent<GV_User>();
            rightControllerRef = VRTK_ControllerReference.GetControllerReference(SDK_BaseController.ControllerHand.Right);
            leftControllerRef = VRTK_ControllerReference.GetControllerReference(SDK_BaseController.ControllerHand.Left);
            Cursor.lockState = CursorLockMode.None;
        }

        void Update()
        {
            // Makes sure we wait for the lockstate to get properly set from other functions we left on start such as Main Menu Controller
            if (frameNumber <= openMenuFrame)
            {
                frameNumber++;
            }
            
            // The device model can still be empty at Start, so detection is retried each frame
            // until a name is reported.
            if (modelInfo.Equals(""))
            {
                modelInfo = XRDevice.model.ToLower();

                if (modelInfo.Contains("oculus"))
                {
                    VRmodel = "oculus";
                }
                else
                {
                    VRmodel = "vive";
                }
            }

            // Replaces the Start value every frame with the Player Speed integer preference, so
            // the movespeed value only holds until the first Update; a missing key gives 0.
            positionSpeed = PlayerPrefs.GetInt("Player Speed");

            if (XRSettings.enabled)
            {
                this.UpdateVRControls();
                UpdateScaleControls();
            }

            if (!XRSettings.enabled)
            {
                // Holding the right mouse button suppresses wheel scaling; otherwise the wheel
                // delta is added directly to the model size.
                if (Input.GetAxis("Mouse ScrollWheel") != 0f && !Input.GetKey(KeyCode.Mouse1))
                {
                    updateScaleFromMouseScroll(Input.GetAxis("Mouse ScrollWheel"));
                }
            }
            
            
        }

        /// <summary>
        /// While either device is missing, both controllers are looked up by name every frame and
        /// read once. Any exception, such as a controller object not being found, is swallowed, so
        /// that side is simply skipped for the frame. Once both devices are cached, the else branch
        /// reads them each frame without lookups.
        /// </summary>
        private void UpdateScaleControls()
        {
            if ((deviceR == null || deviceL == null))
            {
                try
                {
                    ControllerR = GameObject.Find("Controller (right)");
                    SteamVR_TrackedObject trackedObject = ControllerR.GetComponent<SteamVR_TrackedObject>();
                    deviceR = SteamVR_Controller.Input((int) trackedObject.index);

                    var VrInputR = deviceR.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    // Scaling only happens while the pad is both touched and clicked; otherwise
                    // that side is marked so the next read starts from a fresh baseline.
                    if (deviceR.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceR.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        this.ReadTrackR(VrInputR);
                    }
                    else
                    {
                        resetPreviousTrackPositionR = true;
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    ControllerL = GameObject.Find("Controller (left)");
                    SteamVR_TrackedObject trackedObject = ControllerL.GetComponent<SteamVR_TrackedObject>();
                    deviceL = SteamVR_Controller.Input((int) trackedObject.index);

                    var VrInput = deviceL.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    if (deviceL.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceL.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        this.ReadTrackL(VrInput);
                    }
                    else
                    {
                        resetPreviousTrackPositionL = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (VRmodel.Equals("vive"))
                {
                    var VrInputL = deviceL.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    if (deviceL.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceL.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        this.ReadTrackL(VrInputL);
                    }
                    else
                    {
                        resetPreviousTrackPositionL = true;
                    }

                    var VrInputR = deviceR.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    if (deviceR.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceR.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        this.ReadTrackR(VrInputR);
                    }
                    else
                    {
                        resetPreviousTrackPositionR = true;
                    }
                }
                else
                {
                    var VrInputL = deviceL.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    // On non-vive headsets the left pad also scales while it is touched and the A
                    // button on the right controller is held; the right pad below mirrors this
                    // with the left A button.
                    if ((deviceL.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceL.GetPress(SteamVR_Controller.ButtonMask.Touchpad)) ||
                        (deviceL.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceR.GetPress(Valve.VR.EVRButtonId.k_EButton_A)))
                    {
                        this.ReadTrackL(VrInputL);
                    }
                    else
                    {
                        resetPreviousTrackPositionL = true;
                    }

                    var VrInputR = deviceR.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);

                    //This option allows you to use buttons to ensure that the touchpad doesnt get overloaded
                    if ((deviceR.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceR.GetPress(SteamVR_Controller.ButtonMask.Touchpad)) ||
        (deviceR.GetTouch(SteamVR_Controller.ButtonMask.Touchpad) && deviceL.GetPress(Valve.VR.EVRButtonId.k_EButton_A)))
                    {
                        this.ReadTrackR(VrInputR);
                    }
                    else
                    {
                        resetPreviousTrackPositionR = true;
                    }
                }
            }
        }

        /// <summary>
        /// Vive pads scale from the change in finger position since the previous read; other
        /// headsets scale from the absolute thumb position on every read.
        /// </summary>
        private void ReadTrackL(Vector2 TrackPos)
        {
            if (VRmodel.Equals("vive"))
            {
                Vector2 trackPosition = TrackPos;

                if (resetPreviousTrackPositionL)
                {
                    this.previousTrackPosL = trackPosition;
                    resetPreviousTrackPositionL = false;
                }

                Vector2 difference = trackPosition - this.previousTrackPosL;

                if (VRmodel.Equals("oculus"))
                {
                    if (difference.y < 0.0f && trackPosition.y > 0.0f)
                    {
                        difference = new Vector2(difference.x, 0.0f);

                    }
                    else if (difference.y > 0.0f && trackPosition.y < 0.0f)
                    {
                        difference = new Vector2(difference.x, 0.0f);
                    }
                }


                // Changes under 0.025 are dropped as jitter; sliding up 0.1 in one frame grows the
                // size by 0.1.
                if (Mathf.Abs(difference.y) < 0.025f)
                {
                    difference = Vector2.zero;
                }

                updateScaleFromMouseScroll(difference.y);

                this.previousTrackPosL = trackPosition;
            }
            else
            {

                // Dead zone on the absolute position: a y of 0.8 passes and adds 0.8 / 8 = 0.1 per
                // frame, while 0.3 adds nothing.
                if (Mathf.Abs(TrackPos.y) < 0.40f)
                {
                    TrackPos = Vector2.zero;
                }


                updateScaleFromMouseScroll(TrackPos.y / 8);
            }
        }

        /// <summary>
        /// Mirror of ReadTrackL, using the right-hand baseline and reset flag.
        /// </summary>
        private void ReadTrackR(Vector2 TrackPos)
        {
            if (VRmodel.Equals("vive"))
            {
                Vector2 trackPosition = TrackPos;

                if (resetPreviousTrackPositionR)
                {
                    this.previousTrackPosR = trackPosition;
                    resetPreviousTrackPositionR = false;
                }

                Vector2 difference = trackPosition - this.previousTrackPosR;

                if (VRmodel.Equals("oculus"))
                {
                    if (difference.y < 0.0f && trackPosition.y > 0.0f)
                    {
                        difference = new Vector2(difference.x, 0.0f);

                    }
                    else if (difference.y > 0.0f && trackPosition.y < 0.0f)
                    {
                        difference = new Vector2(difference.x, 0.0f);
                    }
                }

                if (Mathf.Abs(difference.y) < 0.025f)
                {
                    difference = Vector2.zero;
                }

                updateScaleFromMouseScroll(difference.y);

                this.previousTrackPosR = trackPosition;
            }
            else
            {

                if (Mathf.Abs(TrackPos.y) < 0.40f)
                {
                    TrackPos = Vector2.zero;
                }


                updateScaleFromMouseScroll(TrackPos.y / 8);
            }
        }

        /// <summary>
        /// Adds value to the stored model -size preference, clamps the result to 0.1 to 15 and
        /// applies it uniformly to the models container. For example, 14.95 + 0.1 gives 15.05,
        /// which is saved as 15. The value is kept in PlayerPrefs, so it persists between runs.
        /// </summary>
        private void updateScaleFromMouseScroll(float value)
        {
            float scale = PlayerPrefs.GetFloat("model -size") + value;
            
            if (scale < .1f)
            {
                scale = .1f;
            }

            if (scale > 15f)
            {
                scale = 15f;
            }
            PlayerPrefs.SetFloat("model -size", scale);
            modelsContainer.transform.localScale = new Vector3(scale, scale, scale);
        }

        private void UpdateVRControls()
        {
            if (!this.lockedMode)
            {
                
                // move with controllers
                Transform left;
                Transform right;
                // Movement Type 1 steers each trigger by its own controller's facing; any other
                // value, including a missing key, uses the player camera's facing for both
                // triggers.
                if (PlayerPrefs.GetInt("Movement Type") == 1)
                {
                    left = this.user.LeftController.transform;
                    right = this.user.RightController.transform;
                }
                else
                {
                    left = this.user.Eyes.GetComponent<Player>().playerCam.transform;
                    right = this.user.Eyes.GetComponent<Player>().playerCam.transform;
                }


                // Both trigger axes add along their directions, so pulling both fully with the
                // same facing moves at twice positionSpeed. The vector is per second, since
                // GV_User multiplies it by Time.deltaTime when it applies the move in LateUpdate.
                var move = Input.GetAxis("LIndexTrigger") * left.forward * positionSpeed +
                           Input.GetAxis("RIndexTrigger") * right.forward * positionSpeed;

                this.user.Commands.Add(GV_User.CreateMoveCommand(move));
            }
            // special buttons

            Input.GetButtonDown("MenuL");
            Input.GetButtonDown("MenuR");
        }

        /// <summary>
        /// Has the (GameObject, GV_User) shape that GV_User passes to spawn callbacks. It points a
        /// canvas on the spawned menu at the keyboard mode camera and records the menu as the
        /// user's main menu, so ToggleMainMenu will not open another.
        /// </summary>
        public void HandleMainMenu(GameObject go, GV_User user)
        {
            if (go.GetComponent<Canvas>())
            {
                go.GetComponent<Canvas>().worldCamera = user.KeyboardModeCamera; // need to pass the correct camera manually but it can swap between VR + not VR
            }
            user.MainMenu = go;
        }

        private void ToggleMainMenu()
        {
            print ("ToggleMainMenu");

            // Only opens a menu when none is recorded on the user; the GV_MainMenu coroutine opens
            // it with no delay.
            if (user.MainMenu == null)
            {
                var cam = this.user.GetCameraTransform();
                Vector3 position;
                if (XRSettings.enabled)
                {
                    position = cam.position + cam.forward * 1.2f;
                }
                else
                {
                    position = cam.position + cam.forward * 1.2f + Vector3.up * 0.2f;
                }
                var rotation = cam.rotation;

                //this is where the main menu is spawned.
                StartCoroutine(GenomeManager.Instance.GV_MainMenu.OpenMenu(0f));
            }
        }

        /// <summary>
        /// Toggles the key input simulator's rotation if one is in the scene, then flips
        /// lockedMode. Unlocking hides the right controller model and returns early; locking shows
        /// it.
        /// </summary>
        public void ToggleLockMode()
        {
            var go = SDK_KeyInputSimulator.FindInScene();
            if (go != null)
            {
                go.GetComponent<SDK_KeyInputSimulator>().ToggleRotation();
            }
            // disable user controller - still have look controller for objects though
            if (lockedMode)
            {
                lockedMode = false;
                VRTK_SDK_Bridge.GetControllerModel(SDK_BaseController.ControllerHand.Right).SetActive(false);
                return;
            }

            lockedMode = true;
            VRTK_SDK_Bridge.GetControllerModel(SDK_BaseController.ControllerHand.Right).SetActive(true);
        }
    }

}
