/*
 * Destroys its object once its particle system is no longer alive; with no particle system it
 * never destroys.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	private ParticleSystem m_particle;


	public void Start()
	{
		m_particle = GetComponent<ParticleSystem>();
	}

	public void Update()
	{
		if(m_particle == null)
		{
			return;
		}
		if(m_particle.IsAlive())
		{
			return;
		}
		Destroy(gameObject);
	}
}
