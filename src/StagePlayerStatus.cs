/*
 * Singleton HUD panel holding three character status entries keyed 1 to 3. Awake registers the
 * first instance and finds the children listitemStageCharaPlayer_01 to _03. Under each one it
 * calls InstantiatePrefab for a listitem_SpAttack object per BtnSpAttack_01 to _03 node and
 * renames it @Button. The static Init then binds the leader and the two sidekicks to entries 1, 2
 * and 3. Shake forwards to one entry, LateUpdate refreshes every entry, and tapping an entry makes
 * its character the player character with camera zoom on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * プレイ情報
 */
public class StagePlayerStatus : UIBase
{
	static StagePlayerStatus m_instance = null;

	public static void Init()
	{
		// Does nothing until a panel has run Awake.
		if(m_instance == null)
		{
			return;
		}

		m_instance.InitButton(1, PhotonView_Character.LeaderCharacter);
		m_instance.InitButton(2, PhotonView_Character.SideKick01Character);
		m_instance.InitButton(3, PhotonView_Character.SideKick02Character);
	}

	public static void Shake(int index)
	{
		if(m_instance == null)
		{
			return;
		}

		if(m_instance.m_statusList.ContainsKey(index) == false)
		{
			return;
		}

		m_instance.m_statusList[index].Shake();
	}

	void InitButton(int index, SyncData_Character character)
	{
		if(m_statusList.ContainsKey(index) == false)
		{
			return;
		}

		m_statusList[index].Init(character, this.DidTapButton);
	}

	Dictionary<int, StagePlayerStatusButton> m_statusList = null;

	void Awake()
	{
		// A second panel removes only this component and leaves the first panel registered.
		if(m_instance != null)
		{
			Destroy(this);
			return;
		}

		m_instance = this;

		// 初期化
		m_statusList = new Dictionary<int, StagePlayerStatusButton>();

		for(int i = 1; i <= 3; i++)
		{
			InitStagePlayerStatusButton(i);
		}
	}

	void InitStagePlayerStatusButton(int index)
	{
		// The d2 format turns index 1 into listitemStageCharaPlayer_01.
		StagePlayerStatusButton button = GetComponentFromName<StagePlayerStatusButton>("listitemStageCharaPlayer_" + index.ToString("d2"));
		m_statusList[index] = button;

		for(int i = 1; i <= 3; i++)
		{
			InitSpAttackButton(button, i);
		}
	}

	void InitSpAttackButton(StagePlayerStatusButton button, int index)
	{
		// @Button以下が@くついてなかったり・・・
		GameObject spAttackRoot = InstantiatePrefab(button.GetComponentFromName<Animation>("BtnSpAttack_" + index.ToString("d2")).gameObject, "listitem_SpAttack");
		spAttackRoot.name = "@Button";
	}

	void DidTapButton(StagePlayerStatusButton item)
	{
		// Taps on an entry whose character is null or disabled are ignored.
		if(item.CharacterSync == null)
		{
			return;
		}

		if(item.CharacterSync.IsEnabled == false)
		{
			return;
		}

		PhotonView_Character.PlayerCharacter = item.CharacterSync;

		StageScene.IsCameraZoom = true;
	}

	void LateUpdate()
	{
		// Runs after all Update calls each frame, so the entries show the values synced during
		// that frame.
		foreach(StagePlayerStatusButton button in m_statusList.Values)
		{
			button.UpdateView();
		}
    }
}
