/*
 * Positions one character's name label over that character in screen coordinates. Init binds the
 * synced character data and sets the name. UpdateView clears the text for the local player and
 * hides the label for the leader and both sidekick IDs. For any other character, it projects a
 * point 1.6 units above the character's position.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	PlayerName
//	名前表示
//
///////////////////////////////////////////////////////////////////////////////////
public class PlayerName : UIBase
{
	SyncData_Character m_characterSync = null;

	// Init 初期化
	public void Init(SyncData_Character characterSync)
	{
		m_characterSync = characterSync;

		// 名前設定
		GetComponentFromName<Text>("@Name").text = m_characterSync.PlayerName;
	}

	// UpdateView 更新処理
	public void UpdateView()
	{
		if (m_characterSync == null)
		{
			return;
		}

		if (m_characterSync.StageCharacter == null)
		{
			return;
		}

		// 自分の場合は何も表示しない
		if (m_characterSync == PhotonView_Character.PlayerCharacter)
		{
			GetComponentFromName<Text>("@Name").text = string.Empty;
		}
		// リーダー
		else if ((int)m_characterSync.SyncID == PhotonView_Character.CharacterSyncID_Leader)
		{
			// This deactivates the label object. Only a later UpdateView that reaches the
			// SetActive(true) below shows it again, and these IDs return before that point.
			gameObject.SetActive(false);
			return;
		}
		// 控え1
		else if ((int)m_characterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick01)
		{
			gameObject.SetActive(false);
			return;
		}
		// 控え2
		else if ((int)m_characterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick02)
		{
			gameObject.SetActive(false);
			return;
		}

		// キャラクターの足元の座標
		Vector3 charaPos = m_characterSync.StageCharacter.transform.position + Vector3.up * 1.6f;
		// カメラから見た相対座標
		Vector3 viewPos = StageCameraManager.Camera.WorldToViewportPoint(charaPos);

		// A negative viewport z means the point is behind the stage camera, so the label is
		// hidden.
		if (viewPos.z < 0)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		// 座標系を変換してラベルの位置を設定
		transform.position = StageCameraManager.Camera.ViewportToScreenPoint(viewPos);
	}
}
