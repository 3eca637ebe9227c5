/*
 * Moves a guide marker to just above the player's character each frame by projecting the head
 * point from the stage camera into UI space. The marker is hidden when the camera, the player
 * character or its stage object is missing, or when the projected point has negative z.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	PlayerGuideManager
//	プレイヤーガイド一覧
//
///////////////////////////////////////////////////////////////////////////////////
public class PlayerGuideManager : UIBase
{
	public GameObject m_guideObject = null;

	// Awake 起動時処理
	void Awake()
	{
	}

	// Update 更新
	void Update()
	{
		if (m_guideObject == null)
		{
			return;
		}
		if (StageCameraManager.Camera == null)
		{
			m_guideObject.SetActive(false);
			return;
		}
		if (PhotonView_Character.PlayerCharacter == null)
		{
			m_guideObject.SetActive(false);
			return;
		}
		if (PhotonView_Character.PlayerCharacter.StageCharacter == null)
		{
			m_guideObject.SetActive(false);
			return;
		}

		// The 0.1 world-unit lift places the marker slightly above LookAtTop.
		Vector3 charaPos = PhotonView_Character.PlayerCharacter.StageCharacter.LookAtTop.position + Vector3.up * 0.1f; // キャラクター座標
		Vector3 viewportPos = StageCameraManager.Camera.WorldToViewportPoint(charaPos); // カメラから見た相対座標(0～1)
		Vector3 uiPos = StageUIManager.UICamera.ViewportToWorldPoint(viewportPos); // UIから見たワールド座標に変換

		if (uiPos.z < 0)
		{
			m_guideObject.SetActive(false);
			return;
		}
		m_guideObject.SetActive(true);

		// ガイド
		m_guideObject.transform.position = uiPos;
	}
}
