/*
 * Sets up player preferences and the startup tutorial. Awake reads the stored experience string
 * and sets EnableVR. Start then writes a default for each preference key not yet stored, and
 * forces show-tutorial on when ForceTutorial is set. If the tutorial is enabled, it starts a
 * coroutine that queues a spawn command on GV_User for the VR or 2D tutorial window.
 */
using UnityEngine;
using System.Collections;
using VRTK;

namespace GenomeBrowser
{

    public class GV_Initialize : MonoBehaviour
    {
        [Header("Window Controls")]
        [Tooltip("Determines if the application executes in full screen")]
        public bool IsFullscreen;

        [Header("Tutorial Controls")]
        public GameObject user;
        /// <summary>
        /// When true, show-tutorial is reset to 1 on every start, overriding a stored 0.
        /// </summary>
        [Tooltip("Load tutorial window")] public bool ForceTutorial = true;
        [Tooltip("Prefab of the tutorial window")] 
        public GameObject TutorialWindowVR;
        public GameObject TutorialWindow2D;

        [Header("Virtual Reality Controls")]
        [Tooltip("Enables VR mode")] 
        public bool EnableVR;
        [Tooltip("Camera reference used for VR")]
        public Camera VRCamera;

        public GameObject GenomeManager;

        private string experience = "VR";
        private void Start()
        {
            if (!PlayerPrefs.HasKey("show-tutorial") || ForceTutorial) //gets the last value of the show-tutorial bool
            {
                PlayerPrefs.SetInt("show-tutorial", 1); //0 for false, 1 for true.
            }

            if (!PlayerPrefs.HasKey("movespeed"))
            {
                PlayerPrefs.SetFloat("movespeed", 1f);
            }

            if (!PlayerPrefs.HasKey("selection-width"))
            {
                PlayerPrefs.SetInt("selection-width", 25000);
            }

            if (!PlayerPrefs.HasKey("sequence-line"))
            {
                PlayerPrefs.SetInt("sequence-line", 100);
            }

            if (!PlayerPrefs.HasKey("world-red"))
            {
                // Skybox colour channels are stored as 0 to 255 integers; a red of 0.5 gives
                // 127.5, which the cast truncates to 127.
                PlayerPrefs.SetInt("world-red", (int)(RenderSettings.skybox.color.r*255f));
            }

            if (!PlayerPrefs.HasKey("world-green"))
            {
                PlayerPrefs.SetInt("world-green", (int)(RenderSettings.skybox.color.g*255f));
            }

            if (!PlayerPrefs.HasKey("world-blue"))
            {
                PlayerPrefs.SetInt("world-blue", (int)(RenderSettings.skybox.color.b*255f));
            }
            
            if (!PlayerPrefs.HasKey("player-movement-type"))
            {
                PlayerPrefs.SetInt("player-movement-type", 1);
            }

            if (!PlayerPrefs.HasKey("model -size"))
            {
                PlayerPrefs.SetFloat("model -size", 1f);
            }

            if (PlayerPrefs.GetInt("show-tutorial") == 1)
            {
                StartCoroutine(DisplayTutorial());
            }
        }

        //opens a tutorial window for the user about controls
        IEnumerator DisplayTutorial()
        {
            yield return new WaitForSeconds(0.1f); // delaying enough time so that player transform gets initialized
            var distance = 0.8f;
            if (!EnableVR)
            {
                distance = 0.8f;
            }
            // The window is placed 0.8 units along the camera's forward axis, facing the same way
            // as Eyes; both branches above use the same distance.
            Vector3 position = user.GetComponent<GV_User>().GetCameraTransform().position + user.GetComponent<GV_User>().GetCameraTransform().forward * distance;
            Quaternion rotation = user.GetComponent<GV_User>().Eyes.transform.rotation;
            GameObject prefab;
            if (EnableVR)
            { 
                prefab = TutorialWindowVR;
            }
            else
            { 
                prefab = TutorialWindow2D;
            }

            // Spawning is queued rather than done here; GV_User instantiates the prefab at this
            // position and rotation in its next LateUpdate and then clears the queue.
            user.GetComponent<GV_User>().Commands.Add(
                GV_User.CreateSpawnCommand(prefab, position: position, rotation: rotation));
        }

        /// <summary>
        /// Awake runs before Start, so EnableVR is settled before DisplayTutorial picks a prefab.
        /// The flag is set on the GV_Initialize found on the GenomeManager object. Any experience
        /// value other than VR, Mobile or 2D, including the empty string of a missing key, leaves
        /// the inspector setting unchanged.
        /// </summary>
        private void Awake()
        {
            print("GV_Initialize");
            experience = PlayerPrefs.GetString("experience");

            if (experience == "VR")
            {
                GenomeManager.GetComponent<GV_Initialize>().EnableVR = true;
            }
            else if (experience == "Mobile")
            {
                print("GV_Initialize:Mobile");
                GenomeManager.GetComponent<GV_Initialize>().EnableVR = false;
            }
            else if (experience == "2D")
            {
                GenomeManager.GetComponent<GV_Initialize>().EnableVR = false;
            }
        }
    }
}
