using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Genome3D.Host
{
    // One builder per scene name that the code loads, doing what Unity's scene file does: the objects, components,
    // inspector values, listeners and prefab templates that the scene's code looks up. A file per group of scenes.
    static partial class Scenes
    {
        public static void Register()
        {
            RegisterMenus();
            RegisterViewer();
        }

        // An object under a parent (none: a root of the scene)
        static GameObject Object(string name, Component parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent == null ? null : parent.transform);
            go.SetActive(active);
            return go;
        }

        // An object carrying one component
        static T Add<T>(string name, Component parent = null) where T : Component => Object(name, parent).AddComponent<T>();

        static T Add<T>(string name, GameObject parent) where T : Component => Add<T>(name, parent.transform);

        static Text Label(string name, Component parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        // A button whose onClick calls target's method, with the inspector's one constant argument if given
        static Button Button(string name, Component parent, Object target, string method, object argument = null)
        {
            Button button = Add<Button>(name, parent);
            Label("Text", button, name);
            if (target != null)
                Listen(button, target, method, argument);
            return button;
        }

        static Button Listen(Button button, Object target, string method, object argument = null)
        {
            if (argument == null)
                button.onClick.AddPersistentListener(target, method);
            else
                button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        // A prefab asset: out of the scene, only cloned
        static GameObject Prefab(GameObject go) => Engine.MakePrefab(go);
    }
}
