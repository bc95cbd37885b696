// Stand-in for the engine's Component and Behaviour.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name
        {
            get => go != null ? go.name : base.name;
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        // Called on a fresh MemberwiseClone made by Instantiate.
        internal virtual void ResetForClone(GameObject owner)
        {
            go = owner;
            destroyed = false;
        }

        // Destroy(component) or the destruction of its GameObject.
        internal override void DestroyObject()
        {
            // A Transform is removed too, unlike Unity, which refuses to destroy one.
            if (destroyed) return;
            BeforeDestroy();
            destroyed = true;
            go?.components.Remove(this);
        }
        internal virtual void BeforeDestroy() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                EnabledChanged();
            }
        }
        internal virtual void EnabledChanged() { }
    }
}
