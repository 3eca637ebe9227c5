// Stand-in for Unity's engine: particle systems (settings kept, nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxCurve m_rateOverTime = new MinMaxCurve(10f);

        public EmissionModule emission { get { return new EmissionModule(this); } }

        // No particles are ever alive.
        public bool IsAlive(bool withChildren = true)
        {
            return false;
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }
        }

        // Like Unity's modules, a copy still changes the system it came from.
        public struct EmissionModule
        {
            private ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_system.m_rateOverTime; }
                set { m_system.m_rateOverTime = value; }
            }
        }
    }
}
