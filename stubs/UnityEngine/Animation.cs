// Stand-in for Unity's legacy Animation and AnimationClip: Play and Stop are accepted; nothing moves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }

        public bool Play() { return Play(clip != null ? clip.name : ""); }

        public bool Play(string animation) { return true; }

        public void Stop() { }
    }
}
