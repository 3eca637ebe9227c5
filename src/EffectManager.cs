/*
 * Spawns particle effect prefabs by name. Each name is looked up first in a cache seeded from the
 * inspector presets, and otherwise loaded through the asset bundle manager and cached. Each
 * spawned object gets an auto-destroy component.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public static EffectManager instance;			//staticにもインスタンスを持つ

	public GameObject[] PresetList;

	private Dictionary<string, GameObject> m_cacheList;

	private void Awake()
	{
		instance = this;
		// The cache is ready in Awake, so another object's Start can play an effect.
		InitPreset();
	}

	public static GameObject Play(string name, GameObject node)
	{
		return instance._Play(name, node, Vector3.zero, Quaternion.identity);
	}

	public static GameObject Play(string name, GameObject node, Vector3 pos, Vector3 rot)
	{
		return instance._Play(name, node, pos, Quaternion.Euler(rot));
	}

	public static GameObject Play(string name, GameObject node, Vector3 pos, Quaternion rot)
	{
		return instance._Play(name, node, pos, rot);
	}

	private GameObject _Play(string name, GameObject node, Vector3 pos, Quaternion rot)
	{
		GameObject asset = GetAsset(name);
		if(asset == null)
		{
			return null;
		}

		GameObject obj = Object.Instantiate(asset, pos, rot) as GameObject;
		if(node != null)
		{
			// Passing false keeps the local values, so pos and rot become offsets from node
			// instead of world values.
			obj.transform.SetParent(node.transform, false);
		}
		obj.gameObject.AddComponent<ParticleSystemAutoDestroy>();
		return obj;
	}

	private GameObject GetAsset(string name)
	{
		if(m_cacheList.ContainsKey(name))
		{
			return m_cacheList[name];
		}

		// The cache is read back right after this call, so a hit here depends on the callback
		// having run by then; on error nothing is cached, null is returned, and the next call
		// loads again.
		AssetBundleManager.GetAssetSync(string.Format("Effect/{0}.prefab", name), (asset, error) =>
		{
			if(this == null)
			{
				return;
			}
			if(error)
			{
				return;
			}
			m_cacheList[name] = asset as GameObject;
		});

		if(m_cacheList.ContainsKey(name))
		{
			return m_cacheList[name];
		}

		return null;
	}

	private void InitPreset()
	{
		m_cacheList = new Dictionary<string, GameObject>();
		
		foreach(GameObject obj in PresetList)
		{
			// Presets are keyed by object name, and a later preset with the same name replaces an
			// earlier one.
			m_cacheList[obj.name] = obj;
		}
	}
}
