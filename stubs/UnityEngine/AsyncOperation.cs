// Stand-in for Unity's AsyncOperation: an operation finished over frames (a level load), with isDone and progress.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
    }
}
