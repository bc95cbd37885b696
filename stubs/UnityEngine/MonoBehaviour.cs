// Stand-in for the engine's MonoBehaviour and coroutines (run by EngineHost's frame loop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go != null && !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.coroutines)
                if (c.owner == this) c.done = true;
        }

        internal override void EnabledChanged()
        {
            if (!awoken || destroyed || go == null || !go.activeInHierarchy) return;
            if (enabled) EngineHost.Enable(this); else EngineHost.Disable(this);
        }

        internal override void ResetForClone(GameObject owner)
        {
            base.ResetForClone(owner);
            awoken = started = enableCalled = false;
            // A copy's Awake and OnEnable wait for the next EngineHost.Step, whereas the engine
            // runs them inside Instantiate when the copy is active.
            EngineHost.pending.Add(this);
        }

        internal override void BeforeDestroy()
        {
            StopAllCoroutines();
            EngineHost.Disable(this);
            if (awoken) EngineHost.Call(this, "OnDestroy");
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        double resumeAt;
        internal bool done;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            lastFrame = Time.frameCount;
        }

        internal bool Ready()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.now >= resumeAt - 1e-6;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        // Runs the routine (and routines it yields) up to its next wait.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = y;
                if (y is WaitForSeconds w) resumeAt = Time.now + w.seconds;
                return;
            }
        }
    }
}
