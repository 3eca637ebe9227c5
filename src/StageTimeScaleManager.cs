/*
 * Combines three separately set factors into Unity's Time.timeScale from a scene singleton; each
 * setter stores its factor and recomputes at once, and is ignored before Awake.
 */
using UnityEngine;

/// <summary>
/// タイムスケール管理
/// </summary>
public class StageTimeScaleManager : MonoBehaviour
{
    //参照元
    static StageTimeScaleManager m_instance = null;

    //タイムスケール(システム)
    static public float SystemTimeScale
    {
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_systemTimeScale = value;
            m_instance.UpdateTimeScale();
        }
    }
    float m_systemTimeScale = 1.0f;

    //タイムスケール(イベント)
    static public float EventTimeScale
    {
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_eventTimeScale = value;
            m_instance.UpdateTimeScale();
        }
    }
    float m_eventTimeScale = 1.0f;

	//タイムスケール(ポップアップ)
	static public float PopupTimeScale
	{
		set
		{
			if (m_instance == null)
			{
				return;
			}
			m_instance.m_popupTimeScale = value;
			m_instance.UpdateTimeScale();
		}
	}
    float m_popupTimeScale = 1.0f;

    //タイムスケールを更新
    void UpdateTimeScale()
    {
        // Online, only the event factor applies, so system and popup values are stored without
        // effect. Offline all three multiply: 1 × 0.5 × 0 gives 0, which pauses the game.
        if(!PhotonNetwork.offlineMode)
        {
            Time.timeScale = m_eventTimeScale;
        }
        else
        {
            Time.timeScale = m_systemTimeScale * m_eventTimeScale * m_popupTimeScale;
        }
    }

    // Use this for initialization
    void Awake()
    {
        m_instance = this;
    }
}
