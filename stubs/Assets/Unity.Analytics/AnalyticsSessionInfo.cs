// Stand-in for Unity's Analytics package (AnalyticsSessionInfo), not available here: one session id per run.
using System;

namespace UnityEngine.Analytics
{
    public static class AnalyticsSessionInfo
    {
        static readonly long id = DateTime.UtcNow.Ticks;
        public static long sessionId { get { return id; } }
    }
}
