/*
 * Keeps one HP gauge per active stage character, keyed by sync ID. Each Update first adds an empty
 * slot for each enabled, spawned, living, non-reserve character that has no entry yet. It then
 * walks a copy of the keys: disabled characters lose their gauge and entry, empty slots get a
 * gauge from the "HPGauge" prefab, and every remaining gauge is repositioned.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	HPGaugeManager
//	HP一覧
//
///////////////////////////////////////////////////////////////////////////////////
public class HPGaugeManager : UIBase
{
	public static HPGaugeManager instance;
	HPGauge m_gauge = null;
	// キャラクター一覧
	Dictionary<int, HPGauge> m_characterList = null;


	///////////////////////////////////////////////////////////////////////////

	// ステータス更新
	public static void UpdateHPGauge(StageCharacter stageCharacter)
	{
	}

	void _UpdateHPGauge(StageCharacter stageCharacter)
	{
	}


	///////////////////////////////////////////////////////////////////////////
	
	// Awake 起動時処理
	void Awake()
	{
		instance = this;
	}

	// Update 更新
	void Update()
	{
		// プレイヤー一覧更新
		UpdateCharacterList();

		// キャラクター一覧
		List<int> keyList = new List<int>(m_characterList.Keys);
		// A copy of the keys is iterated because the loop removes and assigns entries, which would
		// break enumeration of the dictionary itself.
		foreach (var i in keyList)
		{
			SyncData_Character characterSync = PhotonView_Character.GetCharacterDataFromSyncID(i);

			HPGauge hpGauge = m_characterList[i];
			if (characterSync.IsEnabled == false)
			{
				if (hpGauge != null)
				{
					Destroy(hpGauge.gameObject);
				}
				m_characterList.Remove(i);

				continue;
			}

			// ない場合は作成
			if (hpGauge == null)
			{
				// オブジェクト生成
				GameObject obj = InstantiatePrefab(gameObject, "HPGauge");
				hpGauge = obj.AddComponent<HPGauge>();
				hpGauge.Init(characterSync);
				m_characterList[i] = hpGauge;
			}

			// 位置補正
			hpGauge.UpdateHPGauge(characterSync.StageCharacter);
		}
	}

	// キャラクター一覧更新
	void UpdateCharacterList()
	{
		if (m_characterList == null)
		{
			m_characterList = new Dictionary<int, HPGauge>();
		}

		// 新しいキャラクターを追加する
		foreach (var i in PhotonView_Character.CharacterList.Values)
		{
			if (i.IsEnabled == false) { continue; }
			if (i.StageCharacter == null) { continue; }
			if (i.HP <= 0) { continue; }
			if (i.Mode == SyncData_Character.MODE_TYPE.Reserve) { continue; }

			ObscuredInt syncID = i.SyncID;

			// Existing entries are left alone. A gauge is therefore created only once per ID until
			// its character is disabled and the entry is removed.
			if (m_characterList.ContainsKey(syncID)) { continue; }
			m_characterList[syncID] = null;
		}
	}
}
