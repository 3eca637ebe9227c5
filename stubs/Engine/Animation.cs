// Stand-in for Unity's engine: legacy Animation and Animator (blank clips, state and time kept).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get { return m_states.Exists(s => s.enabled); }
        }

        // A state asked for by a name that has no clip gets an empty clip of that name.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = m_states.Find(s => s.name == name);
                if (state == null)
                {
                    AddClip(new AnimationClip { name = name }, name);
                    state = m_states[m_states.Count - 1];
                }
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { clip = clip, name = newName });
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = m_states.Find(s => s.name == name);
            return state == null ? null : state.clip;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Stops the other states; a state already under way is not rewound.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (AnimationState s in m_states)
            {
                s.enabled = s == state;
            }
            // Always true here, where Unity returns false when no clip has that name.
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = m_states.Find(s => s.name == name);
            if (state != null)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Unity applies the current states to the object.
        /// </summary>
        public void Sample()
        {
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = m_states.Find(s => s.name == name);
            return state != null && state.enabled;
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.ToArray().GetEnumerator();
        }

        // Plays the enabled states forward (or backward); a state that runs out stops and rewinds.
        private void Update()
        {
            foreach (AnimationState s in m_states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                float length = s.length;
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong)
                {
                    s.time = length > 0f ? ((s.time % length) + length) % length : 0f;
                }
                else if (wrapMode != WrapMode.ClampForever && ((s.time >= length && s.speed >= 0f) || (s.time <= 0f && s.speed < 0f)))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private string m_name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_name = name;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; private set; }
        public float length { get; private set; }

        public bool IsName(string name)
        {
            return m_name != null && (name == m_name || name == "Base Layer." + m_name);
        }
    }

    public class Animator : Behaviour
    {
        private string m_state;

        public AnimatorCullingMode cullingMode { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer and normalizedTime are ignored in this stub; Unity uses them to choose the
            // layer and start time.
            m_state = stateName;
        }

        // States have no motion (length 0), so a state has always run its course.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_state, 1f, 0f);
        }
    }
}
