/*
 * Keeps a particle system moving while the game is paused by stepping it with unscaled time, only
 * when timeScale is zero.
 */
using UnityEngine;

public class ParticleSystemIgnoreTimeScale : MonoBehaviour
{
    private ParticleSystem m_particle;

    public void Awake()
    {
        m_particle = gameObject.GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if(m_particle == null)
        {
            return;
        }

        if(Time.timeScale != 0.0f)
        {
            return;
        }

        // The true argument steps child particle systems as well, and false continues the
        // simulation from where it was instead of restarting it.
        m_particle.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
