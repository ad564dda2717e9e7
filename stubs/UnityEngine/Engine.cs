// Stand-in of Unity's player loop, written for this project: scenes, lifecycle messages, coroutines, Invoke,
// end-of-frame destruction and the main-thread SynchronizationContext. The host drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances time by this fixed amount, whereas Unity's frame time varies with
        /// how long frames take.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static int deferDepth;
        static int idleWorking;
        static string pendingScene;
        static GameObject mouseDownOn;

        public static string ActiveScene { get; private set; } = "";

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        public static IReadOnlyList<GameObject> Roots => roots.Where(r => !r.isPrefab).ToList();

        // Marks an object built by a scene builder as a prefab asset: out of the scene, never started, only cloned.
        public static GameObject MakePrefab(GameObject go)
        {
            RemoveRoot(go);
            go.isPrefab = true;
            return go;
        }

        // Forgets every object and setting of a previous run, as a fresh start of the player would.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList())
                foreach (GameObject go in Walk(root, false))
                {
                    go.destroyed = true;
                    go.components.ForEach(c => c.destroyed = true);
                }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            context.Clear();
            deferDepth = 0;
            pendingScene = null;
            mouseDownOn = null;
            ActiveScene = "";
            QuitRequested = false;
            // Threads enough that the code's background work starts at once beside any that blocks (a test runner's own)
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
            idleWorking = Working();
            Time.Reset();
            PlayerPrefs.Reload();
            Input.Reset();
            UIInput.Reset();
            AudioListener.volume = 1f;
        }

        public static void LoadSceneNow(string name)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (GameObject root in roots.Where(r => !r.dontDestroyOnLoad && !r.isPrefab).ToList())
                DestroyNow(root);
            if (!scenes.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            ActiveScene = name;
            List<GameObject> before = roots.ToList();
            deferDepth++;
            try
            {
                builder();
            }
            finally
            {
                deferDepth--;
            }
            foreach (GameObject root in roots.Except(before).ToList())
                Activate(root);
            SceneManager.RaiseSceneLoaded(new Scene(name));
        }

        internal static void RequestScene(string name) => pendingScene = name;

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance(FrameStep);
            Input.NextFrame();
            // FixedUpdate runs exactly once per Step here; Unity runs it zero or more times a
            // frame, as many times as its fixed timestep fits into the time that passed.
            Broadcast("FixedUpdate");
            StartNew();
            SendMouseEvents();
            Broadcast("Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.owner != null)
                    Send(invoke.owner, invoke.method);
            }
            RunCoroutines(false);
            context.Run();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            foreach (var destroy in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
                // The new scene's first frame starts its scripts before it takes the user's input
                StartNew();
            }
            Settle();
        }

        static void StartNew()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled && mb.onEnableCalled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        // Background work that the code started (Task.Run, file reads, web requests to this machine) ends between two
        // frames, as it would in the time frames take, and what it hands back to the main thread runs; work that
        // outlasts a second goes on over the next frames.
        static void Settle()
        {
            // Unity's frames never wait for background work. Here a Step returns only once that
            // work is done, or a second has passed, and nothing posted is left to run. Work that
            // spans several frames in Unity therefore often ends within one Step.
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            do
                Thread.Sleep(1);
            while ((Busy() && watch.ElapsedMilliseconds < 1000) || context.Run());
        }

        // Worker threads at work besides those that were at work when the player started (a test runner's own)
        static int Working()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }

        static bool Busy() => Working() > idleWorking || ThreadPool.PendingWorkItemCount > 0 || UnityEngine.Networking.UnityWebRequest.InFlight > 0;

        // Unity's mouse messages to the object whose collider is under the mouse (Camera.main's ray): OnMouseDown as the left
        // button goes down on it, then OnMouseDrag each frame while the button stays down.
        static void SendMouseEvents()
        {
            // Only OnMouseDown and OnMouseDrag are sent; Unity also sends OnMouseEnter,
            // OnMouseOver, OnMouseExit, OnMouseUp and OnMouseUpAsButton.
            if (Input.GetMouseButtonDown(0))
            {
                Camera camera = Camera.main;
                mouseDownOn = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.collider.gameObject : null;
                SendTo(mouseDownOn, "OnMouseDown");
            }
            else if (Input.GetKey(KeyCode.Mouse0))
                SendTo(mouseDownOn, "OnMouseDrag");
            else
                mouseDownOn = null;
        }

        static void SendTo(GameObject go, string message)
        {
            if (go != null && go.activeInHierarchy)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>().Where(mb => mb.enabled))
                    Send(mb, message);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    Send(mb, message);
        }

        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = Message(mb.GetType(), message);
            if (method == null)
                return null;
            try
            {
                object result = method.Invoke(mb, args.Length == method.GetParameters().Length ? args : null);
                if (result is IEnumerator routine)
                    StartCoroutine(mb, routine, null);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Message(Type type, string name)
        {
            lock (messages)
            {
                if (!messages.TryGetValue((type, name), out MethodInfo method))
                {
                    for (Type t = type; t != null && method == null; t = t.BaseType)
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                    messages[(type, name)] = method;
                }
                return method;
            }
        }

        // Scene graph bookkeeping.

        internal static void AddRoot(GameObject go) => roots.Add(go);

        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        internal static IEnumerable<GameObject> All(bool activeOnly)
        {
            foreach (GameObject root in roots.ToList())
                if (!root.isPrefab)
                    foreach (GameObject go in Walk(root, activeOnly))
                        yield return go;
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (go.destroyed || (activeOnly && !go.activeInHierarchy))
                yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject found in Walk(child.gameObject, activeOnly))
                    yield return found;
        }

        internal static IEnumerable<Object> FindObjects(Type type) =>
            All(true).SelectMany(go => go.components).Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).Cast<Object>()
                .Concat(type == typeof(GameObject) ? All(true) : Enumerable.Empty<Object>());

        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in All(true))
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!path.StartsWith("/") || t == null))
                    return go;
            }
            return null;
        }

        // Lifecycle.

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb)
                behaviours.Add(mb);
            if (deferDepth == 0)
                Activate(component.gameObject, component);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (deferDepth > 0 || wasActive == go.activeInHierarchy)
                return;
            if (wasActive)
                Deactivate(go);
            else
                Activate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (deferDepth > 0 || !(behaviour is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void Activate(GameObject go, Component only = null)
        {
            if (go.destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in only != null ? new List<Component> { only } : go.components.ToList())
            {
                if (c is AudioSource source && source.enabled)
                    source.PlayOnAwake();
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && go.activeInHierarchy)
                {
                    mb.onEnableCalled = true;
                    Send(mb, "OnEnable");
                }
            }
            if (only == null)
                foreach (Transform child in go.transform.children.ToList())
                    Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb && mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    StopCoroutines(r => r.Owner == mb);
                    Send(mb, "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        internal static IDisposable Defer()
        {
            deferDepth++;
            return new Deferral();
        }

        sealed class Deferral : IDisposable
        {
            public void Dispose() => deferDepth--;
        }

        // Destruction.

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        /// <summary>
        /// A Transform falls through to the last branch and is only marked destroyed, silently;
        /// Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyHierarchy(go);
                if (go.transform.parentRef != null)
                    go.transform.parentRef.children.Remove(go.transform);
                else
                    roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Send(mb, "OnDisable");
                }
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
                DestroyHierarchy(child.gameObject);
            foreach (Component c in go.components)
                Forget(c);
            go.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(r => r.Owner == mb);
                if (mb.awoken)
                    Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                Send(mb, "OnApplicationQuit");
            QuitRequested = true;
        }

        // Coroutines and Invoke.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.Where(c => match(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.endOfFrame != endOfFrame || !c.ready())
                    continue;
                Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.stack.Clear();
                    moved = false;
                }
                if (!moved)
                {
                    c.stack.TryPop(out _);
                    if (c.stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object wait = top.Current;
                c.endOfFrame = wait is WaitForEndOfFrame;
                int frame = Time.frameCount;
                switch (wait)
                {
                    case WaitForSeconds seconds:
                        float until = Time.time + seconds.seconds;
                        c.ready = () => Time.time >= until - 1e-4f;
                        return;
                    case Coroutine other:
                        if (other.done)
                            continue;
                        c.waitingOn = other;
                        c.ready = () => false;
                        return;
                    case AsyncOperation operation:
                        c.ready = () => operation.isDone;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.ready = () => c.endOfFrame || Time.frameCount > frame;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine waiting in coroutines.Where(w => w.waitingOn == c).ToList())
            {
                waiting.waitingOn = null;
                Advance(waiting);
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        /// <summary>
        /// Only Post is overridden, so Send runs the callback at once on the calling thread;
        /// Unity's main-thread context, when called from another thread, waits until the main
        /// thread has run it.
        /// </summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                    queue.Enqueue((d, state));
            }

            public void Clear()
            {
                lock (queue)
                    queue.Clear();
            }

            // Runs what was posted; false if there was nothing
            public bool Run()
            {
                bool ran = false;
                while (true)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                            return ran;
                        item = queue.Dequeue();
                    }
                    ran = true;
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
