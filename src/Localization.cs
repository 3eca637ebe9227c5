/*
 * Holds a key-to-text table parsed from a TextAsset of key=value lines and serves lookups through
 * static methods. Awake registers the first instance, Start parses the assigned asset, and
 * UpdateLocalization can replace the whole table later. Every static lookup returns an empty
 * result while no instance or table exists.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class Localization : MonoBehaviour
{
    public TextAsset m_language;
 
    private Dictionary<string, string> m_localization;
 
    private static Localization m_instance;
 
    public static bool ContainsKey(string key)
    {
        if (m_instance == null)
            return false;
 
        if (m_instance.m_localization == null)
            return false;
 
        return m_instance.m_localization.ContainsKey(key);
    }
 
    public static string Get(string key)
    {
        if (m_instance == null)
            return string.Empty;
 
        if (m_instance.m_localization == null)
            return string.Empty;
 
        if (!m_instance.m_localization.ContainsKey(key))
            return string.Empty;
 
        return m_instance.m_localization[key];
    }
 
 
    public static List<string> GetAll( string key )
	{
		List<string> m_resList = new List<string> ();
        if (m_instance == null)
            return m_resList;
 
		if (m_instance.m_localization == null)
            return m_resList;
 
		foreach (var kvp in m_instance.m_localization) 
		{
			// This is a prefix match: GetAll("ITEM_") collects the value of every key starting
			// with "ITEM_", in the dictionary's enumeration order.
			if( kvp.Key.IndexOf( key ) == 0 )
				m_resList.Add( kvp.Value );
		}
 
		return m_resList;
    }
 
 
    public static void UpdateLocalization(string localization)
    {
        if (m_instance == null)
            return;
 
        m_instance._UpdateLocalization(localization);
    }
 
    private void _UpdateLocalization(string localization)
    {
        // A new dictionary replaces the old one, so keys missing from the new text disappear.
        m_localization = new Dictionary<string, string>();
 
        string[] list = localization.Split('\n');
        foreach (string keyValue in list)
        {
            // Splits on every '=' and uses only the first two parts, so "a=b=c" stores "b" under
            // "a". A line with no '=' is skipped, and a later duplicate key overwrites an earlier
            // one.
            string[] keyValuePair = keyValue.Split('=');
            if (keyValuePair.Length < 2)
                continue;
            // Literal backslash-n sequences in the text become real line breaks.
            m_localization[keyValuePair[0]] = keyValuePair[1].Replace("\\n", "\n");
        }
    }
 
    void Awake()
    {
        // On a duplicate, this new object is destroyed and the existing instance stays
        // registered.
        if(m_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
    }
    
    void Start()
    {
        UpdateLocalization(m_language.text);
    }
}
