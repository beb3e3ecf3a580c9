// Stand-in for Unity's Profiler: memory figures from the .NET garbage collector.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static uint GetMonoUsedSize() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
    }
}
