// Stand-in for the engine's Transform and RectTransform (positions through parents' scale; rotation kept as Euler angles, ignored for positions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 localScl = Vector3.one;
        Vector3 localEuler;

        internal Transform() { }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        /// <summary>
        /// Scales multiply axis by axis and rotation plays no part, unlike in Unity.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.position + Vector3.Scale(parentT.lossyScale, localPos);
            set => localPos = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale);
        }

        public Vector3 localEulerAngles { get => localEuler; set => localEuler = Normalize(value); }
        public Vector3 eulerAngles
        {
            // Adds parent and local angles axis by axis, which matches Unity only when all the
            // rotations share one axis.
            get => parentT == null ? localEuler : Normalize(parentT.eulerAngles + localEuler);
            set => localEuler = Normalize(parentT == null ? value : value - parentT.eulerAngles);
        }

        public Vector3 InverseTransformPoint(Vector3 p) => Divide(p - position, lossyScale);

        public void Rotate(Vector3 eulers) => localEulerAngles = localEuler + eulers;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // A parent that is this transform or one of its descendants is silently refused; Unity
            // logs an error instead.
            for (Transform a = p; a != null; a = a.parentT)
                if (a == this) return;
            Vector3 wp = position, ws = lossyScale, we = eulerAngles;
            bool wasActive = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                localScl = p == null ? ws : Divide(ws, p.lossyScale);
                eulerAngles = we;
            }
            if (wasActive != gameObject.activeInHierarchy) EngineHost.ActivationChanged(gameObject, !wasActive);
        }

        // A direct child by name, or a path "a/b" through children.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        internal virtual void CopyValues(Transform from)
        {
            localPos = from.localPos;
            localScl = from.localScl;
            localEuler = from.localEuler;
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        static Vector3 Normalize(Vector3 e) => new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
        static float Wrap(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        internal override void CopyValues(Transform from)
        {
            base.CopyValues(from);
            if (from is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
