// Stand-in for the Unity engine: the frame loop (host API `Engine`), life-cycle messages found by
// reflection, Time, coroutines and their yield instructions, and Instantiate's deep copy.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SysType = System.Type;

namespace UnityEngine
{
    /// <summary>Host API: drives the engine stand-in frame by frame (fixed 1/60 s of simulated time).</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame here advances exactly 1/60 s of unscaled time. In Unity, deltaTime follows
        /// the real duration of each frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        internal static bool inFrame, pastEndOfFrame;

        /// <summary>Raised by Reset after every object is destroyed, so other stand-ins clear their state.</summary>
        internal static event System.Action Resetting;
        /// <summary>Raised each frame after LateUpdate: animators and video players advance.</summary>
        internal static event System.Action Advancing;
        /// <summary>Raised each frame right after the OnGUI phase.</summary>
        internal static event System.Action GuiDone;

        internal sealed class InvokeTimer { public MonoBehaviour target; public MethodInfo method; public double due; public int frame; }

        /// <summary>One frame: pending Starts, physics step and trigger messages, Update, coroutines and
        /// Invoke timers, LateUpdate, Advancing, OnGUI, WaitForEndOfFrame continuations, pending destroys.</summary>
        public static void Step()
        {
            inFrame = true; pastEndOfFrame = false;
            Time.Advance(FrameTime);
            RunStarts();
            // Physics steps once per frame by the scaled frame delta, and no FixedUpdate message
            // exists here. Unity runs FixedUpdate and the physics step at fixed intervals, zero or
            // more times per frame.
            if (Time.deltaTime > 0) Physics2D.Simulate(Time.deltaTime);
            Broadcast(m => m.Update);
            RunCoroutines(false);
            RunInvokes();
            Broadcast(m => m.LateUpdate);
            // Animators advance after LateUpdate here. Unity runs its internal animation update
            // between Update and LateUpdate.
            Raise(Advancing);
            // OnGUI is called once per frame here. Unity calls it at least twice per frame (layout
            // and repaint) and once more for each input event.
            Broadcast(m => m.OnGUI);
            Raise(GuiDone);
            pastEndOfFrame = true;
            RunCoroutines(true);
            ProcessDestroys();
            Compact();
            inFrame = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active and enabled MonoBehaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.isOn && !mb.destroyed) Messages.Call(mb, Messages.Of(mb).OnApplicationPause, paused);
        }

        /// <summary>Destroys every object at once (OnDisable, OnDestroy) and clears all engine state:
        /// time, frame count, timeScale, coroutines, timers, physics registries and ignore lists.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.parentT == null) DestroyNow(g);
            foreach (var g in objects.ToArray()) if (!g.destroyed) DestroyNow(g);
            foreach (var o in pendingDestroy) o.destroyed = true;
            Raise(Resetting);
            objects.Clear(); behaviours.Clear(); pendingStarts.Clear(); pendingDestroy.Clear();
            coroutines.Clear(); invokes.Clear();
            Time.Reset();
            Physics2D.Reset();
            Random.InitState(0);
            inFrame = pastEndOfFrame = false;
        }

        static void Raise(System.Action e)
        {
            if (e == null) return;
            foreach (System.Action a in e.GetInvocationList())
                try { a(); } catch (System.Exception x) { Messages.LogException(x); }
        }

        // ---- life cycle ----

        internal static void Activate(GameObject root)
        {
            RegisterBehaviours(root);
            RefreshTree(root);
        }

        static void RegisterBehaviours(GameObject g)
        {
            foreach (var c in g.comps) if (c is MonoBehaviour mb) behaviours.Add(mb);
            foreach (var ch in g.tr.children) RegisterBehaviours(ch.go);
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) RefreshComponent(c);
            foreach (var ch in g.tr.children.ToArray()) if (ch.parentT == g.tr) RefreshTree(ch.go);
        }

        static bool GoLive(Component c) => !c.dying && !c.destroyed && !c.go.dying && c.go.activeInHierarchy;

        /// <summary>Brings one component's state in line with its object's activity and its enabled flag:
        /// Awake on first activity, then OnEnable/OnDisable (Start queued), built-in hook otherwise.</summary>
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || ReferenceEquals(c.go, null)) return;
            var mb = c as MonoBehaviour;
            if (mb != null && !mb.awoken && GoLive(c))
            {
                mb.awoken = true;
                Messages.Call(mb, Messages.Of(mb).Awake);
            }
            bool want = GoLive(c) && (!(c is Behaviour b) || b.enabledFlag);
            if (want != c.isOn)
            {
                c.isOn = want;
                if (mb == null) c.OnStateChanged(want);
                else if (want)
                {
                    if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStarts.Add(mb); }
                    Messages.Call(mb, Messages.Of(mb).OnEnable);
                }
                else Messages.Call(mb, Messages.Of(mb).OnDisable);
            }
            if (mb != null && !GoLive(c))
                foreach (var co in coroutines) if (ReferenceEquals(co.owner, mb)) co.Stop();
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.isOn || mb.destroyQueued || mb.go.destroyQueued) continue;
                    mb.started = true;
                    Messages.Call(mb, Messages.Of(mb).Start);
                }
            }
        }

        static void Broadcast(System.Func<Messages, MethodInfo> pick)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = behaviours[i];
                if (!mb.isOn || !mb.started || mb.destroyed) continue;
                var m = pick(Messages.Of(mb));
                if (m != null) Messages.Call(mb, m);
            }
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = coroutines[i];
                if (!co.done && co.Ready(endOfFrame)) co.Advance();
            }
        }

        static void RunInvokes()
        {
            var due = new List<InvokeTimer>();
            foreach (var t in invokes) if (t.frame < Time.frameCount && t.due <= Time.timeAsDouble + 1e-6) due.Add(t);
            foreach (var t in due)
            {
                invokes.Remove(t);
                if (!t.target.destroyed) Messages.Call(t.target, t.method);
            }
        }

        static void Compact()
        {
            coroutines.RemoveAll(c => c.done);
            behaviours.RemoveAll(b => b.destroyed);
            invokes.RemoveAll(t => t.target.destroyed);
        }

        // ---- destruction ----

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                MarkDying(g);
                RefreshTree(g);
                SendDestroy(g);
                g.tr.parentT?.children.Remove(g.tr);
                MarkDestroyed(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) { System.Console.WriteLine("[error] Destroying the transform component is not allowed."); return; }
                c.dying = true;
                RefreshComponent(c);
                if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
                c.go.comps.Remove(c);
                c.go.ComponentsChanged();
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void MarkDying(GameObject g)
        {
            g.dying = true;
            foreach (var ch in g.tr.children) MarkDying(ch.go);
        }

        static void SendDestroy(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
            foreach (var ch in g.tr.children.ToArray()) SendDestroy(ch.go);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (var c in g.comps) c.destroyed = true;
            foreach (var ch in g.tr.children) MarkDestroyed(ch.go);
        }
    }

    /// <summary>Per-type table of the messages a MonoBehaviour answers, private ones included.</summary>
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnTriggerEnter2D, OnApplicationPause, OnGUI;
        static readonly Dictionary<SysType, Messages> cache = new Dictionary<SysType, Messages>();

        public static Messages Of(MonoBehaviour mb)
        {
            if (mb.msgs != null) return mb.msgs;
            var t = mb.GetType();
            if (cache.TryGetValue(t, out var m)) return mb.msgs = m;
            m = new Messages
            {
                Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), OnDisable = Find(t, "OnDisable", 0),
                OnDestroy = Find(t, "OnDestroy", 0), OnGUI = Find(t, "OnGUI", 0),
                OnTriggerEnter2D = Find(t, "OnTriggerEnter2D", 1) ?? Find(t, "OnTriggerEnter2D", 0),
                OnApplicationPause = Find(t, "OnApplicationPause", 1),
            };
            cache[t] = m;
            return mb.msgs = m;
        }

        public static MethodInfo Find(SysType t, string name, int args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == args) return m;
            return null;
        }

        /// <summary>Calls a message; an exception is logged like the engine does and the frame goes on.</summary>
        public static void Call(MonoBehaviour mb, MethodInfo m, object arg = null)
        {
            if (m == null) return;
            // A message method that returns IEnumerator is only invoked here and its enumerator is
            // dropped. Unity starts it as a coroutine, for example for an IEnumerator Start or
            // OnTriggerEnter2D.
            try { m.Invoke(mb, arg == null || m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        public static void LogException(System.Exception e)
        {
            string at = "";
            if (e.StackTrace != null)
            {
                var first = e.StackTrace.Split('\n')[0].Trim();
                if (first.Length > 0) at = " (" + first + ")";
            }
            System.Console.WriteLine("[error] " + e.GetType().Name + ": " + e.Message + at);
        }
    }

    public static class Time
    {
        static double t, ut;
        static float dt, udt, scale = 1f;
        static int frames;

        public static float time => (float)t;
        public static float deltaTime => dt;
        public static float unscaledDeltaTime => udt;
        /// <summary>
        /// fixedDeltaTime is tied to the frame time and cannot be set in this stub. In Unity it
        /// defaults to 0.02 s and is settable.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static int frameCount => frames;
        public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
        internal static double timeAsDouble => t;
        internal static double unscaledTimeAsDouble => ut;

        internal static void Advance(float frame)
        {
            frames++;
            udt = frame; ut += frame;
            dt = frame * scale; t += dt;
        }

        internal static void Reset() { t = ut = 0; dt = udt = 0; scale = 1f; frames = 0; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float wait;
        double until = -1;
        public WaitForSecondsRealtime(float time) { wait = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledTimeAsDouble + wait;
                bool keep = Time.unscaledTimeAsDouble < until - 1e-6;
                if (!keep) until = -1;
                return keep;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>A running coroutine; yield it from another coroutine to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        object wait;
        int yieldFrame;
        double until;
        bool waitReady, running;
        List<Coroutine> waiters;

        internal void Stop() => done = true;

        internal bool Ready(bool endOfFrame)
        {
            if (running) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame && yieldFrame <= Time.frameCount;
            if (endOfFrame || yieldFrame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.timeAsDouble >= until - 1e-6;
            if (wait is CustomYieldInstruction cy)
            {
                try { return !cy.keepWaiting; }
                catch (System.Exception e) { Messages.LogException(e); done = true; return false; }
            }
            if (wait is Coroutine) return waitReady;
            return true;
        }

        internal void Advance()
        {
            if (done || running) return;
            bool more;
            running = true;
            try { more = routine.MoveNext(); }
            catch (System.Exception e) { Messages.LogException(e); more = false; }
            running = false;
            if (done) return;
            if (!more) { Finish(); return; }
            wait = routine.Current;
            waitReady = false;
            yieldFrame = Time.frameCount;
            if (wait is WaitForEndOfFrame && (!Engine.inFrame || Engine.pastEndOfFrame)) yieldFrame = Time.frameCount + 1;
            else if (wait is WaitForSeconds ws) until = Time.timeAsDouble + ws.seconds;
            else if (wait is CustomYieldInstruction cy)
            {
                try { bool _ = cy.keepWaiting; } catch (System.Exception e) { Messages.LogException(e); done = true; }
            }
            else if (wait is IEnumerator nested) wait = Engine.StartCoroutine(owner, nested);
            if (wait is Coroutine child)
            {
                if (child.done) waitReady = true;
                else (child.waiters ??= new List<Coroutine>()).Add(this);
            }
        }

        void Finish()
        {
            done = true;
            if (waiters == null) return;
            foreach (var w in waiters)
            {
                if (w.done || w.wait != this) continue;
                w.waitReady = true;
                if (Engine.inFrame) w.Advance();
            }
        }
    }

    /// <summary>Instantiate's deep copy: GameObjects with children and components; component fields are
    /// copied (Object references inside the copy remapped, arrays and lists copied element-wise,
    /// [Serializable] plain classes cloned); [NonSerialized] fields and other reference types keep the
    /// fresh component's own value.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<SysType, FieldInfo[]> fieldCache = new Dictionary<SysType, FieldInfo[]>();
        static readonly object Keep = new object();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static GameObject Clone(Object original, out Object result)
        {
            var src = original as GameObject ?? (original as Component)?.go;
            if (ReferenceEquals(src, null)) throw new System.ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;
                    foreach (var f in Fields(from.GetType()))
                    {
                        var v = CopyValue(f.GetValue(from), map, 0);
                        if (v != Keep) f.SetValue(to, v);
                    }
                    to.OnCopied();
                }
            copy.objName = src.objName + "(Clone)";
            result = map[original];
            return copy;
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.objName, s.tr is RectTransform) { layer = s.layer, tag = s.tag, selfActive = s.selfActive };
            map[s] = d;
            map[s.tr] = d.tr;
            d.tr.localPos = s.tr.localPos; d.tr.localScl = s.tr.localScl; d.tr.localEuler = s.tr.localEuler;
            if (s.tr is RectTransform rs) ((RectTransform)d.tr).CopyRect(rs);
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)System.Activator.CreateInstance(c.GetType(), true);
                n.go = d;
                d.comps.Add(n);
                map[c] = n;
            }
            foreach (var ch in s.tr.children)
            {
                var cd = CloneTree(ch.go, map);
                cd.tr.parentT = d.tr;
                d.tr.children.Add(cd.tr);
            }
            return d;
        }

        static FieldInfo[] Fields(SysType t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            // Private fields without SerializeField and readonly fields are copied here too.
            // Unity's Instantiate copies only serialized fields (public ones or those marked
            // SerializeField) and leaves the others at the new component's initial values.
            for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(System.NonSerializedAttribute), false)) list.Add(f);
            return fieldCache[t] = list.ToArray();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is System.Array a)
            {
                var na = System.Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Element(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)System.Activator.CreateInstance(t, src.Count);
                foreach (var e in src) nl.Add(Element(e, map, depth));
                return nl;
            }
            if (IsPlainSerializable(t) && depth < 10)
            {
                var clone = memberwiseClone.Invoke(v, null);
                foreach (var f in Fields(t))
                {
                    var fv = CopyValue(f.GetValue(clone), map, depth + 1);
                    if (fv != Keep) f.SetValue(clone, fv);
                }
                return clone;
            }
            return Keep;
        }

        static object Element(object e, Dictionary<Object, Object> map, int depth)
        {
            var c = CopyValue(e, map, depth + 1);
            return c == Keep ? e : c;
        }

        static bool IsPlainSerializable(SysType t) =>
            t.IsDefined(typeof(System.SerializableAttribute), false) && !typeof(System.Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }
}
