// Stand-in for Unity's legacy Animation, AnimationClip and AnimationState: playing lasts the clip's length; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        string m_Playing;
        float m_StartedAt;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { AnimationState s; return m_States.TryGetValue(name, out s) ? s : null; } }

        public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { name = newName, clip = clip }; }

        public bool isPlaying { get { return m_Playing != null && IsPlaying(m_Playing); } }

        public bool IsPlaying(string name)
        {
            if (m_Playing != name) return false;
            AnimationState s = this[name];
            AnimationClip c = s != null ? s.clip : clip;
            float len = c != null ? c.length : 0f;
            WrapMode wm = s != null && s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
            return wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever || Time.time - m_StartedAt < len;
        }

        public bool Play() { return Play(clip != null ? clip.name : ""); }

        public bool Play(string animation)
        {
            m_Playing = animation;
            m_StartedAt = Time.time;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
        public void Sample() { }
    }
}
