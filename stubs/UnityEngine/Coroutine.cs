// Stand-in for UnityEngine.Coroutine (Unity engine): a running IEnumerator, advanced once a frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal bool done;
        float resumeTime;
        object waitingFor;

        /// <summary>The frame of the last yield: a routine resumes on a later frame only.</summary>
        internal int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        /// <summary>Runs until the next yield that waits, handling nested routines, WaitForSeconds and async loads.</summary>
        internal void Advance()
        {
            yieldFrame = Time.frameCount;
            if (Time.time < resumeTime || (waitingFor is Coroutine c && !c.done) || (waitingFor is AsyncOperation op && !op.isDone))
            {
                return;
            }
            waitingFor = null;
            while (!done)
            {
                IEnumerator top = routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    routines.Pop();
                    done = routines.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    resumeTime = Time.time + w.seconds;
                }
                waitingFor = y;
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A scene load in progress: done at the end of the frame it was asked in.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress => isDone ? 1f : 0f;
    }
}
