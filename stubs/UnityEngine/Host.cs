// Stand-in for the Unity player itself (the phone's side): registers what each scene holds,
// starts the game, runs the frame loop and turns typed commands into touches and screen prints.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandIn
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        /// <summary>Loads the first scene, then calls every [RuntimeInitializeOnLoadMethod] as Unity does.</summary>
        public static void Start(string firstScene)
        {
            SceneManager.LoadScene(firstScene);
            SceneManager.ProcessPending();
            foreach (Assembly a in GameAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                            if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) m.Invoke(null, null);
            }
            Step();
        }

        /// <summary>The game's and the stand-ins' assemblies: those of this engine's load context.</summary>
        internal static IEnumerable<Assembly> GameAssemblies()
        {
            foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Host).Assembly).Assemblies)
                if (!a.IsDynamic && !a.GetName().Name.StartsWith("System") && !a.GetName().Name.StartsWith("Microsoft")) yield return a;
        }

        /// <summary>One frame: waits (bounded) for requests in flight, then runs the lifecycle.</summary>
        public static void Step()
        {
            var clock = Stopwatch.StartNew();
            while (Loop.InFlight > 0 && !Loop.HasPosted && clock.ElapsedMilliseconds < 5000) Thread.Sleep(1);
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.frameCount++;
            SceneManager.ProcessPending();
            Loop.RunPosted();
            List<MonoBehaviour> live = Engine.LiveBehaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && Alive(mb)) { mb.started = true; Engine.Call(mb, "Start"); }
            foreach (MonoBehaviour mb in live) if (Alive(mb)) Engine.Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in live) if (Alive(mb)) Engine.Call(mb, "Update");
            RunCoroutines(live, false);
            foreach (MonoBehaviour mb in live) if (Alive(mb)) Engine.Call(mb, "LateUpdate");
            Loop.RaiseFrame();
            RunCoroutines(Engine.LiveBehaviours(), true);
            Engine.EndOfFrame();
        }

        static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static void RunCoroutines(List<MonoBehaviour> live, bool endOfFrame)
        {
            foreach (MonoBehaviour mb in live)
            {
                foreach (Coroutine co in mb.routines.ToArray())
                {
                    if (!Alive(mb)) break;
                    if (!co.Ready(endOfFrame)) continue;
                    try { co.Step(); } catch (Exception e) { co.done = true; Debug.LogError(e); }
                }
                mb.routines.RemoveAll(c => c.done);
            }
        }

        /// <summary>Runs whole frames covering the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// Finds the GameObjects shown on screen under a name ("Parent/Child" narrows it), in draw
        /// order; the last one is the topmost.
        /// </summary>
        public static List<GameObject> FindShown(string name)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.InDrawOrder())
                if (go.activeInHierarchy && Engine.NameMatches(go, name)) list.Add(go);
            return list;
        }

        /// <summary>
        /// Clicks the topmost clickable GameObject of the name; "NAME[N]" takes the N-th (from 1)
        /// in draw order instead. A Button must be interactable.
        /// </summary>
        public static bool Click(string name)
        {
            int index = 0;
            int open = name.LastIndexOf('[');
            if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index))
                name = name.Substring(0, open);
            List<GameObject> found = FindShown(name).FindAll(g => Clickable(g) != null);
            if (found.Count == 0 || index > found.Count) { Console.WriteLine("[host] nothing clickable named " + name); return false; }
            GameObject target = index > 0 ? found[index - 1] : found[found.Count - 1];
            try { Clickable(target).OnPointerClick(new PointerEventData { pointerPress = target }); }
            catch (Exception e) { Debug.LogError(e); }
            return true;
        }

        static IPointerClickHandler Clickable(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is IPointerClickHandler h && !(c is Selectable s && !(s.IsInteractable() && s.enabled))) return h;
            return null;
        }

        /// <summary>Types into the topmost InputField of the name: sets its text, then ends the edit.</summary>
        public static bool Type(string name, string text)
        {
            List<GameObject> found = FindShown(name).FindAll(g => g.GetComponent<InputField>() != null);
            if (found.Count == 0) { Console.WriteLine("[host] no input named " + name); return false; }
            InputField field = found[found.Count - 1].GetComponent<InputField>();
            try { field.text = text; field.onEndEdit.Invoke(text); }
            catch (Exception e) { Debug.LogError(e); }
            return true;
        }

        /// <summary>Every active GameObject under a Canvas, indented by depth, with what it shows.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.AllRoots())
                if (root.activeInHierarchy) Print(root, 0, false, sb);
            return sb.ToString();
        }

        static void Print(GameObject go, int depth, bool underCanvas, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            underCanvas |= go.GetComponent<Canvas>() != null;
            if (underCanvas)
            {
                sb.Append(' ', depth * 2).Append(go.name);
                InputField input = go.GetComponent<InputField>();
                if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
                else if (go.GetComponent<Text>() is Text text) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                if (go.GetComponent<Image>() is Image img && img.enabled && img.sprite != null) sb.Append(" <").Append(img.sprite.texture?.name ?? img.sprite.name).Append('>');
                if (go.GetComponent<Button>() is Button b) sb.Append(b.IsInteractable() ? " [button]" : " [button off]");
                sb.Append('\n');
                depth++;
            }
            foreach (Transform c in go.transform.children) Print(c.gameObject, depth, underCanvas, sb);
        }

        /// <summary>Clears the engine's world for a new start in the same process.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.loaded.Clear(); SceneManager.pending.Clear(); SceneManager.active = null;
            Loop.Clear();
            TimersManager.Reset();
            DG.Tweening.DOTween.Clear();
            Time.time = 0; Time.frameCount = 0;
            PlayerPrefs.Forget();
        }
    }
}
