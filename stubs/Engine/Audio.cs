// Stand-in for Unity's engine: audio mixer (parameters kept, groups made on request).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> m_params = new Dictionary<string, float>();
        private Dictionary<string, AudioMixerGroup> m_groups = new Dictionary<string, AudioMixerGroup>();

        public bool SetFloat(string name, float value)
        {
            m_params[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_params.TryGetValue(name, out value);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            AudioMixerGroup group;
            // Never empty: an unknown path gets a new group, where Unity returns none.
            if (!m_groups.TryGetValue(subPath, out group))
            {
                group = new AudioMixerGroup { name = subPath, audioMixer = this };
                m_groups[subPath] = group;
            }
            return new[] { group };
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
