// Stand-in for Unity's engine: Timeline assets (tracks and their clips, played by PlayableDirector; lists code can fill).
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        All = 31
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }

        public Type inspectedType { get; private set; }
    }

    public class TimelineClip
    {
        public string displayName { get; set; }
        public Object asset { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end { get { return start + duration; } }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        public List<TimelineClip> m_clips = new List<TimelineClip>();
        internal List<TrackAsset> m_children = new List<TrackAsset>();

        public bool muted { get; set; }

        public IEnumerable<TimelineClip> GetClips()
        {
            return m_clips;
        }

        public IEnumerable<TrackAsset> GetChildTracks()
        {
            return m_children;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Null;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TimelineClip clip in m_clips)
                {
                    end = Math.Max(end, clip.end);
                }
                foreach (TrackAsset child in m_children)
                {
                    end = Math.Max(end, child.duration);
                }
                return end;
            }
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        public List<TrackAsset> m_tracks = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetRootTracks()
        {
            return m_tracks;
        }

        // All tracks, depth first.
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            var list = new List<TrackAsset>();
            AddTracks(m_tracks, list);
            return list;
        }

        private static void AddTracks(List<TrackAsset> tracks, List<TrackAsset> list)
        {
            foreach (TrackAsset track in tracks)
            {
                list.Add(track);
                AddTracks(track.m_children, list);
            }
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TrackAsset track in m_tracks)
                {
                    end = Math.Max(end, track.duration);
                }
                return end;
            }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (TrackAsset track in GetOutputTracks())
                {
                    yield return new PlayableBinding { streamName = track.name, sourceObject = track, sourceBindingType = null };
                }
            }
        }

        /// <summary>
        /// Builds no graph and returns Playable.Null, unlike Unity's TimelineAsset, which creates
        /// the playable that drives its tracks.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }
    }

    public class ControlPlayableAsset : PlayableAsset
    {
        public ExposedReference<GameObject> sourceGameObject;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }
    }
}
