// Stand-in for Unity's ParticleSystem: play, stop and simulate change its state; nothing is emitted or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float time { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying { get { return m_Playing; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; time = 0f; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { if (m_Playing) { m_Playing = false; m_Paused = true; } if (withChildren) ForChildren(p => p.Pause(false)); }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return m_Playing; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            m_Playing = false;
            m_Paused = true;
            if (withChildren) ForChildren(p => p.Simulate(t, false, restart));
        }

        void ForChildren(System.Action<ParticleSystem> act)
        {
            if (gameObject == null) return;
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                if (!ReferenceEquals(p, this)) act(p);
        }
    }
}
