// Stand-in of the SteamVR plugin's legacy controller API (Valve.VR.EVRButtonId, SteamVR_Controller, SteamVR_TrackedObject),
// written for this project. There is no headset here: no device ever reports a button, touch or axis, so every device
// keeps its state at rest.
using UnityEngine;

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_A = 7,
        k_EButton_Axis0 = 32
    }
}

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong Touchpad = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_Axis0;
    }

    // A device whose state is never updated by a headset: axes at rest, no button pressed or touched.
    public class Device
    {
        public Vector2 GetAxis(Valve.VR.EVRButtonId buttonId) => new Vector2(0f, 0f);

        public bool GetPress(ulong buttonMask) => false;

        public bool GetPress(Valve.VR.EVRButtonId buttonId) => false;

        public bool GetTouch(ulong buttonMask) => false;
    }

    /// <summary>
    /// Index 16 and above throws here; SteamVR accepts up to 63.
    /// </summary>
    static readonly Device[] devices = new Device[16];

    public static Device Input(int deviceIndex) => devices[deviceIndex] ??= new Device();
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1,
        Hmd = 0
    }

    public EIndex index;
}
