// Stand-in only: the engine's frame loop and player state for the host program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly List<string> LoadedScenes = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; set; }

        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> mouseOver = new HashSet<MonoBehaviour>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // One frame: time, pending Awake/OnEnable, Start, Update, coroutines, audio, then the per-frame input flags are cleared.
        public static void Step(float dt = 1 / 30f)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.now += dt;

            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in pending.ToArray())
                    if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) { any = true; Awaken(b); }
                pending.RemoveAll(b => b.awoken || b.destroyed);
                foreach (var b in Behaviours())
                    if (b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        any = true;
                        b.started = true;
                        Call(b, "Start");
                    }
            }

            // Only mouse messages, Update and coroutines follow Start here. The engine also sends
            // FixedUpdate and LateUpdate each frame, which no behaviour receives in this stub.
            MouseEvents();
            foreach (var b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (var c in coroutines.ToArray())
                if (!c.done && c.lastFrame != Time.frameCount && c.Ready())
                {
                    c.lastFrame = Time.frameCount;
                    c.Advance();
                }
            coroutines.RemoveAll(c => c.done);

            AudioSource.AdvanceAll(dt);
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1 / 30f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        // Forgets every object (no callbacks), the clock, input, scenes, urls and the quit request.
        public static void Reset()
        {
            foreach (var g in Objects.ToArray())
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            Objects.Clear();
            pending.Clear();
            mouseOver.Clear();
            coroutines.Clear();
            LoadedScenes.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Time.now = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Clear();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in Objects.ToArray())
                foreach (var c in g.components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        // OnMouseEnter/OnMouseOver/OnMouseExit for behaviours whose collider is under the mouse (seen through Camera.main).
        static void MouseEvents()
        {
            Camera cam = Camera.main;
            foreach (var b in Behaviours())
            {
                if (!b.started || !b.enabled || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                Type t = b.GetType();
                if (FindMethod(t, "OnMouseOver") == null && FindMethod(t, "OnMouseEnter") == null && FindMethod(t, "OnMouseExit") == null) continue;
                var col = b.GetComponent<Collider>();
                bool over = cam != null && col != null && col.Raycast(cam.ScreenPointToRay(Input.mousePosition), out _, Mathf.Infinity);
                if (over)
                {
                    if (mouseOver.Add(b)) Call(b, "OnMouseEnter");
                    Call(b, "OnMouseOver");
                }
                else if (mouseOver.Remove(b)) Call(b, "OnMouseExit");
            }
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        // g (with its active children) became active or inactive in the hierarchy.
        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (nowActive)
                {
                    if (!b.awoken) Awaken(b);
                    else if (b.enabled) Enable(b);
                }
                else
                {
                    b.StopAllCoroutines();
                    Disable(b);
                }
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
        }

        internal static void LevelLoaded()
        {
            // The level index passed is always 0, whereas the engine passes the build index of the
            // scene just loaded.
            foreach (var b in Behaviours())
                if (!b.destroyed) Call(b, "OnLevelWasLoaded", 0);
        }

        // Calls a message method (public or private, declared anywhere up to MonoBehaviour); exceptions are logged.
        internal static void Call(MonoBehaviour b, string method, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), method);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }
    }
}
