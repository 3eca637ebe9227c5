/*
 * Shows one boss's name, attribute icon and HP bar through a static instance. Awake registers the
 * instance and hides the panel, Init shows the panel and binds the character's synced data, and
 * each Update refreshes the bar from that data. Until Init runs, Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	BossStatus
//	ボスステータス表示
//
///////////////////////////////////////////////////////////////////////////////////
public class BossStatus : UIBase
{
	static BossStatus m_instance = null;
	// UIのオブジェクト
	public GameObject m_root = null;
	SyncData_Character m_characterSync = null;

	// 表示初期化
	public static void Init(SyncData_Character characterSync)
	{
		if (m_instance == null) { return; }
		if (m_instance.m_root == null) { return; }
		m_instance.m_root.gameObject.SetActive(true);

		m_instance.m_characterSync = characterSync;
		// 名前設定
		m_instance.GetComponentFromName<Text>("@Name").text = characterSync.Name;
		m_instance.GetComponentFromName<RawImage>("@AttrIcon").texture = AttributeManager.GetTexture((int)characterSync.Attr);
	}

	// Awake 起動時処理
	void Awake()
	{
		m_instance = this;
		m_root.gameObject.SetActive(false);
	}

	// Update 更新処理
	void Update()
	{
		UpdateStatus();
	}

	void UpdateStatus()
	{
		if (m_characterSync == null) { return; }

		// Both values are cast to int before the division. For example, HP 250 of HPMax 1000 sets
		// the slider to 0.25.
		GetComponentFromName<Slider>("@HPBar").value = (float)(int)m_characterSync.HP / (float)(int)m_characterSync.HPMax;
	}
}
