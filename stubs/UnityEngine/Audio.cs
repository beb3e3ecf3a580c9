// Stand-in for Unity's AudioSource and AudioListener: they keep what is set on them and play nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public void Play() { }
        public void PlayDelayed(float delay) { }
        public void Stop() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
