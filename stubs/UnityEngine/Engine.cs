// Stand-in for the Unity engine's internals: the live objects, cloning (Instantiate), activation,
// destruction and the per-frame calls of the component lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
        internal static readonly Scene DontDestroyScene = new Scene { data = new SceneData { name = "DontDestroyOnLoad" } };
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> AllRoots()
        {
            foreach (GameObject go in all.ToArray()) if (!go.destroyed && go.transform.parent == null) yield return go;
        }

        /// <summary>Every live GameObject in draw order (parents before children, later siblings on top).</summary>
        internal static IEnumerable<GameObject> InDrawOrder()
        {
            foreach (GameObject root in AllRoots())
                foreach (GameObject go in Walk(root)) yield return go;
        }
        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                foreach (GameObject g in Walk(c.gameObject)) yield return g;
        }

        internal static GameObject FindActive(GameObject root, string path)
        {
            foreach (GameObject go in Walk(root))
                if (go.activeInHierarchy && NameMatches(go, path)) return go;
            return null;
        }

        /// <summary>A name, or a "Parent/Child" path that ends at the object.</summary>
        internal static bool NameMatches(GameObject go, string path) { return go.name == path || (path.Contains("/") && PathMatches(go, path)); }
        internal static bool PathMatches(GameObject go, string path)
        {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                while (t != null && t.name != parts[i] && t.name != parts[i] + "(Clone)") { if (i == parts.Length - 1) return false; t = t.parent; }
                if (t == null) return false;
                t = t.parent;
            }
            return true;
        }

        internal static T FindComponent<T>() where T : Component
        {
            foreach (GameObject go in InDrawOrder()) if (go.activeInHierarchy && go.GetComponent<T>() is T t) return t;
            return null;
        }

        internal static void Register(GameObject go) { all.Add(go); }

        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
            {
                m = b.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methods[(t, name)] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (active) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) Call(mb, "OnEnable"); }
                else if (mb.awoken)
                {
                    if (mb.enabled) Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelfValue) ActivationChanged(t.gameObject, active);
        }

        internal static void DestroyLater(Object obj, float t) { timedDestroys.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                Teardown(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            else if (obj is Component c)
            {
                // A Transform is removed here like any other component, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Teardown(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray()) Teardown(t.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            all.Remove(go);
        }

        internal static void EndOfFrame()
        {
            foreach (var (obj, at) in timedDestroys.ToArray())
                if (Time.time >= at) { timedDestroys.Remove((obj, at)); destroyQueue.Add(obj); }
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in all.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) list.Add(mb);
            return list;
        }

        internal static void Reset()
        {
            foreach (GameObject go in all.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            all.Clear(); destroyQueue.Clear(); timedDestroys.Clear();
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is Component comp)
            {
                GameObject copy = (GameObject)Clone(comp.gameObject, parent, worldPositionStays);
                // Returns the copy's first component of the original's type, so when the source
                // object holds several of that type the result may not be the clone of the one
                // passed in, unlike Unity, which returns the matching copy.
                return copy.GetComponent(comp.GetType());
            }
            // Any other Object, such as a ScriptableObject or a Material, throws here, unlike
            // Unity, whose Instantiate copies those too.
            if (!(original is GameObject src)) throw new ArgumentException("Instantiate: " + original);
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            root.activeSelfValue = false;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (src.activeSelfValue) root.SetActive(true);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelfValue = src.activeSelfValue;
            go.tag = src.tag;
            map[src] = go;
            var st = (RectTransform)src.transform; var dt = (RectTransform)go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta; dt.pivot = st.pivot; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax;
            map[st] = dt;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.GetValue(from) is UnityEventBase events)
                    {
                        var copy = (UnityEventBase)f.GetValue(to);
                        foreach (var (target, method, arg) in events.persistent) copy.persistent.Add(((Object)Remap(target, map), method, arg));
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Other values, including instances of serializable plain classes, are shared by
            // reference between the original and the clone, unlike Unity, which copies serialized
            // nested classes by value.
            return v;
        }
    }
}
