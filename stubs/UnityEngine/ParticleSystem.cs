// Stand-in for Unity's ParticleSystem: stop and simulate set its time; nothing is emitted or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float time { get; set; }

        public void Play() { Play(true); }
        /// <summary>
        /// Play starts nothing in this stub, unlike Unity, where it begins emission; only the
        /// children are walked.
        /// </summary>
        public void Play(bool withChildren) { if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { time = 0f; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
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
