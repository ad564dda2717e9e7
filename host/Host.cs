using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace Genome3D.Host
{
    // Does Unity's part around the scripts: loads scenes through their builders, runs frames, and carries out the
    // typed commands that stand in for the user's mouse, keyboard and screen. The tests call the same members.
    public class Host
    {
        public Host()
        {
            // Every Host starts from a reset engine, so a test that makes a new Host does not see
            // objects or input left by an earlier one. The scene builders are registered after
            // that, so Start can load scenes by name.
            Engine.Reset();
            Scenes.Register();
        }

        public void Start(string scene)
        {
            Engine.LoadSceneNow(scene);
            // One frame after loading, so the new scene's objects have run a frame before the
            // first command acts on them.
            Engine.Step();
        }

        public void Wait(float seconds)
        {
            // Frames are rounded to the nearest whole step, with halves going to even. With a step
            // of 0.02 s, a wait of 0.05 s gives round(2.5) = 2 frames, and a wait under half a
            // step runs none. Stepping stops early once a quit is requested.
            int frames = (int)Math.Round(seconds / Engine.FrameStep);
            for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                Engine.Step();
        }

        // Runs one typed command, then one frame so that its effect shows; returns what the command prints.
        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            string rest = words.Length > 1 ? words[1] : "";
            string output;
            switch (words[0])
            {
                case "tree":
                    output = Tree(rest);
                    break;
                case "show":
                    output = Show(rest);
                    break;
                case "wait":
                    // Returns before the frame every other command adds, so "wait" runs exactly
                    // the frames it asks for. A value that is not a number throws.
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "";
                case "key":
                {
                    // key KeyCode [seconds]: held from this frame on, one frame when no time is given.
                    string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // TryParse also accepts any number, such as "999", so IsDefined rejects values
                    // with no named key. Key names match in any case.
                    if (args.Length == 0 || !Enum.TryParse(args[0], true, out KeyCode key) || !Enum.IsDefined(key))
                        throw new ArgumentException("unknown key: " + rest);
                    Input.HoldKey(key, args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0f);
                    output = "";
                    break;
                }
                case "mouse":
                {
                    // mouse x y [down|up|scroll notches]: screen pixels from the bottom left; the left button stays as set.
                    string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (args.Length < 2)
                        throw new ArgumentException("mouse x y [down|up|scroll notches]");
                    Input.MoveMouse(new Vector2(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture)));
                    // Any other third word, or "scroll" with no count, only moves the pointer.
                    if (args.Length > 2 && (args[2] == "down" || args[2] == "up"))
                        Input.SetMouseButton(args[2] == "down");
                    else if (args.Length > 3 && args[2] == "scroll")
                        Input.Scroll(float.Parse(args[3], CultureInfo.InvariantCulture));
                    output = "";
                    break;
                }
                case "touch":
                {
                    // touch x y [x2 y2]: fingers down or moved to these points (kept there until the next touch); touch end lifts them.
                    float[] at = rest == "end" ? new float[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                    // Coordinates come in pairs, so an odd count is rejected.
                    if (rest != "end" && (at.Length == 0 || at.Length % 2 != 0))
                        throw new ArgumentException("touch x y [x2 y2] | touch end");
                    Input.SetTouches(Enumerable.Range(0, at.Length / 2).Select(i => new Vector2(at[2 * i], at[2 * i + 1])).ToArray());
                    output = "";
                    break;
                }
                case "click":
                {
                    // click path [down|up]: pressed and let go, or only held down / let go
                    string held = rest.EndsWith(" down") ? "down" : rest.EndsWith(" up") ? "up" : null;
                    // Drops the mode word and the space before it.
                    string path = held == null ? rest : rest.Substring(0, rest.Length - held.Length - 1);
                    bool taken = held == null ? Click(path) : held == "down" ? UIInput.Press(Find(path)) : UIInput.Release(Find(path));
                    // A click nothing takes is reported rather than thrown. A path that finds no
                    // object still throws in Find.
                    output = taken ? "" : "nothing at " + path + " takes a click";
                    break;
                }
                case "hover":
                    UIInput.Enter(Find(rest));
                    output = "";
                    break;
                case "exit":
                    UIInput.Exit(Find(rest));
                    output = "";
                    break;
                case "type":
                {
                    (string path, string text) = PathAndValue(rest);
                    Type(path, text);
                    output = "";
                    break;
                }
                case "select":
                {
                    (string path, string value) = PathAndValue(rest);
                    Select(path, value);
                    output = "";
                    break;
                }
                case "scene":
                    output = SceneManager.GetActiveScene().name;
                    break;
                case "quit":
                    // Returns without a frame; Wait checks QuitRequested and stops.
                    Application.Quit();
                    return "";
                default:
                    // An unknown command runs no frame.
                    return "unknown command: " + words[0];
            }
            // Every command that reaches this point gets one frame.
            Engine.Step();
            return output;
        }

        // "a/b#n/c": b is the n-th (from 1) of the siblings named b, as cloned list items are
        public GameObject Find(string path, bool required = true)
        {
            // The lazy first group stops at the first "#digits" that is followed by "/" or the
            // end. For "List/Row#2/Label" this gives "List/Row", "2" and "Label".
            Match indexed = Regex.Match(path, "^(.+?)#([0-9]+)(?:/(.+))?$");
            GameObject go = GameObject.Find(indexed.Success ? indexed.Groups[1].Value : path) ?? FindShown(path);
            if (go != null && indexed.Success)
            {
                // Only active siblings with the same name count, in transform order, and root
                // objects count among the scene roots. "#2" takes element 1, while "#0" or a count
                // past the end gives null.
                go = (go.transform.parent?.Cast<Transform>().Select(t => t.gameObject) ?? Engine.Roots).Where(g => g.name == go.name && g.activeInHierarchy).ElementAtOrDefault(int.Parse(indexed.Groups[2].Value) - 1);
                if (go != null && indexed.Groups[3].Success)
                    go = go.transform.Find(indexed.Groups[3].Value)?.gameObject;
            }
            // An object that is found but inactive counts as missing. With required false the
            // result is null instead of an exception.
            if (go == null || !go.activeInHierarchy)
                return required ? throw new ArgumentException("no active object at " + path) : null;
            return go;
        }

        // Rows cloned from one prefab share their name: the last part of a path may name a row by the text it shows.
        static GameObject FindShown(string path)
        {
            int slash = path.LastIndexOf('/');
            // A path with no slash, or only a leading one, has no parent to search.
            GameObject parent = slash > 0 ? GameObject.Find(path.Substring(0, slash)) : null;
            // The first active child whose shown text equals the last part exactly.
            return parent?.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(row => row.activeSelf && ShownText(row) == path.Substring(slash + 1));
        }

        public string Tree(string path = "")
        {
            StringBuilder text = new StringBuilder();
            // Without a path, every active root is listed; with one, Find throws when nothing is
            // there.
            IEnumerable<GameObject> tops = path.Length > 0 ? new[] { Find(path) } : Engine.Roots.Where(r => r.activeInHierarchy);
            foreach (GameObject top in tops)
                Tree(top, 0, text);
            return text.ToString().TrimEnd();
        }

        static void Tree(GameObject go, int depth, StringBuilder text)
        {
            text.Append(new string(' ', depth * 2)).Append(go.name);
            string value = Describe(go);
            if (value.Length > 0)
                text.Append(": ").Append(value);
            text.AppendLine();
            // Inactive children are left out together with everything under them.
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf)
                    Tree(child.gameObject, depth + 1, text);
        }

        public string Show(string path)
        {
            GameObject go = Find(path);
            StringBuilder text = new StringBuilder(path).AppendLine();
            Transform t = go.transform;
            text.AppendLine("  position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale);
            // Skip(1) passes over the Transform, which GetComponents always returns first and
            // whose values the line above already prints.
            foreach (Component c in go.GetComponents<Component>().Skip(1))
                text.AppendLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + Geometry(c) + (Value(c).Length > 0 ? " " + Value(c) : ""));
            return text.ToString().TrimEnd();
        }

        // What `show` adds for meshes, renderers, lines, cameras, audio and grids: sizes, colour, number of positions, the
        // background, the sound, the cells.
        static string Geometry(Component c)
        {
            string text = "";
            // A mesh collider's mesh counts as well. Triangles are indices over 3, so 36 indices
            // give 12 triangles.
            Mesh mesh = c is MeshFilter filter ? filter.sharedMesh : (c as MeshCollider)?.sharedMesh;
            if (mesh != null)
                text += " " + mesh.vertices.Length + " vertices " + mesh.triangles.Length / 3 + " triangles";
            if (c is LineRenderer line)
                text += " " + line.positionCount + " positions";
            if (c is Renderer r)
                text += (r.sharedMaterial != null ? " colour " + r.sharedMaterial.color : "") + (r.enabled ? "" : " (disabled)");
            if (c is Camera camera)
                text += " background " + camera.backgroundColor;
            if (c is AudioSource source)
                text += " " + Speakers.Sounding(source);
            if (c is GridLayoutGroup grid)
                text += " cells " + grid.cellSize;
            return text;
        }

        // Presses what a left click on the object presses (pointer down, up, click, as Unity's input module sends them);
        // false if nothing there takes any of them.
        public bool Click(string path) => UIInput.Click(Find(path));

        // Types into an InputField: its text becomes the given one (value-changed fires if it changed), then editing ends.
        public void Type(string path, string text)
        {
            InputField field = Find(path).GetComponent<InputField>() ?? throw new ArgumentException("no InputField at " + path);
            Usable(field, path);
            // Each step is wrapped on its own, so a change listener that throws still lets
            // end-edit run.
            Handle(() => field.text = text);
            Handle(() => field.onEndEdit.Invoke(field.text));
        }

        // Picks a Dropdown option (by its text, else by index), turns a Toggle on/off, or sets a Slider's value.
        public void Select(string path, string value)
        {
            Selectable selectable = Find(path).GetComponent<Selectable>();
            // Throws on no Selectable, an inactive one, or a non-interactable one.
            Usable(selectable, path);
            if (selectable is Dropdown dropdown)
            {
                // Text is matched first, so for options "2" and "5" the value "2" picks index 0,
                // not index 2.
                int index = dropdown.options.FindIndex(o => o.text == value);
                if (index < 0 && (!int.TryParse(value, out index) || index < 0 || index >= dropdown.options.Count))
                    throw new ArgumentException("no option " + value + " in " + path);
                Handle(() => dropdown.value = index);
            }
            else if (selectable is Toggle toggle && (value == "on" || value == "off"))
                Handle(() => toggle.isOn = value == "on");
            else if (selectable is Slider slider)
                Handle(() => slider.value = float.Parse(value, CultureInfo.InvariantCulture));
            else
                throw new ArgumentException("select " + path + " " + value + ": needs a Dropdown option, a Toggle on/off or a Slider value");
        }

        // The text an object shows: its own text, input, or dropdown caption, else that of the first object under it that shows one.
        public string Text(string path) => ShownText(Find(path));

        /// <summary>
        /// An empty text is not null, so it still ends the search. Disabled behaviours are passed
        /// over.
        /// </summary>
        static string ShownText(GameObject go) =>
            go.GetComponentsInChildren<Component>().Where(c => !(c is Behaviour b) || b.enabled).Select(Shown).FirstOrDefault(s => s != null) ?? "";

        // "path value" where names in the path may hold spaces: the longest leading part that names an active object (as Find reads it) is the path.
        (string, string) PathAndValue(string rest)
        {
            // Tries the last space first, so the longest path wins. A space at index 0 is never a
            // split point. With no match, the whole rest is the path and the value is empty.
            for (int space = rest.LastIndexOf(' '); space > 0; space = rest.LastIndexOf(' ', space - 1))
                if (Find(rest.Substring(0, space), false) != null)
                    return (rest.Substring(0, space), rest.Substring(space + 1));
            return (rest, "");
        }

        static void Usable(Selectable selectable, string path)
        {
            if (selectable == null || !selectable.IsActive() || !selectable.IsInteractable())
                throw new ArgumentException(path + " is not an interactable UI element");
        }

        // A listener that throws is logged, as Unity's event system does, and the command goes on.
        static void Handle(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static string Shown(Component c)
        {
            switch (c)
            {
                case UnityEngine.UI.Text label: return label.text;
                case TMP_Text label: return label.text;
                case InputField field: return field.text;
                // The value is clamped, so an out-of-range value shows the first or last option.
                // An empty list shows "".
                case Dropdown dropdown: return dropdown.options.Count == 0 ? "" : dropdown.options[Math.Clamp(dropdown.value, 0, dropdown.options.Count - 1)].text;
                default: return null;
            }
        }

        // What the screen shows of one component: texts, inputs and values, buttons, partial fills.
        static string Value(Component c)
        {
            string off = c is Selectable s && !s.interactable ? " (not interactable)" : "";
            string shown = Shown(c);
            // Newlines are escaped so each object stays on one line of the tree.
            string quoted = shown == null ? "" : "\"" + shown.Replace("\n", "\\n") + "\"";
            switch (c)
            {
                case InputField: return "input " + quoted + off;
                case Dropdown: return "dropdown " + quoted + off;
                case Toggle toggle: return "toggle " + (toggle.isOn ? "on" : "off") + off;
                case Slider slider: return "slider " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) + off;
                case Button: return "[button]" + off;
                // A fully filled image adds nothing.
                case Image image: return image.fillAmount < 1f ? "fill " + image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture) : "";
                // Describe keeps a disabled canvas in its list, so it can be marked here.
                case Canvas canvas: return canvas.enabled ? "" : "(canvas off)";
                default: return quoted;
            }
        }

        // What the screen shows of an object: the values of its enabled UI parts (a disabled canvas is marked).
        static string Describe(GameObject go) =>
            string.Join(" ", go.GetComponents<Component>().Where(c => c is Canvas || !(c is Behaviour b) || b.enabled).Select(Value).Where(v => v.Length > 0));
    }
}
