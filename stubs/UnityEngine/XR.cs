// Stand-in of Unity's XR settings and device (UnityEngine.XR), written for this project: no headset here, so XR is
// off and no device is loaded.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled => false;
    }

    public static class XRDevice
    {
        // The loaded device's model; empty when none is.
        public static string model => "";
    }
}

namespace UnityEngine.Experimental.XR
{
    // The scripts import this namespace but use nothing of it; this keeps the namespace in the assembly.
    static class Namespace
    {
    }
}
