/*
 * Renders card effect prefabs into shared render textures, with one texture and one camera per
 * energy ID, created on first request and reference counted. GetTexture returns the texture at
 * once and starts CreateEffect, which parents a camera clone under this object, loads the effect
 * prefab under it and points the camera at the texture. DestroyEffect lowers the count and, at
 * zero, releases the texture and destroys the matching camera. The static methods go through
 * m_instance, so Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardEffectManager : UIBase
{
	private static CardEffectManager m_instance;

	private Dictionary<int, RenderTexture> m_textures;

	/// <summary>
	/// Number of live users of each energy ID's texture; its keys are added and removed together
	/// with m_textures.
	/// </summary>
	private Dictionary<int, int> m_refCount;

	public GameObject m_cameraObj;

	/// <summary>
	/// Number of successful effect loads so far. Each new camera is shifted 1000 units along x per
	/// earlier load, so effects render apart; for example, the third camera sits at x+2000.
	/// </summary>
	private int count;

	private void Awake()
	{
		m_instance = this;
		m_textures = new Dictionary<int, RenderTexture>();
		m_refCount = new Dictionary<int, int>();
	}

	public static RenderTexture GetTexture(HERO.EnergyData energyData)
	{
		if (m_instance.m_textures.ContainsKey(energyData.EnergyID))
		{
			m_instance.m_refCount[energyData.EnergyID]++;
			return m_instance.m_textures[energyData.EnergyID];
		}
		// The texture is returned before the effect loads, and it stays blank until the camera
		// targets it.
		RenderTexture renderTexture = new RenderTexture(640, 1136, 24, RenderTextureFormat.ARGB32);
		renderTexture.name = "effect_" + energyData.EnergyID.ToString();
		m_instance.m_textures[energyData.EnergyID] = renderTexture;
		m_instance.m_refCount[energyData.EnergyID] = 1;
		m_instance.StartCoroutine(m_instance.CreateEffect(energyData));
		return m_instance.m_textures[energyData.EnergyID];
	}

	public static void DestroyEffect(HERO.EnergyData energyData)
	{
		if (!(m_instance == null) && m_instance.m_refCount.ContainsKey(energyData.EnergyID))
		{
			m_instance.m_refCount[energyData.EnergyID]--;
			if (m_instance.m_refCount[energyData.EnergyID] <= 0)
			{
				foreach (Transform item in m_instance.transform)
				{
					// The camera is found by the name CreateEffect gives it, "effect_" plus the
					// ID.
					if (item.name == "effect_" + energyData.EnergyID.ToString())
					{
						m_instance.m_refCount.Remove(energyData.EnergyID);
						RenderTexture texture;
						if (m_instance.m_textures.TryGetValue(energyData.EnergyID, out texture) && texture != null)
						{
							// The camera is detached from the texture before the texture is
							// released.
							item.GetComponent<Camera>().targetTexture = null;
							texture.Release();
							UnityEngine.Object.Destroy(texture);
						}
						m_instance.m_textures.Remove(energyData.EnergyID);
						UnityEngine.Object.Destroy(item.gameObject);
					}
				}
			}
		}
	}

	private IEnumerator CreateEffect(HERO.EnergyData energyData)
	{
		bool bWait = true;
		GameObject cameraObj = UnityEngine.Object.Instantiate(m_cameraObj, base.transform);
		cameraObj.name = "effect_" + energyData.EnergyID.ToString();
		cameraObj.transform.position += new Vector3(1000 * count, 0, 0);
		// 286 is the default size; horizontal cards use 640 instead.
		cameraObj.GetComponent<Camera>().orthographicSize = 286;
		if (energyData.IsHorizontal)
		{
			cameraObj.GetComponent<Camera>().orthographicSize = 640;
		}
		string assetPath = string.Format("Effect/Card_{0}_{1}.prefab", energyData.Rarity.ToString("d2"), energyData.Attr.ToString("d2"));
		AssetBundleManager.GetAssetSync(assetPath, delegate(UnityEngine.Object asset, bool err)
		{
			if (!err)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(asset as GameObject, cameraObj.transform.Find("@CardEffectRoot"));
				gameObject.AddComponent<ParticleSystemIgnoreTimeScale>();
				cameraObj.GetComponent<Camera>().targetTexture = m_textures[energyData.EnergyID];
				cameraObj.gameObject.SetActive(true);
				count++;
				bWait = false;
			}
		});
		while (bWait)
		{
			yield return null;
		}
	}
}
