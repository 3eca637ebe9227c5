/*
 * Finds a texture by exact name in an inspector-assigned list through one scene instance; null
 * entries are skipped and the first match wins.
 */
using UnityEngine;

public class IconManager : MonoBehaviour
{
	private static IconManager m_instance;

	public string[] AssetPath;

	[Button("SetAssetList", "セット")]
	public int SetAssetButton;

	public Texture[] AssetList;

	/// <summary>
	/// Returns null before Awake or when no name matches.
	/// </summary>
	public static Texture GetTexture(string path)
	{
		if(m_instance == null)
		{
			return null;
		}
		return m_instance.GetAsset(path);
	}

	void Awake()
	{
		m_instance = this;
	}

	public Texture GetAsset(string name)
	{
		foreach(Texture tex in AssetList)
		{
			if(tex == null)
			{
				continue;
			}
			if(tex.name != name)
			{
				continue;
			}
			return tex;
		}
		return null;
	}

	public void SetAssetList()
	{
	}
}
