// Stand-in for UnityEngine (the engine is not rebuilt here): coroutines and the things they can
// wait on (null = next frame, WaitForSeconds, a nested IEnumerator, another Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary> Waits that many seconds of game time (Time.time). </summary>
    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    /// <summary> A running coroutine: a stack of IEnumerators (nested ones on top). </summary>
    public sealed class Coroutine
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private int _resumeFrame;
        private float _resumeTime;
        private Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        internal bool Done { get; private set; }

        internal bool IsDue
        {
            get
            {
                return Time.frameCount >= _resumeFrame
                    && Time.time >= _resumeTime - Scene.TimeEpsilon
                    && (_waitFor == null || _waitFor.Done);
            }
        }

        internal void Stop()
        {
            Done = true;
            _stack.Clear();
        }

        /// <summary> Runs until the next yield that waits; exceptions end the coroutine and are logged. </summary>
        internal void Step()
        {
            while (!Done)
            {
                if (_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, Owner);
                    Stop();
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _resumeFrame = Time.frameCount + 1;
                _resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
                _waitFor = yielded as Coroutine;
                return;
            }
        }
    }
}
