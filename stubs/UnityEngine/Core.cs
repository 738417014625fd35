// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// the serialization/inspector attributes and UnityException.
using System.Collections;
using System.Collections.Generic;
using SysType = System.Type;

namespace UnityEngine
{
    public class Object
    {
        internal string objName;
        internal bool destroyed, destroyQueued;

        public string name
        {
            get { return this is Component c ? c.go?.objName : objName; }
            set { if (this is Component c) { if (c.go != null) c.go.objName = value; } else objName = value; }
        }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Takes effect at the end of the frame (OnDisable, OnDestroy).</summary>
        public static void Destroy(Object obj)
        {
            if (Dead(obj) || obj.destroyQueued) return;
            obj.destroyQueued = true;
            Engine.pendingDestroy.Add(obj);
        }

        /// <summary>Deep copy of the GameObject (or the component's GameObject) with children, components
        /// and field values; references inside the copied hierarchy point at the copies.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject copy = Cloner.Clone(original, out Object result);
            copy.tr.Reparent(parent, false);
            copy.tr.position = position;
            // Only the rotation about Z is applied to the copy here. Unity's Instantiate applies
            // the full rotation.
            copy.tr.localEuler = new Vector3(0, 0, rotation.ZDegrees);
            Engine.Activate(copy);
            return (T)result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, dying;
        int receiverCache = -1; // -1 unknown, 0 no OnTriggerEnter2D receiver, 1 has one
        string tagName = "Untagged";

        public int layer;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            objName = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (ReferenceEquals(tr.parentT, null) || tr.parentT.go.activeInHierarchy);
        /// <summary>
        /// Any string is accepted as a tag here. In Unity, setting a tag that is not defined in the
        /// tag manager throws a UnityException.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string t) => tagName == t;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(SysType type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(tr)) MakeRectTransform();
                return tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (SysType t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t == null) continue;
                    if (typeof(Transform).IsAssignableFrom(t)) { if (!t.IsInstanceOfType(tr)) MakeRectTransform(); }
                    else if (GetComponent(t) == null) AddComponent(t);
                }
            var c = (Component)System.Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            receiverCache = -1;
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            Engine.RefreshComponent(c);
            return c;
        }

        // Replaces the Transform by a RectTransform keeping parent, sibling index, children and values.
        void MakeRectTransform()
        {
            var old = tr;
            var rt = new RectTransform { go = this, parentT = old.parentT, localPos = old.localPos, localScl = old.localScl, localEuler = old.localEuler };
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            comps[comps.IndexOf(old)] = rt;
            tr = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public Component GetComponent(SysType type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, false, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var ch in g.tr.children) Collect(ch.go, includeInactive, list);
        }

        internal bool HasTriggerReceiver
        {
            get
            {
                if (receiverCache < 0)
                {
                    receiverCache = 0;
                    foreach (var c in comps) if (c is MonoBehaviour m && Messages.Of(m).OnTriggerEnter2D != null) receiverCache = 1;
                }
                return receiverCache == 1;
            }
        }

        internal void ComponentsChanged() => receiverCache = -1;
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool isOn, dying;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(SysType type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Hook for built-in components: the component became live (active in hierarchy and
        /// enabled) or stopped being live.</summary>
        internal virtual void OnStateChanged(bool on) { }

        /// <summary>Hook for built-in components: called on a copy made by Instantiate after its fields
        /// were copied.</summary>
        internal virtual void OnCopied() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag == value) return; enabledFlag = value; Engine.RefreshComponent(this); }
        }

        public bool isActiveAndEnabled => isOn;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, startQueued;
        internal Messages msgs;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                System.Console.WriteLine("[error] Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines) if (ReferenceEquals(co.owner, this)) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            var m = Messages.Find(GetType(), methodName, 0);
            if (m == null) { System.Console.WriteLine("[error] Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            Engine.invokes.Add(new Engine.InvokeTimer { target = this, method = m, due = Time.timeAsDouble + time, frame = Time.frameCount });
        }

        /// <summary>Drops this behaviour's pending Invoke calls of methodName.</summary>
        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(t => ReferenceEquals(t.target, this) && t.method.Name == methodName);
        }

        public static void print(object message) => System.Console.WriteLine("[log] " + message);
    }

    public class UnityException : System.Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public SysType m_Type0, m_Type1, m_Type2;
        public RequireComponent(SysType requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(SysType requiredComponent, SysType requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(SysType requiredComponent, SysType requiredComponent2, SysType requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }

    public sealed class HideInInspector : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : System.Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : System.Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
}
