/*
 * Drives the header display: Start wires the menu and stamina buttons, and Update rewrites rank,
 * name, currencies, experience and stamina from the user data every frame. The last seen stamina
 * is cached so the recovery button is hidden once stamina reaches the maximum.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// ヘッダーの街並み上に表示する各種情報
/// </summary>
public class HUDManager : UIBase
{
	private int m_staminaNow = 0;

	void Start()
	{
		m_staminaNow = HERONetwork.UserData.StaminaNow;

		GameObject popUpMenuObj = null;
		
		GetComponentFromName<ButtonEx>("@MenuBtn").AddOnClickAction(()=>
		{
			SEManager.Play("se101");
			// The captured reference lets the menu popup be created only while none is held.
			if (popUpMenuObj == null)
			{
                popUpMenuObj = InstantiatePrefab(null, "PopupMenu");
            }
		}, 0);

        PopupStaminaItems popUpStaminaObj = null;
        GetComponentFromName<Button>("@StBtn").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            if (popUpStaminaObj == null)
            {
				popUpStaminaObj = PopupManager.Create<PopupStaminaItems>("PopupStaminaItems");

				// The popup opens with the stamina cached at the last change, not a value re-read
				// at tap time.
				popUpStaminaObj.Init(m_staminaNow, HERONetwork.UserData.StaminaMax, 0, 1);
			}
        });
		if (HERONetwork.UserData.StaminaMax <= m_staminaNow)
		{
			GetComponentFromName<Button>("@StBtn").gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// The check runs only when stamina changes, so the maximum test is not repeated every
		// frame.
		if (m_staminaNow != HERONetwork.UserData.StaminaNow)
		{
			// 最大到達で回復ボタンを押せなくする
			if (HERONetwork.UserData.StaminaMax <= HERONetwork.UserData.StaminaNow)
			{
				GetComponentFromName<Button>("@StBtn").gameObject.SetActive(false);
			}
			m_staminaNow = HERONetwork.UserData.StaminaNow;
		}

		GetComponentFromName<Text>("@RankNum").text = HERONetwork.UserData.Rank.ToString();
		GetComponentFromName<Text>("@UserName").text = HERONetwork.UserData.Name;

		//---- NoConvert Begin
		GetComponentFromName<Text>("@FreeCoinNum").text = HERONetwork.UserData.AppMoneyText;
		GetComponentFromName<Text>("@CompensationCoinNum").text = HERONetwork.UserData.PayMoneyText;
		//---- NoConvert End

		// 経験値
		GetComponentFromName<Slider>("@ExpGage").value = HERONetwork.UserData.RestNextExpRate;

		// チーム最大ランク到達ならExpを表示しない
		if (HERONetwork.UserData.Rank < MasterDataManager.Master.m_user.GetMaxRank())
		{
			// Below max rank it shows the remaining experience, for example あと120; at max rank it
			// shows MAX.
			GetComponentFromName<Text>("@ExpNum").text = string.Format("あと{0}", HERONetwork.UserData.RestNextExp);
		}
		else
		{
			GetComponentFromName<Text>("@ExpNum").text = "MAX";
		}

		// スタミナ
		GetComponentFromName<Text>("@StNum").text = string.Format("{0}/{1}", HERONetwork.UserData.StaminaNow, HERONetwork.UserData.StaminaMax);
		GetComponentFromName<Slider>("@HPGage").value = HERONetwork.UserData.StaminaRate;
		GetComponentFromName<Text>("@time").text = HERONetwork.UserData.TimeToStaminaRecoveryText;

		// 回復待ち時間がある場合に表示
		GetComponentFromName<Image>("BG").gameObject.SetActive(HERONetwork.UserData.TimeToStaminaRecovery > 0);
	}
}
