// Stand-in for Unity's engine: Playables (director, playables, behaviours); a director plays a timeline's clips.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
        Delayed
    }

    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    public enum DirectorUpdateMode
    {
        DSPClock,
        GameTime,
        UnscaledGameTime,
        Manual
    }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour Clone()
        {
            return (PlayableBehaviour)MemberwiseClone();
        }
    }

    internal class PlayableNode
    {
        public PlayableBehaviour behaviour;
        public Playable[] inputs;
        public float[] weights;
        public double time;
        public double duration = double.MaxValue;
        public double start;
        public bool playing;
        public object playerData;
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct Playable : IPlayable
    {
        private PlayableHandle m_handle;

        internal Playable(PlayableHandle handle)
        {
            m_handle = handle;
        }

        public static Playable Null { get { return new Playable(); } }

        public PlayableHandle GetHandle()
        {
            return m_handle;
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        private PlayableHandle m_handle;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, new T(), inputCount, false);
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return Create(graph, template ?? new T(), inputCount, template != null);
        }

        private static ScriptPlayable<T> Create(PlayableGraph graph, T behaviour, int inputCount, bool clone)
        {
            var node = new PlayableNode();
            node.behaviour = clone ? behaviour.Clone() : behaviour;
            node.inputs = new Playable[inputCount];
            node.weights = new float[inputCount];
            var playable = new ScriptPlayable<T>();
            playable.m_handle.node = node;
            node.behaviour.OnPlayableCreate(playable);
            return playable;
        }

        public PlayableHandle GetHandle()
        {
            return m_handle;
        }

        public T GetBehaviour()
        {
            return m_handle.node == null ? null : (T)m_handle.node.behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.m_handle);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            PlayableNode node = playable.GetHandle().node;
            if (node != null && !(node.behaviour is T))
            {
                throw new InvalidCastException("The playable does not hold a " + typeof(T).Name);
            }
            var result = new ScriptPlayable<T>();
            result.m_handle.node = node;
            return result;
        }
    }

    public static class PlayableExtensions
    {
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            return node == null ? 0 : node.inputs.Length;
        }

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            return playable.GetHandle().node.inputs[inputPort];
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            return playable.GetHandle().node.weights[inputIndex];
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            return node == null ? 0 : node.time;
        }

        public static double GetDuration<U>(this U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            return node == null ? 0 : node.duration;
        }
    }

    public struct PlayableGraph
    {
        private IExposedPropertyTable m_resolver;

        internal PlayableGraph(IExposedPropertyTable resolver)
        {
            m_resolver = resolver;
        }

        public IExposedPropertyTable GetResolver()
        {
            return m_resolver;
        }
    }

    public struct PlayableBinding
    {
        public string streamName { get; set; }
        public Object sourceObject { get; set; }
        public Type sourceBindingType { get; set; }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration { get { return double.PositiveInfinity; } }

        public virtual IEnumerable<PlayableBinding> outputs { get { return new PlayableBinding[0]; } }
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        private Dictionary<Object, Object> m_bindings = new Dictionary<Object, Object>();
        private Dictionary<PropertyName, Object> m_references = new Dictionary<PropertyName, Object>();
        // The graph while playing: one mixer per track, its inputs the track's clips.
        private List<Playable> m_mixers;

        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; }
        public DirectorUpdateMode timeUpdateMode { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public double duration
        {
            get { return playableAsset == null ? 0 : playableAsset.duration; }
        }

        public void Play()
        {
            if (playableAsset == null)
            {
                return;
            }
            state = PlayState.Playing;
            if (m_mixers != null)
            {
                return;
            }
            m_mixers = new List<Playable>();
            var graph = new PlayableGraph(this);
            var timeline = playableAsset as TimelineAsset;
            // Only a TimelineAsset yields playables here, so any other asset plays an empty graph.
            // Unity builds the graph from the asset's own CreatePlayable.
            foreach (TrackAsset track in timeline == null ? new TrackAsset[0] : timeline.GetOutputTracks())
            {
                var clips = new List<TimelineClip>(track.GetClips());
                Playable mixer = track.muted || clips.Count == 0 ? Playable.Null : track.CreateTrackMixer(graph, gameObject, clips.Count);
                PlayableNode m = mixer.GetHandle().node;
                if (m == null)
                {
                    continue;
                }
                Object binding;
                m_bindings.TryGetValue(track, out binding);
                m.playerData = binding;
                for (int i = 0; i < clips.Count; i++)
                {
                    m.inputs[i] = ((PlayableAsset)clips[i].asset).CreatePlayable(graph, gameObject);
                    m.inputs[i].GetHandle().node.start = clips[i].start;
                    m.inputs[i].GetHandle().node.duration = clips[i].duration;
                }
                m_mixers.Add(mixer);
            }
            ForEachNode(m_mixers, (p, n) => n.behaviour.OnGraphStart(p));
        }

        public void Stop()
        {
            List<Playable> mixers = m_mixers;
            m_mixers = null;
            state = PlayState.Paused;
            time = 0;
            if (mixers != null)
            {
                ForEachNode(mixers, (p, n) =>
                {
                    SetPlaying(p, false, new FrameData());
                    n.behaviour.OnGraphStop(p);
                    n.behaviour.OnPlayableDestroy(p);
                });
            }
        }

        // Calls each mixer and clip; as in the engine, an exception from a behaviour is logged and the rest go on.
        private static void ForEachNode(List<Playable> mixers, Action<Playable, PlayableNode> action)
        {
            foreach (Playable mixer in mixers)
            {
                var nodes = new List<Playable>(mixer.GetHandle().node.inputs);
                nodes.Insert(0, mixer);
                foreach (Playable p in nodes)
                {
                    try
                    {
                        action(p, p.GetHandle().node);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        // OnBehaviourPlay when a playable starts playing, OnBehaviourPause when it stops.
        private static void SetPlaying(Playable p, bool playing, FrameData info)
        {
            PlayableNode n = p.GetHandle().node;
            if (n.playing != playing)
            {
                n.playing = playing;
                if (playing)
                {
                    n.behaviour.OnBehaviourPlay(p, info);
                }
                else
                {
                    n.behaviour.OnBehaviourPause(p, info);
                }
            }
        }

        // A clip plays (weight 1) while the time is inside it; mixers get the track's binding as playerData.
        private void Evaluate(float deltaTime)
        {
            var info = new FrameData { deltaTime = deltaTime };
            List<Playable> mixers = m_mixers;
            foreach (Playable mixer in mixers.ToArray())
            {
                PlayableNode m = mixer.GetHandle().node;
                m.time = time;
                SetPlaying(mixer, true, info);
                m.behaviour.PrepareFrame(mixer, info);
                for (int i = 0; i < m.inputs.Length && m_mixers == mixers; i++)
                {
                    Playable clip = m.inputs[i];
                    PlayableNode c = clip.GetHandle().node;
                    bool inside = time >= c.start && time < c.start + c.duration;
                    // Weights are only ever 0 or 1 here. Unity's timeline blends them in between
                    // during clip overlaps and ease-in or ease-out.
                    m.weights[i] = inside ? 1f : 0f;
                    c.time = Math.Min(Math.Max(time - c.start, 0), c.duration);
                    SetPlaying(clip, inside, info);
                    if (inside && m_mixers == mixers)
                    {
                        c.behaviour.PrepareFrame(clip, info);
                        c.behaviour.ProcessFrame(clip, info, m.playerData);
                    }
                }
                if (m_mixers != mixers)
                {
                    return;
                }
                m.behaviour.ProcessFrame(mixer, info, m.playerData);
            }
        }

        public void SetGenericBinding(Object key, Object value)
        {
            m_bindings[key] = value;
        }

        public void SetReferenceValue(PropertyName id, Object value)
        {
            m_references[id] = value;
        }

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            Object value;
            idValid = m_references.TryGetValue(id, out value);
            return value;
        }

        // Advances the time while playing and evaluates the graph; at the end it holds, loops or stops per extrapolationMode.
        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            // Manual and DSPClock advance by game time here. Under Manual, Unity does not advance
            // the time on its own.
            float deltaTime = timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            time += deltaTime;
            double end = duration;
            if (time >= end && extrapolationMode == DirectorWrapMode.Hold)
            {
                time = end;
            }
            else if (time >= end && extrapolationMode == DirectorWrapMode.Loop)
            {
                time = end > 0 ? time % end : 0;
            }
            else if (time >= end)
            {
                Stop();
                return;
            }
            Evaluate(deltaTime);
        }
    }
}
