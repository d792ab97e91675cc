// Stand-in for UnityEngine MonoBehaviour, ScriptableObject and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            FrameRunner._coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in FrameRunner._coroutines.ToArray())
            {
                if (c._owner == this) c.Stop();
            }
        }

        internal override void OnDeactivate()
        {
            base.OnDeactivate();
            StopAllCoroutines();
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        internal float _progress;
        internal bool _done;

        public bool isDone => _done;
        public float progress => _progress;
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _until;
        private int _frame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            _done = true;
            FrameRunner._coroutines.Remove(this);
        }

        /// <summary>Whether the yielded instruction lets the routine go on in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= _frame) return false;
            switch (_wait)
            {
                case WaitForSeconds _: return Time.time >= _until - 1e-5f;
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the routine to its next yield; a yielded IEnumerator runs nested at once.</summary>
        internal void Advance()
        {
            _frame = Time.frameCount;
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) Stop();
                    continue;
                }
                _wait = top.Current;
                if (_wait is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (_wait is WaitForSeconds w) _until = Time.time + w._seconds;
                return;
            }
        }
    }
}
