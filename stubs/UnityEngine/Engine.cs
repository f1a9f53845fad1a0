// The engine stand-in's core: the live objects, the life cycle (called by reflection as Unity
// does), coroutines, Invoke, the real-time frame loop and the host API that the Player and the
// tests drive (Run, RunUntil, LoadScene, Reset, the scene and prefab registries).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FRAME_TIME = 1f / 60f;

        static readonly List<GameObject> objects_ = new List<GameObject>();
        static readonly List<Behaviour> start_pending_ = new List<Behaviour>();
        static readonly List<CoroutineState> coroutines_ = new List<CoroutineState>();
        static readonly List<InvokeState> invokes_ = new List<InvokeState>();
        static readonly List<KeyValuePair<float, Object>> destroy_queue_ = new List<KeyValuePair<float, Object>>();
        static readonly ConcurrentQueue<Action> posted_ = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> scenes_ = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefab_builders_ = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs_ = new Dictionary<string, GameObject>();
        static int building_;
        static bool building_template_;
        static string pending_scene_;
        static Stopwatch clock_ = Stopwatch.StartNew();
        static double last_frame_real_;

        internal static string active_scene_ = string.Empty;
        internal static int frame_count_;
        internal static float time_, delta_time_, unscaled_delta_time_;
        internal static float time_scale_ = 1f;

        // ---------------------------------------------------------------- host API
        /// <summary>Registers the builder of a scene: it creates the scene's root objects.</summary>
        public static void RegisterScene(string name, Action builder) { scenes_[name] = builder; }

        /// <summary>Registers the builder of a prefab that Resources.Load finds at this path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefab_builders_[path] = builder; prefabs_.Remove(path); }

        public static bool IsSceneRegistered(string name) { return scenes_.ContainsKey(name); }
        public static string ActiveScene { get { return active_scene_; } }

        /// <summary>Loads a scene now (the host's start), or at the end of the frame when the loop runs.</summary>
        public static void LoadScene(string name)
        {
            // Outside a frame the scene is built before this call returns; Unity's
            // SceneManager.LoadScene never completes within the call but in the next frame.
            pending_scene_ = name;
            if (!in_frame_)
                swap_scene();
        }

        /// <summary>Runs frames, paced to real time, for this many seconds.</summary>
        public static void Run(float seconds)
        {
            double end = realtime + seconds;
            while (realtime < end)
                Frame();
        }

        /// <summary>Runs frames until the condition holds (true) or the timeout passes (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeout)
        {
            double end = realtime + timeout;
            while (!condition())
            {
                if (realtime >= end)
                    return false;
                Frame();
            }
            return true;
        }

        static readonly List<Func<bool>> tickers_ = new List<Func<bool>>();

        /// <summary>A plug-in's work on the frame loop (tweens): called each frame until it answers false.</summary>
        public static void AddTicker(Func<bool> tick) { tickers_.Add(tick); }

        /// <summary>Hands work from another thread to the frame loop.</summary>
        public static void Post(Action action) { posted_.Enqueue(action); }

        /// <summary>Drops every object, coroutine, timer and cached prefab; the clock starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects_)
            {
                go.destroyed_ = true;
                foreach (Component c in go.components_)
                    c.destroyed_ = true;
            }
            objects_.Clear(); tickers_.Clear(); touching_.Clear(); start_pending_.Clear(); coroutines_.Clear(); invokes_.Clear(); destroy_queue_.Clear();
            prefabs_.Clear();
            Action ignored;
            while (posted_.TryDequeue(out ignored)) { }
            pending_scene_ = null; active_scene_ = string.Empty;
            frame_count_ = 0; time_ = 0; delta_time_ = 0; unscaled_delta_time_ = 0; time_scale_ = 1f;
            clock_ = Stopwatch.StartNew(); last_frame_real_ = 0;
            Input.Reset();
            Application.ResetQuit();
            PlayerPrefs.Reload();
        }

        /// <summary>The active objects and their texts, as the screen shows them.</summary>
        public static string DumpScreen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in objects_)
                if (go.transform.parent == null && go.activeInHierarchy)
                    dump(sb, go, 0);
            return sb.ToString();
        }

        static void dump(StringBuilder sb, GameObject go, int depth)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components_)
            {
                IScreenText text = c as IScreenText;
                if (text != null && !string.IsNullOrEmpty(text.ScreenText))
                    sb.Append(" \"").Append(text.ScreenText.Replace("\n", "\\n")).Append('"');
            }
            sb.AppendLine();
            foreach (Transform child in go.transform.children_)
                if (child.gameObject.activeSelf)
                    dump(sb, child.gameObject, depth + 1);
        }

        internal static double realtime { get { return clock_.Elapsed.TotalSeconds; } }

        // ---------------------------------------------------------------- frame loop
        static bool in_frame_;

        /// <summary>One frame, waiting first until its time has come (60 per second).</summary>
        public static void Frame()
        {
            // Frames are paced to a fixed 60 per second here; Application.targetFrameRate is never
            // read, unlike Unity, where setting it changes the pace.
            double wait = last_frame_real_ + FRAME_TIME - realtime;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = realtime;
            // deltaTime has no upper bound here: after a 2 s stall at time scale 1 the next frame
            // gets deltaTime 2, whereas Unity clamps it to Time.maximumDeltaTime.
            unscaled_delta_time_ = frame_count_ == 0 ? FRAME_TIME : (float)(now - last_frame_real_);
            last_frame_real_ = now;
            delta_time_ = unscaled_delta_time_ * time_scale_;
            time_ += delta_time_;
            ++frame_count_;

            in_frame_ = true;
            try
            {
                Action action;
                while (posted_.TryDequeue(out action))
                    guard(action);

                run_starts();
                run_triggers();
                // Only Update and LateUpdate are called; FixedUpdate never runs in this stub,
                // unlike Unity's fixed-step loop.
                foreach (Behaviour b in live_behaviours())
                    if (b.on_enabled_ && b.started_ && !b.destroyed_)
                        call(b, "Update");
                tick_coroutines();
                tick_invokes();
                foreach (Func<bool> tick in new List<Func<bool>>(tickers_))
                {
                    bool more = false;
                    guard(() => more = tick());
                    if (!more)
                        tickers_.Remove(tick);
                }
                foreach (Behaviour b in live_behaviours())
                    if (b.on_enabled_ && b.started_ && !b.destroyed_)
                        call(b, "LateUpdate");
                Input.EndFrame();
                run_destroys();
            }
            finally
            {
                in_frame_ = false;
            }
            if (pending_scene_ != null)
                swap_scene();
        }

        static void guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(unwrap(e)); }
        }

        static Exception unwrap(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e;
        }

        static void run_starts()
        {
            while (start_pending_.Count > 0)
            {
                List<Behaviour> pending = new List<Behaviour>(start_pending_);
                start_pending_.Clear();
                foreach (Behaviour b in pending)
                {
                    if (b.destroyed_ || b.started_ || !b.on_enabled_)
                        continue;
                    b.started_ = true;
                    object ret = call(b, "Start");
                    IEnumerator routine = ret as IEnumerator;
                    if (routine != null && b is MonoBehaviour)
                        StartCoroutine((MonoBehaviour)b, routine, null);
                }
            }
        }

        static List<Behaviour> live_behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects_)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components_)
                        if (c is Behaviour)
                            list.Add((Behaviour)c);
            return list;
        }

        static void swap_scene()
        {
            string name = pending_scene_;
            pending_scene_ = null;
            Action builder;
            if (!scenes_.TryGetValue(name, out builder))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.", name));
                return;
            }
            foreach (GameObject go in new List<GameObject>(objects_))
                if (go.transform.parent == null && go.scene_ != null)
                    DestroyNow(go);
            active_scene_ = name;
            Build(builder);
            Debug.Log("Scene loaded: " + name);
        }

        /// <summary>Runs a builder with the life cycle held back, then wakes what it built.</summary>
        public static void Build(Action builder)
        {
            int before = objects_.Count;
            ++building_;
            try { builder(); }
            finally { --building_; }
            foreach (GameObject go in new List<GameObject>(objects_.GetRange(before, objects_.Count - before)))
                if (go.transform.parent == null && !go.destroyed_ && go.activeInHierarchy)
                    Activate(go);
        }

        // ---------------------------------------------------------------- objects
        internal static void Register(GameObject go)
        {
            if (building_template_)
            {
                go.template_ = true;
                return;
            }
            go.scene_ = active_scene_;
            objects_.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return new List<GameObject>(objects_); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects_)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components_)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled_))
                        found.Add(c);
            }
            return found;
        }

        internal static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in objects_)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components_)
                        if (c is Collider2D && ((Collider2D)c).enabled_ && !c.destroyed_)
                            list.Add((Collider2D)c);
            return list;
        }

        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching_ = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        /// <summary>OnTriggerEnter2D for each pair that began to overlap this frame (one of them a trigger).</summary>
        static void run_triggers()
        {
            List<Collider2D> all = ActiveColliders();
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; ++i)
                for (int j = i + 1; j < all.Count; ++j)
                {
                    Collider2D a = all[i], b = all[j];
                    // No Rigidbody2D is needed for a pair to report, and only OnTriggerEnter2D is
                    // sent; Unity needs a Rigidbody2D on one of the two and also sends
                    // OnTriggerStay2D and OnTriggerExit2D.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !a.overlaps(b))
                        continue;
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    now.Add(pair);
                    if (touching_.Contains(pair))
                        continue;
                    SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                    SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                }
            touching_.Clear();
            touching_.UnionWith(now);
        }

        internal static bool is_live(GameObject go) { return !go.destroyed_ && !go.transform.root.gameObject.template_; }

        internal static Transform TransformOf(Object o)
        {
            if (o is GameObject) return ((GameObject)o).transform;
            if (o is Component) return ((Component)o).transform;
            return null;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (building_ > 0 || !is_live(c.gameObject) || !c.gameObject.activeInHierarchy)
                return;
            wake(c as Behaviour);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.awoken_ || !b.gameObject.activeInHierarchy || !is_live(b.gameObject))
                return;
            if (b.enabled_ && !b.on_enabled_)
            {
                b.on_enabled_ = true;
                call(b, "OnEnable");
                if (!b.started_)
                    start_pending_.Add(b);
            }
            else if (!b.enabled_ && b.on_enabled_)
            {
                b.on_enabled_ = false;
                call(b, "OnDisable");
            }
        }

        static void wake(Behaviour b)
        {
            if (b == null || b.destroyed_)
                return;
            if (!b.awoken_)
            {
                b.awoken_ = true;
                call(b, "Awake");
            }
            if (b.enabled_ && !b.on_enabled_ && b.gameObject.activeInHierarchy)
            {
                b.on_enabled_ = true;
                call(b, "OnEnable");
                if (!b.started_)
                    start_pending_.Add(b);
            }
        }

        /// <summary>Awake and OnEnable for what became active under this object.</summary>
        internal static void Activate(GameObject go)
        {
            if (!is_live(go) || building_ > 0)
                return;
            foreach (Component c in new List<Component>(go.components_))
            {
                if (!go.activeInHierarchy)
                    return;
                wake(c as Behaviour);
            }
            foreach (Transform child in new List<Transform>(go.transform.children_))
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        /// <summary>OnDisable for what was active under this object; its coroutines stop.</summary>
        internal static void Deactivate(GameObject go, bool top)
        {
            if (!is_live(go))
                return;
            if (!top && !go.activeSelf)
                return;
            foreach (Component c in new List<Component>(go.components_))
            {
                Behaviour b = c as Behaviour;
                if (b == null)
                    continue;
                if (b.on_enabled_)
                {
                    b.on_enabled_ = false;
                    call(b, "OnDisable");
                }
                coroutines_.RemoveAll(s => s.owner_ == b);
            }
            foreach (Transform child in new List<Transform>(go.transform.children_))
                Deactivate(child.gameObject, false);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
                return;
            destroy_queue_.Add(new KeyValuePair<float, Object>(time_ + t, obj));
        }

        static void run_destroys()
        {
            List<KeyValuePair<float, Object>> due = destroy_queue_.FindAll(p => p.Key <= time_);
            destroy_queue_.RemoveAll(p => p.Key <= time_);
            foreach (KeyValuePair<float, Object> p in due)
                DestroyNow(p.Value);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed_)
                return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = obj as Component;
                // Destroying a Transform only marks it destroyed, leaving its object in place;
                // Unity refuses with an error that tells the caller to destroy the GameObject
                // instead.
                if (c == null || c is Transform)
                {
                    obj.destroyed_ = true;
                    return;
                }
                destroy_component(c);
                c.gameObject.components_.Remove(c);
                return;
            }
            foreach (Transform child in new List<Transform>(go.transform.children_))
                DestroyNow(child.gameObject);
            foreach (Component c in new List<Component>(go.components_))
                destroy_component(c);
            if (go.transform.parent_ != null)
                go.transform.parent_.children_.Remove(go.transform);
            go.transform.parent_ = null;
            go.destroyed_ = true;
            objects_.Remove(go);
        }

        static void destroy_component(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && is_live(c.gameObject))
            {
                if (b.on_enabled_)
                {
                    b.on_enabled_ = false;
                    call(b, "OnDisable");
                }
                if (b.awoken_)
                    call(b, "OnDestroy");
                coroutines_.RemoveAll(s => s.owner_ == b);
                invokes_.RemoveAll(s => s.owner_ == b || s.target_ == b);
            }
            c.destroyed_ = true;
        }

        // ---------------------------------------------------------------- reflection calls
        static readonly Dictionary<string, MethodInfo> methods_ = new Dictionary<string, MethodInfo>();
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo find_method(Type type, string name, int arg_count)
        {
            string key = type.FullName + "." + name + "/" + arg_count;
            MethodInfo m;
            if (methods_.TryGetValue(key, out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo cand in t.GetMethods(ALL | BindingFlags.DeclaredOnly))
                    if (cand.Name == name && cand.GetParameters().Length == arg_count) { m = cand; break; }
            methods_[key] = m;
            return m;
        }

        /// <summary>Calls a method by name (any visibility); exceptions are logged, as Unity does.</summary>
        internal static object call(Object target, string name, params object[] args)
        {
            MethodInfo m = find_method(target.GetType(), name, args.Length);
            if (m == null)
                return null;
            try { return m.Invoke(target, args); }
            catch (Exception e) { Debug.LogException(unwrap(e)); return null; }
        }

        internal static object CallMethod(Object target, string name, object arg)
        {
            return arg == null ? call(target, name) : call(target, name, arg);
        }

        /// <summary>
        /// Nothing is reported when no component has the method; Unity's SendMessage, which
        /// requires a receiver by default, logs an error in that case.
        /// </summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (Component c in new List<Component>(go.components_))
                if (c is MonoBehaviour)
                    CallMethod(c, name, value);
        }

        // ---------------------------------------------------------------- coroutines
        internal class CoroutineState
        {
            public MonoBehaviour owner_;
            public Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
            public IEnumerator root_;
            public string method_;
            public object wait_;
            public int wait_frame_;
            public double wait_until_;
            public Coroutine handle_;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine handle = new Coroutine();
            if (routine == null)
            {
                handle.done_ = true;
                return handle;
            }
            CoroutineState s = new CoroutineState { owner_ = owner, root_ = routine, method_ = method, handle_ = handle };
            s.stack_.Push(routine);
            coroutines_.Add(s);
            step(s);
            return handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle, IEnumerator routine, string method)
        {
            foreach (CoroutineState s in coroutines_.FindAll(c => c.owner_ == owner &&
                ((handle != null && c.handle_ == handle) || (routine != null && c.root_ == routine) || (method != null && c.method_ == method))))
                finish(s);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (CoroutineState s in coroutines_.FindAll(c => c.owner_ == owner))
                finish(s);
        }

        static void finish(CoroutineState s)
        {
            coroutines_.Remove(s);
            s.handle_.done_ = true;
        }

        static bool ready(CoroutineState s)
        {
            object w = s.wait_;
            // WaitForEndOfFrame and WaitForFixedUpdate resume on the next frame after Update, just
            // like yield null; Unity resumes the first at the end of the same frame and the second
            // after the next physics step.
            if (w == null || w is WaitForEndOfFrame || w is WaitForFixedUpdate)
                return frame_count_ > s.wait_frame_;
            if (w is WaitForSeconds)
                return time_ >= s.wait_until_;
            if (w is WaitForSecondsRealtime)
                return realtime >= s.wait_until_;
            if (w is CustomYieldInstruction)
                return !((CustomYieldInstruction)w).keepWaiting;
            if (w is Coroutine)
                return ((Coroutine)w).done_;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            return frame_count_ > s.wait_frame_;
        }

        static void tick_coroutines()
        {
            foreach (CoroutineState s in new List<CoroutineState>(coroutines_))
                if (coroutines_.Contains(s) && ready(s))
                    step(s);
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        static void step(CoroutineState s)
        {
            while (true)
            {
                if (s.stack_.Count == 0)
                {
                    finish(s);
                    return;
                }
                IEnumerator top = s.stack_.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(unwrap(e));
                    finish(s);
                    return;
                }
                if (!coroutines_.Contains(s))
                    return;
                if (!more)
                {
                    s.stack_.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    s.stack_.Push((IEnumerator)y);
                    continue;
                }
                s.wait_ = y;
                s.wait_frame_ = frame_count_;
                if (y is WaitForSeconds)
                    s.wait_until_ = time_ + ((WaitForSeconds)y).seconds_;
                else if (y is WaitForSecondsRealtime)
                    s.wait_until_ = realtime + ((WaitForSecondsRealtime)y).waitTime;
                if (ready(s) && (y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation))
                    continue;
                return;
            }
        }

        // ---------------------------------------------------------------- Invoke
        internal class InvokeState
        {
            public MonoBehaviour owner_;
            public string method_;
            public float at_;
            public float repeat_;
            public Behaviour target_;
            public Action action_;
        }

        static readonly Dictionary<string, KeyValuePair<float, string>> clips_ = new Dictionary<string, KeyValuePair<float, string>>();

        /// <summary>
        /// Host: a blank placeholder clip for an animator state; when it ends (after length seconds)
        /// the animator's object gets the event's method called, as the clip's animation event does.
        /// </summary>
        public static void RegisterClip(string state, float length, string eventMethod)
        {
            clips_[state] = new KeyValuePair<float, string>(length, eventMethod);
        }

        internal static void OnAnimatorPlay(Animator animator, string state)
        {
            KeyValuePair<float, string> clip;
            if (!clips_.TryGetValue(state, out clip))
                return;
            invokes_.Add(new InvokeState
            {
                target_ = animator, at_ = time_ + clip.Key, repeat_ = -1f,
                action_ = () => { if (animator.CurrentState == state) SendMessage(animator.gameObject, clip.Value, null); }
            });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes_.Add(new InvokeState { owner_ = owner, method_ = method, at_ = time_ + time, repeat_ = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes_.RemoveAll(s => s.owner_ == owner && (method == null || s.method_ == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes_.Exists(s => s.owner_ == owner && s.method_ == method);
        }

        static void tick_invokes()
        {
            foreach (InvokeState s in new List<InvokeState>(invokes_))
            {
                if (!invokes_.Contains(s) || s.at_ > time_)
                    continue;
                if (s.repeat_ > 0)
                    s.at_ += s.repeat_;
                else
                    invokes_.Remove(s);
                Behaviour target = s.owner_ ?? s.target_;
                if (target.destroyed_ || !target.gameObject.activeInHierarchy)
                    continue;
                if (s.action_ != null)
                    guard(s.action_);
                else
                    call(s.owner_, s.method_);
            }
        }

        // ---------------------------------------------------------------- prefabs, wiring, Instantiate
        /// <summary>The registered prefab at this path: a template, built once, that runs no life cycle.</summary>
        internal static GameObject Prefab(string path)
        {
            GameObject go;
            if (prefabs_.TryGetValue(path, out go))
                return go;
            Func<GameObject> builder;
            if (!prefab_builders_.TryGetValue(path, out builder))
                return null;
            bool was = building_template_;
            building_template_ = true;
            ++building_;
            try { go = builder(); }
            finally { building_template_ = was; --building_; }
            prefabs_[path] = go;
            return go;
        }

        /// <summary>
        /// Stands in for a scene's serialized references: each null field marked [SerializeField], or
        /// public (not [HideInInspector] or [NonSerialized]), whose type derives from UnityEngine.Object,
        /// gets its own child object named after the field, wired the same way. An object already built is
        /// reused only to end a cycle: the owner, or one of its ancestors, has a component of the field's type.
        /// </summary>
        public static void Wire(Component c)
        {
            foreach (FieldInfo f in serialized_fields(c.GetType()))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) || !ReferenceEquals(f.GetValue(c), null) || unassigned_.Contains(f.DeclaringType.Name + "." + f.Name))
                    continue;
                Type type = f.FieldType;
                if (type == typeof(GameObject))
                    f.SetValue(c, child(c, f.Name).gameObject);
                else if (typeof(Transform).IsAssignableFrom(type))
                    f.SetValue(c, child(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    if (type.IsAbstract)
                        continue;
                    Component existing = type.Assembly != typeof(Engine).Assembly ? find_built(c, type) : null;
                    if (existing != null)
                    {
                        f.SetValue(c, existing);
                        continue;
                    }
                    Component added = child(c, f.Name).gameObject.AddComponent(type);
                    f.SetValue(c, added);
                    placeholder_art(added, f.Name);
                    Wire(added);
                }
                else if (!type.IsAbstract && type != typeof(Object))
                {
                    Object asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = f.Name;
                    f.SetValue(c, asset);
                }
            }
        }

        static readonly HashSet<string> unassigned_ = new HashSet<string>();

        /// <summary>
        /// Host: fields ("Type.field") that the scenes leave unassigned: the game's own code assigns
        /// them before reading them, or tests them for null as optional. Wiring leaves them null.
        /// </summary>
        public static void LeaveUnassigned(params string[] fields) { unassigned_.UnionWith(fields); }

        /// <summary>An image's art that the scene would hold is missing: a blank placeholder sprite.</summary>
        static void placeholder_art(Component c, string name)
        {
            UI.Image image = c as UI.Image;
            if (image != null && image.sprite == null)
                image.sprite = new Sprite { name = name };
            SpriteRenderer renderer = c as SpriteRenderer;
            if (renderer != null && renderer.sprite == null)
                renderer.sprite = new Sprite { name = name };
        }

        static Transform child(Component c, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(c.transform, false);
            return go.transform;
        }

        /// <summary>The owner or an ancestor of it with a component of that type: the end of a cycle.</summary>
        static Component find_built(Component c, Type type)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Component found = t.gameObject.GetComponent(type);
                if (found != null)
                    return found;
            }
            return null;
        }

        static readonly Dictionary<Type, List<FieldInfo>> serialized_ = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, [NonSerialized] or [HideInInspector].</summary>
        internal static List<FieldInfo> serialized_fields(Type type)
        {
            List<FieldInfo> list;
            if (serialized_.TryGetValue(type, out list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                {
                    // readonly fields are not filtered out, so they count as serialized and get
                    // wired and copied; Unity does not serialize readonly fields.
                    if (f.IsLiteral || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), true))
                        continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        list.Add(f);
                }
            serialized_[type] = list;
            return list;
        }

        static List<FieldInfo> all_fields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                    list.Add(f);
            return list;
        }

        internal static Object Instantiate(Object original, Transform parent, bool world_stays)
        {
            if (ReferenceEquals(original, null))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
            // Only GameObjects and components are copied; any other Object comes back as the same
            // instance, where Unity's Instantiate returns a new copy of it, as for a Material.
            if (src == null)
                return original;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            ++building_;
            GameObject clone;
            try
            {
                clone = clone_tree(src, map);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
                    if (p.Key is Component)
                        copy_fields((Component)p.Key, (Component)p.Value, map);
                clone.transform.localPosition = src.transform.localPosition;
                clone.transform.localRotation = src.transform.localRotation;
                clone.transform.localScale = src.transform.localScale;
                if (parent != null)
                    clone.transform.SetParent(parent, world_stays);
            }
            finally { --building_; }
            if (clone.activeInHierarchy)
                Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject clone_tree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.active_self_ = src.active_self_;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.components_)
            {
                if (c.destroyed_)
                    continue;
                Component copy = c is Transform ? go.transform : go.AddComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children_)
            {
                GameObject cc = clone_tree(child.gameObject, map);
                cc.transform.parent_ = go.transform;
                go.transform.children_.Add(cc.transform);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return go;
        }

        static void copy_fields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour)
                ((Behaviour)dst).enabled_ = ((Behaviour)src).enabled_;
            if (src is RectTransform)
            {
                RectTransform a = (RectTransform)src, b = (RectTransform)dst;
                b.sizeDelta = a.sizeDelta; b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot;
                return;
            }
            bool engine_type = src.GetType().Assembly == typeof(Engine).Assembly;
            foreach (FieldInfo f in engine_type ? all_fields(src.GetType()) : serialized_fields(src.GetType()))
            {
                if (f.IsStatic || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(Object))
                    continue;
                object value = clone_value(f.GetValue(src), map, engine_type);
                if (value != NOT_SERIALIZED)
                    f.SetValue(dst, value);
            }
        }

        static readonly object NOT_SERIALIZED = new object();

        static object clone_value(object v, Dictionary<Object, Object> map, bool engine_type)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
                return v;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = v.GetType();
            if (type.IsValueType)
                return v;
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; ++i)
                {
                    object value = clone_value(a.GetValue(i), map, engine_type);
                    copy.SetValue(value == NOT_SERIALIZED ? null : value, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    object value = clone_value(item, map, engine_type);
                    list.Add(value == NOT_SERIALIZED ? null : value);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in all_fields(type))
                {
                    object value = f.IsStatic ? NOT_SERIALIZED : clone_value(f.GetValue(v), map, engine_type);
                    if (value != NOT_SERIALIZED)
                        f.SetValue(copy, value);
                }
                return copy;
            }
            return engine_type ? v : NOT_SERIALIZED;
        }
    }
}
