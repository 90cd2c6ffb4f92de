// Stand-in for the engine's UnityEngine.AudioSource: plays a clip. With no sound device, Play starts
// a timer of the clip's length on the engine clock and isPlaying reads it.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public int priority = 128;
        public float panLevel = 1f;

        private float playingUntil = -1f;

        public bool isPlaying
        {
            get { return playingUntil >= 0f && (loop || Time.time < playingUntil); }
        }

        public void Play()
        {
            playingUntil = clip == null ? -1f : Time.time + clip.length;
        }

        public void Stop()
        {
            playingUntil = -1f;
        }

        public void Pause()
        {
            playingUntil = -1f;
        }
    }
}
