// Stand-in for the engine's UnityEngine.AudioClip: a sound. There is no sound device, so a clip
// only knows its length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public bool isReadyToPlay = true;
    }
}
