// Stand-in for the Unity engine: the frame loop, scene loading and object lifecycle (driven by the host and tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One frame (Step): pending scene loads; Start of new components; FixedUpdate; Update; OnFrame hooks;
    /// coroutines; Invoke timers; Animators (clip events); LateUpdate; WaitForEndOfFrame coroutines;
    /// due Destroys; then Time advances by 1/30 s. Exceptions in messages are logged and the frame goes on.
    /// </summary>
    public static class EngineDriver
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Component> _components = new List<Component>();
        private static readonly List<Component> _startQueue = new List<Component>();
        private static readonly List<Component> _awakeQueue = new List<Component>();
        private static readonly List<Component> _fillList = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Queue<KeyValuePair<string, AsyncOperation>> _pendingLoads = new Queue<KeyValuePair<string, AsyncOperation>>();
        private static readonly List<string> _sceneOrder = new List<string>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static int _suspend, _sceneBuild, _buildingAsset, _noFill;
        internal static double _time;
        internal static int frame;

        /// <summary>Called once per frame, after Update and before coroutines.</summary>
        public static event Action OnFrame;
        public static bool QuitRequested { get; set; }
        private static string _resourcesRoot;
        public static string ResourcesRoot
        {
            get { return _resourcesRoot ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { _resourcesRoot = value; Resources.ClearCache(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
            _scenes[name] = build;
        }
        /// <summary>Same as Application.LoadLevel: the load happens at the start of the next Step.</summary>
        public static void LoadScene(string name) { QueueLoad(name, false); }
        public static void Seed(int seed) { Random.Seed(seed); }
        public static GameObject BuildFromDescription(string json) { return PrefabBuilder.Build(json, false); }

        public static List<GameObject> AllObjects() { return _objects.FindAll(g => !g._destroyed); }
        public static List<GameObject> AllRoots() { return _objects.FindAll(g => !g._destroyed && g._transform._parent == null); }

        public static void SendApplicationPause(bool paused)
        {
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour && c._awoken && !c._destroyed) SendWith(c, "OnApplicationPause", paused);
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void Step()
        {
            Input.BeginFrame();
            for (int n = _pendingLoads.Count; n > 0; n--) { var l = _pendingLoads.Dequeue(); DoLoad(l.Key, l.Value); }
            RunStarts();
            // Runs exactly once per frame. Unity runs FixedUpdate zero or more times per frame, on
            // its own fixed timestep apart from the frame rate.
            RunMessage("FixedUpdate");
            RunMessage("Update");
            if (OnFrame != null)
                foreach (Action hook in OnFrame.GetInvocationList())
                    try { hook(); } catch (Exception ex) { Debug.LogException(ex); }
            Coroutines.Step(false);
            Invokes.Step();
            foreach (Component c in _components.ToArray())
                if (c is Animator && Live(c)) ((Animator)c).Advance(Time.deltaTime);
            RunMessage("LateUpdate");
            Coroutines.Step(true);
            ProcessDestroys();
            frame++;
            // Time comes from the frame count, so it never drifts and never depends on wall-clock
            // time. Unity's time follows real elapsed frame times.
            _time = frame / 30.0;
            Input.EndFrame();
        }

        /// <summary>Destroys every object without messages and clears scenes, timers, time and caches.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects)
            {
                go._destroyed = true;
                foreach (Component c in go._components) c._destroyed = true;
            }
            _objects.Clear(); _components.Clear(); _startQueue.Clear(); _awakeQueue.Clear(); _fillList.Clear();
            _pendingDestroy.Clear(); _pendingLoads.Clear(); _scenes.Clear(); _sceneOrder.Clear();
            Coroutines._all.Clear(); Invokes.Clear();
            _suspend = _sceneBuild = _buildingAsset = _noFill = 0;
            _time = 0; frame = 0; QuitRequested = false;
            Application._loadedLevelName = "";
            PlayerPrefs.Unload(); Resources.ClearCache(); Input.Clear(); Random.Seed(Random.DefaultSeed);
        }

        // ---- lifecycle ----
        internal static bool Live(Component c) { return !c._destroyed && c._started && c.IsEnabledFlag && c._go.activeInHierarchy; }

        private static void RunStarts()
        {
            for (int i = 0; i < _startQueue.Count; i++)
            {
                Component c = _startQueue[i];
                if (c._destroyed) { _startQueue.RemoveAt(i--); continue; }
                if (!c.IsEnabledFlag || !c._go.activeInHierarchy) continue;
                _startQueue.RemoveAt(i--);
                c._started = true;
                Messages.Send(c, "Start");
            }
        }

        private static void RunMessage(string name)
        {
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour && Live(c) && Messages.Has(c.GetType(), name)) Messages.Send(c, name);
        }

        private static void SendWith(Component c, string name, object arg)
        {
            var m = Messages.Find(c.GetType(), name, arg);
            if (m != null) Messages.Invoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
        }

        internal static void Register(GameObject go) { if (!go._asset) _objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c._go._asset) return;
            _components.Add(c);
            if (_sceneBuild > 0 && _noFill == 0) { Placeholders.Defaults(c); _fillList.Add(c); }
            if (!c._go.activeInHierarchy) return;
            if (_suspend > 0) _awakeQueue.Add(c); else Awake(c);
        }

        private static void Awake(Component c)
        {
            if (c._awoken || c._destroyed) return;
            c._awoken = true;
            _startQueue.Add(c);
            Messages.Send(c, "Awake");
            if (!c._destroyed && c.IsEnabledFlag && !c._isOn && c._go.activeInHierarchy) SendOnEnable(c);
        }
        internal static void SendOnEnable(Component c) { c._isOn = true; Messages.Send(c, "OnEnable"); }
        internal static void SendOnDisable(Component c) { c._isOn = false; Messages.Send(c, "OnDisable"); }

        /// <summary>Holds Awake/OnEnable of new components until Resume (scene routines, prefab builds, Instantiate).</summary>
        internal static void Suspend() { _suspend++; }
        internal static void Resume()
        {
            if (--_suspend > 0) return;
            while (_awakeQueue.Count > 0)
            {
                Component c = _awakeQueue[0];
                _awakeQueue.RemoveAt(0);
                if (!c._destroyed && c._go.activeInHierarchy) Awake(c);
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root._transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t._go);
                for (int i = t._children.Count - 1; i >= 0; i--) stack.Push(t._children[i]);
            }
            return list;
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to objects whose activeInHierarchy changed.</summary>
        internal static void ActivationChanged(List<GameObject> tree, bool[] was)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                bool now = go.activeInHierarchy;
                if (now == was[i]) continue;
                foreach (Component c in go._components.ToArray())
                {
                    if (c._destroyed) continue;
                    if (now)
                    {
                        if (!c._awoken) { if (_suspend > 0) _awakeQueue.Add(c); else Awake(c); }
                        else if (c.IsEnabledFlag && !c._isOn && go.activeInHierarchy) SendOnEnable(c);
                    }
                    else
                    {
                        if (c._isOn) SendOnDisable(c);
                        if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
                    }
                }
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) { _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, _time + t)); }

        private static void ProcessDestroys()
        {
            for (int i = 0; i < _pendingDestroy.Count; i++)
            {
                var p = _pendingDestroy[i];
                if (p.Value > _time + 1e-6 && !p.Key._destroyed) continue;
                _pendingDestroy.RemoveAt(i--);
                DestroyNow(p.Key, true);
            }
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj._destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
            if (go != null)
            {
                List<GameObject> tree = Subtree(go);
                if (messages)
                {
                    foreach (GameObject g in tree)
                        foreach (Component c in g._components.ToArray()) if (c._isOn && !c._destroyed) SendOnDisable(c);
                    foreach (GameObject g in tree)
                        foreach (Component c in g._components.ToArray()) if (c._awoken && !c._destroyed) Messages.Send(c, "OnDestroy");
                }
                if (go._destroyed) return;
                if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
                foreach (GameObject g in tree)
                {
                    g._destroyed = true;
                    _objects.Remove(g);
                    foreach (Component c in g._components) Unregister(c);
                }
            }
            else if (comp != null)
            {
                if (messages)
                {
                    if (comp._isOn) SendOnDisable(comp);
                    if (comp._awoken && !comp._destroyed) Messages.Send(comp, "OnDestroy");
                }
                Unregister(comp);
                if (comp._go != null) comp._go._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        private static void Unregister(Component c)
        {
            c._destroyed = true;
            c._isOn = false;
            _components.Remove(c);
            if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
        }

        // ---- scenes ----
        internal static void QueueLoad(string name, bool additive, AsyncOperation op = null)
        {
            op = op ?? new AsyncOperation();
            op._additive = additive;
            _pendingLoads.Enqueue(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        /// <summary>Non-additive: destroys roots not kept by DontDestroyOnLoad, runs the routine, sends
        /// OnLevelWasLoaded, then resumes the coroutines waiting for this load. loadedLevelName follows every
        /// load, additive ones too.</summary>
        private static void DoLoad(string name, AsyncOperation op)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                op._done = true;
                return;
            }
            if (!op._additive)
                foreach (GameObject root in AllRoots()) if (!root._dontDestroy) DestroyNow(root, true);
            // The index is the scene's place in RegisterScene order, or -1 if unknown. Unity
            // passes the build-settings index.
            int index = _sceneOrder.IndexOf(name);
            Application._loadedLevelName = name;
            RunBuild(build);
            op._done = true;
            if (!op._additive)
                foreach (Component c in _components.ToArray())
                    if (c is MonoBehaviour && c._awoken && !c._destroyed) SendWith(c, "OnLevelWasLoaded", index);
            Coroutines.ResumeLoadWaiters(op);
        }

        /// <summary>Runs a scene routine: Awake waits until it returns; serialized engine-type fields still null
        /// then get blank placeholders.</summary>
        private static void RunBuild(Action build)
        {
            Suspend();
            _sceneBuild++;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally
            {
                _sceneBuild--;
                if (_sceneBuild == 0)
                {
                    Component[] fill = _fillList.ToArray();
                    _fillList.Clear();
                    foreach (Component c in fill) if (!c._destroyed) Placeholders.Fill(c);
                }
                Resume();
            }
        }
    }
}
