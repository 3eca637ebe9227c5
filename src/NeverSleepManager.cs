/*
 * Keeps the screen awake while at least one tag is registered, and hands sleep back to the device
 * setting once none remain. One instance survives scene loads, duplicates destroy themselves, and
 * Start empties the tag set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NeverSleepManager : MonoBehaviour
{
    public static NeverSleepManager SharedInstance;

    public enum Tag
    {
        Battle,
        Loading,
        AssetBundle
    };
	
    //複数のスクリプトから管理するために、HashSetで登録されている全タグを管理し、
    //スリープ時間をデバイス依存の概念から独立させます
    HashSet<Tag> m_neverSleepTag;

    void Awake()
    {

        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        ClearNeverSleep();
    }

    public bool IsEnabled
    {
        get { return Screen.sleepTimeout == SleepTimeout.NeverSleep; }
    }

    public void ClearNeverSleep()
    {
        m_neverSleepTag = new HashSet<Tag>();
    }

    //スリープを防止するスクリプトからのSet。
    //どのスクリプトからとつなげるため、タグをつける
    public void SetNeverSleep(Tag tag, bool enable)
    {
        Debug.Log(string.Format("NeverSleepMamager.SetNeverSleep, tag:{0}, enable:{1}", tag, enable));

        if(m_neverSleepTag == null)
        {
            m_neverSleepTag = new HashSet<Tag>();
        }

        if (enable)
        {
			// 有効
			if(m_neverSleepTag.Count <= 0)
			{
				// まだ未設定であれば次回スリープ防止
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}

			if(m_neverSleepTag.Contains(tag) == false)
			{
				// 未登録であれば登録
				m_neverSleepTag.Add(tag);
			}
        }
        else
        {
			// 無効
			if(m_neverSleepTag.Contains(tag))
			{
				// 登録済み
				m_neverSleepTag.Remove(tag);
			}

			// Checked even when the tag was not registered, so disabling an unknown tag on an
			// empty set still restores the system setting. Example: with Battle and Loading set,
			// turning Loading off keeps NeverSleep.
			if(m_neverSleepTag.Count <= 0)
			{
				// 登録されているスリープ防止はなし
				// 端末の操作依存に戻す
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Debug.Log("AppCore SleepTimeOut:System Setting");
			}
        }
    }
}
