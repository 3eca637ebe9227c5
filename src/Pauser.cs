/*
 * Disables Unity components under a root and records each one, so Resume can re-enable exactly
 * what was switched off. Only components that are enabled, or particle objects that are active,
 * get recorded, so things that were already off stay off after Resume. PauseAll covers colliders,
 * renderers and behaviours; particle systems are paused only through PauseParticleSystem, which
 * deactivates their whole GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オブジェクトをポーズするクラス
/// </summary>
public class Pauser
{
	private List<object> m_pauseList;

	public Pauser()
	{
		m_pauseList = new List<object>();
	}

	/// <summary>
	/// 無効化可能なものをすべて無効化する
	/// </summary>
	/// <param name="root">Root.</param>
	public void PauseAll(GameObject root)
	{
		PauseCollider (root);
		PauseRenderer (root);
		PauseBehaviour (root);
	}

	/// <summary>
	/// パーティクルシステムを無効化する
	/// </summary>
	public void PauseParticleSystem(GameObject root)
	{
		// Without includeInactive, only components on active objects are found.
		foreach (ParticleSystem particle in root.GetComponentsInChildren<ParticleSystem> ())
		{
			if (particle == null)
				continue;

			if (!particle.gameObject.activeSelf)
				continue;

			particle.gameObject.SetActive (false);
			m_pauseList.Add (particle);
		}
	}

	/// <summary>
	/// コライダーを無効化する
	/// </summary>
	public void PauseCollider(GameObject root)
	{
		foreach (Collider col in root.GetComponentsInChildren<Collider> ()) {
			if(col == null) continue;
			if(!col.enabled) continue;
	
			col.enabled = false;
			m_pauseList.Add (col);
		}
	}

	/// <summary>
	/// レンダラーを無効化する
	/// </summary>
	public void PauseRenderer(GameObject root)
	{
		foreach (Renderer renderer in root.GetComponentsInChildren<Renderer> ()) {
			if(renderer == null) continue;
			if(!renderer.enabled) continue;

			renderer.enabled = false;
			m_pauseList.Add (renderer);
		}
	}

	/// <summary>
	/// 振る舞いを無効化する
	/// </summary>
	public void PauseBehaviour(GameObject root)
	{
		// Collider and Renderer do not derive from Behaviour, which is why they have their own
		// passes.
		foreach (Behaviour behaviour in root.GetComponentsInChildren<Behaviour> ()) {
			if(behaviour == null) continue;
			if(!behaviour.enabled) continue;

			behaviour.enabled = false;
			m_pauseList.Add (behaviour);
		}
	}

	/// <summary>
	/// 無効化したものを元に戻す
	/// </summary>
	public void Resume()
	{
		// Restores in reverse, undoing the latest pause first.
		m_pauseList.Reverse ();

		foreach (object obj in m_pauseList) {
			if(obj == null) continue;

			// The typed casts use Unity's null comparison, so destroyed components are skipped
			// even though the plain object check above does not catch them.
			var particle = obj as ParticleSystem;
			if(particle != null) {
				particle.gameObject.SetActive (true);
			}

			var collider = obj as Collider;
			if(collider != null) {
				collider.enabled = true;
			}

			var renderer = obj as Renderer;
			if(renderer != null) {
				renderer.enabled = true;
			}

			var behaviour = obj as Behaviour;
			if (behaviour != null) {
				behaviour.enabled = true;
			}
		}

		// A fresh list, so each recorded component is resumed only once.
		m_pauseList = new List<object> ();
	}
}
