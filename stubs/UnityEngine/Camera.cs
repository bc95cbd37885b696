// Stand-in for the engine's orthographic camera, rays, box colliders and the (empty) 2D physics.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;

        // The first active camera tagged MainCamera, else the first active camera.
        public static Camera main
        {
            get
            {
                // Falls back to the first active, enabled camera when none is tagged MainCamera,
                // unlike Unity, which then returns null.
                Camera first = null;
                foreach (var g in EngineHost.Objects)
                {
                    if (!g.activeInHierarchy) continue;
                    var cam = g.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (g.tag == "MainCamera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        // Screen pixels to world for an orthographic camera looking along +z; z is the distance from the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation is ignored, unlike Unity, which projects through the camera's
            // full transform.
            float halfH = orthographicSize, halfW = halfH * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * halfW, c.y + (p.y / Screen.height * 2f - 1f) * halfH, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), new Vector3(0, 0, 1));
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction / direction.magnitude;
        }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // The base collider never reports a hit, unlike Unity, where any collider can be
            // raycast; only BoxCollider overrides this here.
            hitInfo = default;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get => size * 0.5f; set => size = value * 2f; }

        // The box in world space (transform position and lossy scale); a ray starting inside misses, as in the engine.
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(scale, center);
            Vector3 half = Vector3.Scale(new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)), size) * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            if (!Slab(ray.origin.x, ray.direction.x, c.x, half.x, ref enter, ref exit)
                || !Slab(ray.origin.y, ray.direction.y, c.y, half.y, ref enter, ref exit)
                || !Slab(ray.origin.z, ray.direction.z, c.z, half.z, ref enter, ref exit))
                return false;
            if (enter > exit || enter < 0 || enter > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(enter) };
            return true;
        }

        static bool Slab(float o, float d, float c, float h, ref float enter, ref float exit)
        {
            if (d == 0) return o >= c - h && o <= c + h;
            float t1 = (c - h - o) / d, t2 = (c + h - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return true;
        }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Always false, unlike Unity, where a hit that has a collider converts to true.
        /// </summary>
        public static implicit operator bool(RaycastHit2D h) => false;
    }

    public static class Physics2D
    {
        // There are no 2D colliders in the stand-in: nothing is ever hit.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
    }
}
