/*
 * Shows one damage number over a world position, counts it up from zero and then destroys itself.
 * Init sets the position, the critical marker and the final text, places the object once and
 * starts IEDamageNumber. AttrBonus and DamageBonus, called after Init, turn on optional attribute
 * and bonus labels. Update keeps the label projected from the stage camera into UI space each
 * frame, and disabling the object destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	DamageNumber
//	被ダメージ表示
//
///////////////////////////////////////////////////////////////////////////////////
public class DamageNumber : UIBase
{
	public GameObject CriticalRoot;  // クリティカル表示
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
	public void Init(int number, Vector3 worldPosition, bool bCritical, int dmgBouns = 0)
	{
		m_durationTime = 3.0f;

		// ワールド座標
		m_worldPosition = worldPosition;

		m_animation = gameObject.GetComponent<Animation>();

		// クリティカル表示
		if (CriticalRoot != null)
		{
			CriticalRoot.SetActive(bCritical);
		}

		// 数値を設定
		GetComponentFromName<Text>("@NumberText").text = number.ToString();

		// 表示更新
		Update();

		// タイマー開始
		StartCoroutine("IEDamageNumber", number);
	}

	public void AttrBonus(int attr, int attrRelated = 0)
	{
		// A relation of 0 leaves the attribute icon hidden. A value of 1 shows the "@Weak" marker,
		// 2 shows "@Strong", and any other value shows the icon with neither marker.
		if (attrRelated == 0)
		{
			return;
		}

		GetComponentFromName<RawImage>("@IconGenus").gameObject.SetActive(true);
		GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture(attr);

		GetComponentFromName<Animation>("@Weak").gameObject.SetActive(attrRelated == 1);
		GetComponentFromName<Animation>("@Strong").gameObject.SetActive(attrRelated == 2);
	}

	public void DamageBonus(int damage)
	{
		if (damage <= 0)
		{
			return;
		}

		GetComponentFromName<Text>("@CRI").text = string.Format("+{0}", damage);
		GetComponentFromName<Text>("@CRI").gameObject.SetActive(true);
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
	}

	// 時間表示コルーチン
	IEnumerator IEDamageNumber(int number)
	{
		// 数値が増える演出
		float timer = 0.0f;
		while (true)
		{
			// Dividing deltaTime by 0.3 makes the count-up last about 0.3 s. For example, for 200
			// at timer 0.5 the text reads 100.
			timer += Time.deltaTime / 0.3f;
			if (timer > 1.0f)
			{
				break;
			}
			int np = (int)((float)number * timer);
			GetComponentFromName<Text>("@NumberText").text = np.ToString();

			yield return null;
		}
		// The loop exits before showing its last step, so the exact final value is written here.
		GetComponentFromName<Text>("@NumberText").text = number.ToString();

		yield return new WaitForSeconds(0.3f);

		// 再生が終わるまで待機
		while (m_animation.isPlaying)
		{
			yield return null;
		}
		GameObject.Destroy(gameObject);
	}
}
