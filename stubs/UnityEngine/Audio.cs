// Stand-in for Unity's audio: nothing is heard; AudioSource keeps its settings and an isPlaying flag.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; time = 0f; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
