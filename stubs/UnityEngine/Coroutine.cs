// Stand-in for Unity's Coroutine: a running IEnumerator owned by a MonoBehaviour, resumed each frame when its wait is over.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal Coroutine m_Child;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;

        internal Coroutine() { }
    }
}
