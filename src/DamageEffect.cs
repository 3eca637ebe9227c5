/*
 * Keeps an effect object pinned on screen over a world position and removes it once its Animation
 * finishes. Init stores the position and runs one Update at once, so the first frame is already
 * placed. Each Update projects the point through the stage camera's viewport into the UI camera's
 * world space. Disabling the object also destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	DamageEffect
//	被ダメージ効果表示
//
///////////////////////////////////////////////////////////////////////////////////
public class DamageEffect : UIBase
{
	Animation m_animation = null; // アニメーション
	Vector3 m_worldPosition = Vector3.zero; // ワールド座標
	float m_durationTime = 0.0f; // 表示時間

	// OnDisable 非有効時処理
	private void OnDisable()
	{
		// 消滅
		Destroy(gameObject);
	}

	// Init 初期化
	public void Init(Vector3 worldPosition)
	{
		m_durationTime = 3.0f;

		// ワールド座標
		m_worldPosition = worldPosition;

		m_animation = gameObject.GetComponent<Animation>();

		// 表示更新
		Update();
	}

	// Update 更新
	void Update()
	{
		// カメラがまだない
		if (StageCameraManager.Camera == null) { return; }

		// カメラから見た相対座標(0～1)
		Vector3 pos = StageCameraManager.Camera.WorldToViewportPoint(m_worldPosition);

		// ワールド座標に変換
		Vector3 vec = StageUIManager.UICamera.ViewportToWorldPoint(pos);

		// 座標更新
		transform.position = vec;

		if (m_animation == null) {
			return;
		}
		if (m_animation.isPlaying) {
			return;
		}
		// An object without an Animation stays until it is disabled. One with an Animation is
		// destroyed on the first frame it is no longer playing.
		GameObject.Destroy(gameObject);
	}

	// 再生終了待ちコルーチン
	IEnumerator IEDamageEffect()
	{
		// 再生が終わるまで待機
		while (m_animation.isPlaying)
		{
			yield return null;
		}
		GameObject.Destroy(gameObject);
	}
}
