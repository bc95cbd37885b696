// Stand-in for the engine's GameObject: components, activation, Find, SendMessage and the copy made by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, so GetComponent<RectTransform>() finds one on any
            // object here. The engine gives a plain Transform to objects made this way.
            var t = new RectTransform { go = this };
            components.Add(t);
            transform = t;
            EngineHost.Objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag. The engine throws for a tag not defined in its tag
        /// settings.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            // Awake and OnEnable wait for the next EngineHost.Step, whereas the engine runs them
            // before AddComponent returns when the object is active.
            if (c is MonoBehaviour b) EngineHost.pending.Add(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }
        // Self, then active children depth first.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            // Names are compared whole, so a '/' path matches only an object named with that exact
            // text. The engine walks such a path through the hierarchy.
            foreach (var g in EngineHost.Objects)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public void SendMessage(string methodName) => Send(methodName, null, false);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true);

        // Calls the method (public or private) on every behaviour of this object; with no receiver it logs an error like the engine.
        void Send(string methodName, object value, bool hasValue)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = FindReceiver(c.GetType(), methodName, value, hasValue);
                if (m == null) continue;
                received = true;
                try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo FindReceiver(Type type, string methodName, object value, bool hasValue)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            return null;
        }

        internal override void DestroyObject()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyObject();
            foreach (var c in components.ToArray()) c.DestroyObject();
            transform.parent?.children.Remove(transform);
            transform.parentT = null;
            destroyed = true;
            EngineHost.Objects.Remove(this);
        }

        // Copies this object, its children and components; map gets original -> copy for every object and component.
        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copies = new List<Component>();
            GameObject copy = CopyNode(map, copies);
            foreach (var c in copies) Remap(c, map);
            return copy;
        }

        GameObject CopyNode(Dictionary<Object, Object> map, List<Component> copies)
        {
            var copy = new GameObject(name) { tag = tag, activeSelfFlag = activeSelfFlag };
            copy.transform.CopyValues(transform);
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var c in components)
            {
                if (c is Transform) continue;
                // All fields are copied as they stand, private and non-serialized ones included.
                // The engine copies only serialized fields and leaves the rest at their initial
                // values.
                var cc = (Component)c.CloneObject();
                cc.ResetForClone(copy);
                copy.components.Add(cc);
                map[c] = cc;
                copies.Add(cc);
            }
            foreach (var child in transform.children)
            {
                GameObject childCopy = child.gameObject.CopyNode(map, copies);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Points every field that references an object of the copied tree (also inside arrays and lists) at its copy.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object v = f.GetValue(c);
                    if (v is Object o)
                    {
                        if (map.TryGetValue(o, out var oc)) f.SetValue(c, oc);
                    }
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ec)) na.SetValue(ec, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
                             && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var ec) ? ec : e);
                        f.SetValue(c, nl);
                    }
                }
        }
    }
}
