// Stand-in for the engine's UnityEngine.Coroutine: a running IEnumerator started by
// MonoBehaviour.StartCoroutine.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        private readonly IEnumerator routine;

        /// <summary>
        /// The frame it was started in; its next step is in the frame after.
        /// </summary>
        internal readonly int startFrame;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
            startFrame = Time.frameCount;
        }

        /// <summary>
        /// Resumes the routine unless what it last yielded still holds it (a WWW not yet done).
        /// Returns false once it has finished. An exception ends it and is logged as the engine does.
        /// </summary>
        internal bool Step()
        {
            WWW waitingFor = routine.Current as WWW;
            if (waitingFor != null && !waitingFor.isDone)
                return true;
            try
            {
                return routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }
}
