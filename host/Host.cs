using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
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
            Engine.Reset();
            Scenes.Register();
        }

        public void Start(string scene)
        {
            Engine.LoadSceneNow(scene);
            Engine.Step();
        }

        public void Wait(float seconds)
        {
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
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "";
                case "scene":
                    output = SceneManager.GetActiveScene().name;
                    break;
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return "unknown command: " + words[0];
            }
            Engine.Step();
            return output;
        }

        public GameObject Find(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go == null)
                throw new ArgumentException("no active object at " + path);
            return go;
        }

        public string Tree(string path = "")
        {
            StringBuilder text = new StringBuilder();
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
            foreach (Component c in go.GetComponents<Component>().Skip(1))
                text.AppendLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
            return text.ToString().TrimEnd();
        }

        // What the screen shows of an object: the texts and values of its UI parts.
        static string Describe(GameObject go) => "";
    }
}
