/*
 * Replaces Text fonts by name with fonts from a list held by one scene instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FontManager : UIBase
{
	public static FontManager m_instance;
	public Font[] FontList;

	private Dictionary<string, Font> m_fontList;

	public static void ApplyFromText(GameObject node)
	{
		// Inactive children are included; a Text whose font name has no key keeps its font.
		foreach(Text text in node.GetComponentsInChildren<Text>(true))
		{
			if(text.font == null)
			{
				continue;
			}
			Font font = GetFont(text.font.name);
			if(font == null)
			{
				continue;
			}
			text.font = font;
		}
	}

	public static Font GetFont(string key)
	{
		if(m_instance == null)
		{
			return null;
		}
		if(m_instance.m_fontList.ContainsKey(key) == false)
		{
			return null;
		}
		return m_instance.m_fontList[key];
	}

	void Awake()
	{
		m_instance = this;

		m_fontList = new Dictionary<string, Font>();

		foreach (Font font in FontList)
		{
			// Keys drop "_incl", so a font "Foo_incl" is used for any Text whose font is named
			// "Foo".
			m_fontList[font.name.Replace("_incl", string.Empty)] = font;
		}
	}
}
