/*
 * Working replacement of Spine's AnimationState and TrackEntry, written from the project's callers.
 * Nothing is drawn and every animation lasts a plain 1 s: SetAnimation puts a new entry on its
 * track; a non-looping entry fires Complete once when its second is over, a looping one at the end
 * of every cycle. The SkeletonGraphic that owns the state advances it on the frame loop.
 */
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public partial class TrackEntry
    {
        internal bool m_Loop;
        internal float m_Time;
    }

    public partial class AnimationState
    {
        internal const float PlainDuration = 1f;
        private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry { m_Loop = loop };
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float deltaTime)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null)
                {
                    continue;
                }
                int before = (int)((entry.m_Time + 0.0001f) / PlainDuration);
                entry.m_Time += deltaTime;
                int after = (int)((entry.m_Time + 0.0001f) / PlainDuration);
                if (!entry.m_Loop)
                {
                    after = before < 1 && after >= 1 ? 1 : 0;
                    before = 0;
                }
                for (int n = before; n < after && m_Tracks[i] == entry; n++)
                {
                    if (Complete != null)
                    {
                        Complete(entry);
                    }
                }
            }
        }
    }
}
