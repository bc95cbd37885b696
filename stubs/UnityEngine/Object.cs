// Stand-in for the engine's Object base class: names, destroyed (or a component made with new) as null, Destroy and Instantiate.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed || o is Component c && c.go == null;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Destruction happens at once here. The engine's Destroy waits until the end of the
        /// current frame, so the object stays usable until then.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyObject();
        }
        internal virtual void DestroyObject() => destroyed = true;

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Place(Clone(original), position, rotation);

        static Object Place(Object copy, Vector3 position, Quaternion rotation)
        {
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.eulerAngles = rotation.eulerAngles; }
            return copy;
        }

        static Object Clone(Object original)
        {
            if (IsNull(original)) throw new System.ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var map = new Dictionary<Object, Object>();
                GameObject root = original as GameObject ?? ((Component)original).gameObject;
                GameObject copy = root.CloneTree(map);
                copy.name = root.name + "(Clone)";
                return map[original];
            }
            var o = original.CloneObject();
            o.destroyed = false;
            o.name = original.name + "(Clone)";
            return o;
        }
        internal virtual Object CloneObject() => (Object)MemberwiseClone();
    }
}
