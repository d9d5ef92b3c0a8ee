// Stand-in for the Spine runtime's animation state (spine-csharp 3.4 API): tracks, queued entries and their events over simulated time.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>An animation of a skeleton. Nothing is drawn, so every animation lasts the same simulated time.</summary>
    internal class Animation
    {
        public const float DefaultDuration = 1f;

        public Animation(string name) { Name = name; Duration = DefaultDuration; }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    /// <summary>A user event keyed in an animation. The stand-in's animations have none.</summary>
    public class Event
    {
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal int completed;

        internal Animation Animation { get; set; }
        internal bool Loop { get; set; }
        /// <summary>Seconds after the previous entry started before this one starts (queued entries).</summary>
        internal float Delay { get; set; }
        /// <summary>Seconds this entry has played.</summary>
        internal float Time { get; set; }
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation now on the track, dropping what was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0) delay += last.Animation.Duration;
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        internal void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        internal void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
        }

        /// <summary>Advances every track by delta seconds, raising Complete at the end of each loop and starting queued entries.</summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                entry.Time += delta;
                float duration = entry.Animation.Duration;
                int count = (int)(entry.Time / duration);
                if (!entry.Loop && count > 1) count = 1;
                while (entry.completed < count && tracks[i] == entry)
                {
                    entry.completed++;
                    if (Complete != null) Complete(this, i, entry.completed);
                }
                if (tracks[i] == entry && entry.next != null && entry.Time >= entry.next.Delay)
                {
                    TrackEntry next = entry.next;
                    float left = entry.Time - next.Delay;
                    SetCurrent(i, next);
                    next.Time = left;
                }
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
        }
    }
}
