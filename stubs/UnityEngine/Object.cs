// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// component lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) run by the host loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && this == null); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) { go.transform.SetParent(null); go.scene = Engine.DontDestroyScene; }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal SceneManagement.Scene scene;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new RectTransform();
            Attach(transform);
            if (!asset) { scene = SceneManagement.SceneManager.GetActiveScene(); Engine.Register(this); }
        }
        public GameObject(string name, params Type[] types) : this(name) { foreach (Type t in types) AddComponent(t); }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        internal void Attach(Component c) { c.gameObject = this; c.name = name; components.Add(c); }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }
        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type t) { foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (Component c in components) if (c.GetType().Name == type) return c; return null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in components) if (c is T t) l.Add(t); return l.ToArray(); }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllRoots())
            {
                GameObject f = Engine.FindActive(go, name);
                if (f != null) return f;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                {
                    if (value) Engine.Call(mb, "OnEnable"); else { Engine.Call(mb, "OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine, this);
            routines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine co) { if (co != null) co.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in routines) if (c.routine == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in routines) c.done = true; }
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Later(time, () => Engine.Call(this, methodName)));
        }
        public void CancelInvoke() { StopAllCoroutines(); }
        static IEnumerator Later(float t, Action a) { yield return new WaitForSeconds(t); a(); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction { public virtual bool keepWaiting => false; }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done, atEndOfFrame;
        float wakeAt;
        object waitingOn;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner) { this.routine = routine; this.owner = owner; }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (atEndOfFrame != endOfFrame) return false;
            if (Time.time < wakeAt) return false;
            switch (waitingOn)
            {
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
            }
            return true;
        }

        internal void Step()
        {
            waitingOn = null; wakeAt = 0; atEndOfFrame = false;
            if (!routine.MoveNext()) { done = true; return; }
            object y = routine.Current;
            if (y is WaitForSeconds w) wakeAt = Time.time + w.seconds;
            else if (y is WaitForEndOfFrame) atEndOfFrame = true;
            else if (y is IEnumerator inner) waitingOn = owner.StartCoroutine(inner);
            else waitingOn = y;
        }
    }
}
