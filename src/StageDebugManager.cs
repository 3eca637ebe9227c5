/*
 * A static key/value store and text log for debugging, backed by the most recently awakened
 * instance. Every call returns a default or does nothing when no instance exists. Logged lines are
 * also forwarded to Debug_DamageLog when that exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StageDebugManager : MonoBehaviour
{
    private static StageDebugManager m_instance;
    private Dictionary<string, object> m_debugData = new Dictionary<string, object>();

    private string m_log;
    private List<string> m_logList = new List<string>();

    public static void SetData(string key, object val)
    {
        if (m_instance == null) { return; }
        // An existing key is overwritten.
        m_instance.m_debugData[key] = val;
    }

    public static int GetInt(string key)
    {
        if (m_instance == null) { return 0; }
        if (!m_instance.m_debugData.ContainsKey(key)) { return 0; }
        // Convert.ToInt32 throws for values it cannot convert, such as a non-numeric string.
        return Convert.ToInt32(m_instance.m_debugData[key]);
    }

    public static bool GetBool(string key)
    {
        if (m_instance == null) { return false; }
        if (!m_instance.m_debugData.ContainsKey(key)) { return false; }
        return Convert.ToBoolean(m_instance.m_debugData[key]);
    }

    public static void AddLog(string log)
    {
        if (m_instance == null) { return; }
        // A newline goes only between entries, so the log never starts with a blank line.
        if (!string.IsNullOrEmpty(m_instance.m_log))
        {
            m_instance.m_log += "\n";
        }

        m_instance.m_log += log;

        if( Debug_DamageLog.sInstance != null )
        {
            Debug_DamageLog.sInstance.AddLogText( log );
        }
    }

    public static string GetLog()
    {
        if (m_instance == null) { return string.Empty; }
        // Trim removes leading and trailing whitespace from the whole log, not from each line.
        return (m_instance.m_log ?? string.Empty).Trim();
    }

    private void Awake()
    {
        // The last instance to wake replaces any earlier one.
        m_instance = this;
    }
}
