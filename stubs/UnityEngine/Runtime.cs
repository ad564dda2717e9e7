// Stand-in of Unity's runtime services (coroutine yields, Time, Debug, Application, Resources, TextAsset, SceneManager), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal Coroutine waitingOn;
        internal Func<bool> ready = () => true;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time) => until = Time.realtimeSinceStartup + time;

        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }

        public virtual float progress => isDone ? 1f : 0f;
    }

    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime => Engine.FrameStep * timeScale;

        public static float unscaledTime { get; private set; }

        /// <summary>
        /// In this stub this is the sum of the engine's unscaled steps, not wall-clock time as in
        /// Unity, so WaitForSecondsRealtime waits in simulated time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledTime += step;
            time += step * timeScale;
        }

        internal static void Reset()
        {
            time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        // Every message goes to standard error.
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        /// <summary>
        /// The context object is ignored, while Unity uses it to point at the object in the editor.
        /// </summary>
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GENOME3D_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Genome3D");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The player's own folder: where the build's data sits, beside the program.
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Genome3D_Data");

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        // The environment variable GENOME3D_PLATFORM (e.g. Android) runs the player as that platform's build.
        public static RuntimePlatform platform => Enum.TryParse(Environment.GetEnvironmentVariable("GENOME3D_PLATFORM"), out RuntimePlatform set) ? set : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// A fixed string here, while Unity takes it from the project's player settings.
        /// </summary>
        public static string version => "2.3.0";

        public static void Quit() => Engine.Quit();

        // No browser here: the address is logged where the player would open it.
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public static class Resources
    {
        // The project's Resources folder, copied beside the program by the build.
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // The files of each folder by name without extension, listed once: the folder does not change while the program runs.
        static readonly Dictionary<string, ILookup<string, string>> folders = new Dictionary<string, ILookup<string, string>>();

        public static Object Load(string path, Type type)
        {
            string folder = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!folders.TryGetValue(folder, out ILookup<string, string> files))
                folders[folder] = files = (Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0]).ToLookup(Path.GetFileNameWithoutExtension);
            foreach (string file in files[Path.GetFileName(path)])
            {
                Object asset = LoadFile(file, type);
                if (asset != null)
                    return asset;
            }
            return null;
        }

        static Object LoadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            bool image = extension == ".png" || extension == ".jpg";
            if (!image && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (!image || !(type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
                return null;
            // An image is imported as a texture, and as a sprite over the whole of it (pivot in the centre, 100 pixels a unit).
            Texture2D texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
            if (!texture.LoadImage(File.ReadAllBytes(file)))
                return null;
            if (type != typeof(Sprite))
                return texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = texture.name;
            return sprite;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public Scene(string name) => this.name = name;

        public string name { get; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        /// <summary>
        /// The mode is ignored, so an additive load replaces the scene like a single one, unlike
        /// Unity, which keeps the current scene loaded; sceneLoaded is always raised with Single.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName);

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
