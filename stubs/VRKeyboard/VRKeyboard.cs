// Stand-in of the VRKeyboard asset's namespace, written for this project.
// The scripts only name the namespace in `using` lines and call nothing in it. A namespace with no type in it is not
// written into the assembly, so the scripts could not see it: it holds one empty internal class for that reason only.
namespace VRKeyboard
{
    static class NamespaceMarker
    {
    }
}
