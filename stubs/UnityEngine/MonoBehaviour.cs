// Stand-in for the engine's UnityEngine.MonoBehaviour: the base of the game's scripts. The frame
// loop (EngineLoop) sends it Start, Update, OnGUI and OnPostRender and steps its coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the coroutine up to its first yield now; the loop resumes it once a frame after
        /// Update (a yielded WWW holds it until the download is done).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Step())
                coroutines.Add(coroutine);
            return coroutine;
        }
    }
}
