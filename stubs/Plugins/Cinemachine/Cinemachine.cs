// Stand-in for Cinemachine: virtual cameras, target groups and brains that keep their settings.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform m_LookAt;
        public Transform m_Follow;

        public Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        public Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [System.Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void OnEnable()
        {
            CinemachineCore.Instance.AddActiveBrain(this);
        }

        void OnDisable()
        {
            CinemachineCore.Instance.RemoveActiveBrain(this);
        }
    }

    public sealed class CinemachineCore
    {
        private static readonly CinemachineCore instance = new CinemachineCore();
        private readonly List<CinemachineBrain> activeBrains = new List<CinemachineBrain>();

        public static CinemachineCore Instance
        {
            get { return instance; }
        }

        public int BrainCount
        {
            get
            {
                activeBrains.RemoveAll(b => b == null);
                return activeBrains.Count;
            }
        }

        public CinemachineBrain GetActiveBrain(int index)
        {
            activeBrains.RemoveAll(b => b == null);
            return activeBrains[index];
        }

        internal void AddActiveBrain(CinemachineBrain brain)
        {
            activeBrains.Remove(brain);
            activeBrains.Insert(0, brain);
        }

        internal void RemoveActiveBrain(CinemachineBrain brain)
        {
            activeBrains.Remove(brain);
        }
    }
}
