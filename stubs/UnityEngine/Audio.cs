// Stand-in for Unity's AudioSource, AudioListener and AudioClip: they keep what is set on them and play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float m_PlayingSince = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (m_PlayingSince < 0f || Time.time < m_PlayingSince) return false;
                return loop || clip == null || clip.length <= 0f || Time.time - m_PlayingSince < clip.length;
            }
        }

        public void Play() { m_PlayingSince = Time.time; }
        public void Play(ulong delay) { m_PlayingSince = Time.time + delay / 44100f; }
        public void PlayDelayed(float delay) { m_PlayingSince = Time.time + delay; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_PlayingSince = -1f; }
        public void Pause() { m_PlayingSince = -1f; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
