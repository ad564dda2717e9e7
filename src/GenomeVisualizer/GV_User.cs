using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Experimental.XR;
using UnityEngine.XR;
using UnityEngine.UI;
using Valve.VR;
using VRKeyboard;
using VRTK;

namespace GenomeBrowser
{
    /// <summary>
    /// Applies queued commands once per frame, so other systems can act on the user without holding
    /// its transforms.
    /// </summary>
    public class GV_User : MonoBehaviour {
        [HeaderAttribute("System References")]
        public GameObject LeftController;
        public GameObject RightController;
        public GameObject Eyes;
        public Camera     KeyboardModeCamera;

        // commands to execute anything which must be scoped to having a reference to the VR user
        [HideInInspector]
        public List<GV_Command> Commands = new List<GV_Command>();
        [HideInInspector]
        public GameObject MainMenu;

        
        void LateUpdate()
        {
            // A callback must not add to Commands: changing the list during foreach throws
            // InvalidOperationException.
            foreach (var command in Commands)
            {
                var c = command; // copy because oculus trips a for each failure with some addremove race hazard
                switch (c.type)
                {
                    case GV_Command.Type.Move:
                        // value_v3 is a per-second rate: (0,0,2) at 50 fps moves 0.04 units per
                        // frame.
                        Eyes.transform.position += c.value_v3.Value * Time.deltaTime;
                        break;
                    case GV_Command.Type.Rotate:
                        Eyes.transform.eulerAngles += c.value_v3.Value * Time.deltaTime;
                        break;
                    case GV_Command.Type.Spawn:
                        GameObject go;
                        // The given pose is used only when both position and rotation are set;
                        // otherwise the prefab's own transform is used.
                        if (c.value_q.HasValue && c.value_v3.HasValue)
                            go = Instantiate(c.value_go, c.value_v3.Value, c.value_q.Value);
                        else
                            go = Instantiate(c.value_go);

                        if (c.callback != null)
                        {
                            c.callback(go, this);
                        }
                        break;

                    case GV_Command.Type.SpawnExisting:
                        if (c.callback != null)
                        {
                            c.callback(c.value_go, this);

                        }
                        break;
                }
            }
            // Each command runs exactly once, so continuous movement has to be re-queued every
            // frame.
            Commands.Clear();
        }

        // return the camera or eye transform of the user depending on the mode of operation
        public Transform GetCameraTransform()
        {
            if (XRSettings.enabled) // VR mode
                return Eyes.transform;
            return KeyboardModeCamera.transform;
        }

        // commands used by user input + other systems to articulate change in the user through the GV_User script
        public static GV_Command CreateSpawnCommand(
            GameObject prefab,
            GV_Command.SpawnCallback callback = null) // null if we place it in the same spot as the root object for this game object
        {
            // Leaves position and rotation null, so the prefab spawns with its own transform.
            return CreateSpawnCommand(prefab, null, null, callback);
        }

        public static GV_Command CreateSpawnCommand(
            GameObject prefab,
            Vector3? position,
            Quaternion? rotation,
            GV_Command.SpawnCallback callback = null) // null if we place it in the same spot as the root object for this game object
        {
            var cmd = new GV_Command();
            cmd.type = GV_Command.Type.Spawn;
            cmd.callback = callback;
            cmd.value_go = prefab;
            cmd.value_v3 = position;
            cmd.value_q = rotation;
            return cmd;
        }

        /// <summary>
        /// Does not instantiate; it only hands an already existing object to the callback.
        /// </summary>
        public static GV_Command CreateSpawnExistingCommand(
            GameObject go,
            GV_Command.SpawnCallback callback = null)
        {
            var cmd = new GV_Command();
            cmd.type = GV_Command.Type.SpawnExisting;
            cmd.callback = callback;
            cmd.value_go = go;
            return cmd;
        }

        public static GV_Command CreateMoveCommand(Vector3 direction)
        {
            var cmd = new GV_Command();
            cmd.type = GV_Command.Type.Move;
            cmd.value_v3 = direction;
            return cmd;
        }

        public static GV_Command CreateRotateCommand(Vector3 eulerAngle)
        {
            var cmd = new GV_Command();
            cmd.type = GV_Command.Type.Rotate;
            cmd.value_v3 = eulerAngle;
            return cmd;
        }
    };
}
