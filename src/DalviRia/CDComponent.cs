// The project's own countdown component: ticks with the milliseconds left on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia.Common
{
    /// <summary>
    /// Countdowns are keyed by a serial id and advanced in Update by the frame time in
    /// milliseconds.
    /// </summary>
    public class CDComponent : GameFrameworkComponent
    {
        private class CDer
        {
            public long Total;
            public long Interval;
            /// <summary>
            /// Milliseconds piled up since the countdown was added, kept as a float because the
            /// frame time is a float.
            /// </summary>
            public float Time;
            public long NextTick;
            /// <summary>
            /// Update works on a copy of the table, so this flag is what stops a countdown removed
            /// from inside a tick callback.
            /// </summary>
            public bool Removed;
            public Action<long, object> Tick;
            public object UserData;
        }

        private readonly Dictionary<long, CDer> m_CDers = new Dictionary<long, CDer>();
        private long m_Serial;

        /// <summary>
        /// 添加倒计时：开始时、每隔intervalMs、结束时(0)回调剩余毫秒；totalMs为0时一直回调直到移除
        /// </summary>
        public long AddCDer(long totalMs, Action<long> tick, long intervalMs)
        {
            return AddCDer(totalMs, (left, data) => tick(left), null, intervalMs);
        }

        public long AddCDer(long totalMs, Action<long, object> tick, object userData, long intervalMs)
        {
            CDer cder = new CDer();
            cder.Total = totalMs;
            // The interval is at least 1 ms, so Update's catch-up loop always moves NextTick
            // forward.
            cder.Interval = Math.Max(1, intervalMs);
            // The first tick falls one interval in, clamped to the total. With total 3000 and
            // interval 1000 it is 1000; with total 500 it is 500.
            cder.NextTick = totalMs > 0 ? Math.Min(cder.Interval, totalMs) : cder.Interval;
            cder.Tick = tick;
            cder.UserData = userData;
            long id = ++m_Serial;
            m_CDers.Add(id, cder);
            // The first callback runs before the id is returned, so it cannot know its own id yet.
            tick(totalMs, userData);
            return id;
        }

        public object GetCDer(long id)
        {
            CDer cder;
            return m_CDers.TryGetValue(id, out cder) ? cder : null;
        }

        public void RemoveCDer(long id)
        {
            CDer cder;
            if (m_CDers.TryGetValue(id, out cder))
            {
                cder.Removed = true;
                m_CDers.Remove(id);
            }
        }

        private void Update()
        {
            // Iterates a copy so callbacks can add or remove countdowns during the loop.
            foreach (KeyValuePair<long, CDer> pair in new List<KeyValuePair<long, CDer>>(m_CDers))
            {
                CDer cder = pair.Value;
                cder.Time += Time.deltaTime * 1000f;
                // A long frame can fire several ticks in one Update. With interval 1000, a jump of
                // 2500 ms fires the ticks at 1000 and 2000.
                while (!cder.Removed && cder.Time >= cder.NextTick)
                {
                    long left = cder.Total - cder.NextTick;
                    // With total 3000 and interval 1000, the ticks report 2000 and 1000. At 3000
                    // the remaining time is 0, so the countdown is removed first and then reports
                    // 0 once.
                    if (cder.Total > 0 && left <= 0)
                    {
                        RemoveCDer(pair.Key);
                        cder.Tick(0, cder.UserData);
                        break;
                    }
                    // Clamped to Total so the last tick lands exactly at the end.
                    cder.NextTick = cder.Total > 0 ? Math.Min(cder.NextTick + cder.Interval, cder.Total) : cder.NextTick + cder.Interval;
                    // An endless countdown (Total 0) reports 0 at every interval until it is
                    // removed.
                    cder.Tick(cder.Total > 0 ? left : 0, cder.UserData);
                }
            }
        }
    }
}
