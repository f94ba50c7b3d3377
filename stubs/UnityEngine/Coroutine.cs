// Stand-in for UnityEngine.Coroutine (Unity engine): a running IEnumerator, advanced once a frame.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;

        /// <summary>The frame of the last yield: a routine resumes on a later frame only.</summary>
        internal int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Runs until the next yield (the game's routines yield null, a frame each).</summary>
        internal void Advance()
        {
            yieldFrame = Time.frameCount;
            try
            {
                done = !routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
        }
    }

    /// <summary>A scene load asked for; it happens at the end of the frame.</summary>
    public class AsyncOperation
    {
    }
}
