// Stand-in of Unity AR Foundation's namespace (UnityEngine.XR.ARFoundation), written for this project.
// The scripts only name the namespace in a `using` line and call nothing in it (AR goes through the project's ARManager).
// A namespace with no type in it is not written into the assembly, so the scripts could not see it: it holds one empty
// internal class for that reason only.
namespace UnityEngine.XR.ARFoundation
{
    static class NamespaceMarker
    {
    }
}
