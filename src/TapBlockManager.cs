/*
 * Counts requests to block taps: each IsEnabled = true adds one, each false removes one, and the
 * object stays active only while the count is above zero.
 */
using System;
using UnityEngine;

public class TapBlockManager : MonoBehaviour
{
    public static TapBlockManager instance;

    int m_count;
    Action m_didTap;

    public static bool IsEnabled
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            return instance.m_count > 0;
        }
        set
        {
            if (value)
            {
                instance.m_count++;
            }
            else
            {
                instance.m_count--;
            }
            // E.g. true, true, then false leaves a count of 1, so the object stays active.
            instance.gameObject.SetActive( IsEnabled );
        }
    }

    private void Awake()
    {
        // Only the first instance to wake registers.
        if (instance != null)
        {
            return;
        }

        instance = this;

        gameObject.SetActive( IsEnabled );

    }

    static void DebugLog( string log )
    {
        Debug.Log( string.Format( "<color=Green>{0}</color>", log ) );
    }
}
