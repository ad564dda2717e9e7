// Stand-in of VRTK 3.x (controller events, pointer, device finder, SDK bridge, UI canvas), written for this project.
// There is no headset here: no SDK moves anything, so controller events never fire by themselves, the pointer never hits
// anything, and the play area, headset and controller models are plain objects that stay where they are put.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TouchpadPressed;

        public event ControllerInteractionEventHandler TouchpadReleased;
    }

    public class VRTK_Pointer : MonoBehaviour
    {
    }

    public class VRTK_StraightPointerRenderer : MonoBehaviour
    {
        [NonSerialized] RaycastHit destinationHit = new RaycastHit();

        public RaycastHit GetDestinationHit() => destinationHit;
    }

    public class VRTK_UICanvas : MonoBehaviour
    {
    }

    public class VRTK_UIDraggableItem : MonoBehaviour
    {
    }

    public abstract class SDK_BaseController
    {
        public enum ControllerHand
        {
            None,
            Left,
            Right
        }
    }

    public static class VRTK_DeviceFinder
    {
        static GameObject playArea;

        /// <summary>
        /// This never returns null here. The first call to Rig builds a PlayArea object kept across
        /// scene loads, with Headset, LeftController and RightController children, while VRTK
        /// returns the loaded SDK's play area.
        /// </summary>
        public static Transform PlayAreaTransform() => Rig().transform;

        public static Transform HeadsetTransform() => Rig().transform.Find("Headset");

        internal static GameObject Rig()
        {
            if (playArea == null)
            {
                playArea = new GameObject("PlayArea");
                Object.DontDestroyOnLoad(playArea);
                new GameObject("Headset").transform.SetParent(playArea.transform, false);
                new GameObject("LeftController").transform.SetParent(playArea.transform, false);
                new GameObject("RightController").transform.SetParent(playArea.transform, false);
            }
            return playArea;
        }
    }

    public static class VRTK_SDK_Bridge
    {
        public static GameObject GetControllerModel(SDK_BaseController.ControllerHand hand)
        {
            if (hand == SDK_BaseController.ControllerHand.None)
                return null;
            return VRTK_DeviceFinder.Rig().transform.Find(hand + "Controller").gameObject;
        }
    }

    public class VRTK_ControllerReference
    {
        static readonly VRTK_ControllerReference[] references = new VRTK_ControllerReference[3];

        public static VRTK_ControllerReference GetControllerReference(SDK_BaseController.ControllerHand hand)
        {
            if (hand == SDK_BaseController.ControllerHand.None)
                return null;
            return references[(int)hand] ??= new VRTK_ControllerReference();
        }
    }

    public class SDK_KeyInputSimulator : MonoBehaviour
    {
        [NonSerialized] bool rotationLocked;

        public static GameObject FindInScene() => Object.FindObjectOfType<SDK_KeyInputSimulator>()?.gameObject;

        public void ToggleRotation() => rotationLocked = !rotationLocked;
    }
}
