// Stand-in of Unity's clipboard access (GUIUtility.systemCopyBuffer, TextEditor), written for this project:
// no system clipboard here, so the copy buffer is kept in memory.
namespace UnityEngine
{
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public string text = "";
        string selection = "";

        public void SelectAll() => selection = text;

        public void Copy() => GUIUtility.systemCopyBuffer = selection;
    }
}

namespace UnityEngine.UIElements
{
    // The scripts only name this namespace in a `using` alias; a namespace without a type is not emitted.
    internal class UIElementsNamespace
    {
    }
}
