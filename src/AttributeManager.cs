/*
 * Serves attribute icon and frame textures through one scene instance, and answers whether one
 * attribute is weak or strong against another.
 */
using UnityEngine;

public class AttributeManager : TextureAssets
{
	private static AttributeManager m_instance;

	public static Texture GetTexture(int attr)
	{
		if(m_instance == null)
		{
			return null;
		}
		// Names are padded to two digits, so attribute 3 looks up "Icon_Genus_03"; before Awake
		// runs, both getters return null.
		return m_instance.GetAsset("Icon_Genus_" + attr.ToString("d2"));
	}

	public static Texture GetWakuTexture(int attr)
	{
		if(m_instance == null)
		{
			return null;
		}
		return m_instance.GetAsset("Icon_Waku_" + attr.ToString("d2"));
	}

	/// <summary>
	/// Attributes 1, 2 and 3 form a cycle, while 4 and 5 count as both weak and strong against each
	/// other; any other value returns false.
	/// </summary>
	public static bool IsWeak(int attr1, int attr2)
	{
		switch(attr1)
		{
		case 1: return attr2 == 3;
		case 2: return attr2 == 1;
		case 3: return attr2 == 2;
		case 4: return attr2 == 5;
		case 5: return attr2 == 4;
		}
		return false;
	}

	public static bool IsStrong(int attr1, int attr2)
	{
		switch(attr1)
		{
		case 1: return attr2 == 2;
		case 2: return attr2 == 3;
		case 3: return attr2 == 1;
		case 4: return attr2 == 5;
		case 5: return attr2 == 4;
		}
		return false;
	}

	void Awake()
	{
		m_instance = this;
	}
}
