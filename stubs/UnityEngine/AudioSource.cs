// Stand-in for UnityEngine.AudioSource (Unity audio): the clip and its settings as plain state; a played clip counts
// as playing for its length (none for the blank clips here). Nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        float endTime;

        public bool isPlaying => Time.time < endTime;

        public void Play()
        {
            endTime = Time.time + (clip == null ? 0f : clip.length);
        }

        public void Stop()
        {
            endTime = 0f;
        }
    }
}
