/*
 * Fills one quest-difficulty list row from a quest record: price icon and amount, difficulty
 * label, recommended power from the boss, and two tap handlers. A row tap hands this item to the
 * callback given to Init. The reward button opens a reward popup whose layout depends on whether
 * both reward names were supplied. Init must run before either tap, because the handlers read the
 * stored quest and names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;

public class ListItemBtnDifficult : UIBase
{
    private System.Action<ListItemBtnDifficult> m_onTapThis;
    private ResRQuestList.QuestEx m_questData;
    private HERO.CharacterData m_bossCharacterData;

    public ResRQuestList.QuestEx QuestData { get { return m_questData; } }

	public string SpecialRewardName { get; private set; }
	public string NormalRewardName { get; private set; }

    public HERO.CharacterData BossCharacterData { get { return m_bossCharacterData; } }

    public void Init(ResRQuestList.QuestEx questData, System.Action<ListItemBtnDifficult> onTapThis = null,
						bool multiGuest = false, string normalRewardName = null, string specialRewardName = null)
    {
        // A null quest leaves the row and all stored state untouched.
        if (questData == null) return;

        m_questData = questData;
        m_onTapThis = onTapThis;
        m_bossCharacterData = null;
        // The boss data, built from the boss enemy and the quest level, is what the
        // recommended-power label below reads; it stays null for quests without a boss.
        if (questData.EnemyBoss != null)
        {
            m_bossCharacterData = new HERO.CharacterData(questData.EnemyBoss.enemy_cn, questData.Level);
        }

        // AP
        Transform setStamina = GetComponentFromName<Transform>("Stamina_set");
        Transform setXenergy = GetComponentFromName<Transform>("Xenergy_set");
        // Content type 20 shows the stamina group with the price and hides the energy group, and
        // 21 does the reverse; any other type leaves both groups as they were.
        if (questData.Price.content_type == 20)	// 20:AP
        {
            if (setStamina != null)
            {
                Text textAp = AppUtil.FindObjectFromName<Text>(setStamina.gameObject, "@Stamina");
                if (textAp != null)
                {
                    textAp.text = questData.PriceNum.ToString();
                }
                setStamina.gameObject.SetActive(true);
            }
            if (setXenergy != null)
            {
                setXenergy.gameObject.SetActive(false);
            }
        }
        else if (questData.Price.content_type == 21)	// 21:エナジー
        {
            if (setXenergy != null)
            {
                // The energy group's amount label uses the same "@Stamina" name as the stamina
                // group.
                Text textAp = AppUtil.FindObjectFromName<Text>(setXenergy.gameObject, "@Stamina");
                if (textAp != null)
                {
                    textAp.text = questData.PriceNum.ToString();
                }
                setXenergy.gameObject.SetActive(true);
            }
            if (setStamina != null)
            {
                setStamina.gameObject.SetActive(false);
            }
        }

        // 「【Rank：5】」、「フリークエスト」の文字
        Text textRank = GetComponentFromName<Text>("@TextDifficult");
        if (textRank != null)
        {
            textRank.text = questData.DifficultyStr;
			// When joining a multiplayer quest as a guest, a smaller suffix is appended to the
			// difficulty text through a rich-text size tag.
			if (multiGuest)
			{
				textRank.text += "<size=24>に参加</size>";
			}
        }

        // 推奨総合力
        Text textEnemyLv = GetComponentFromName<Text>("@TextEnemyLv");
        // A quest with no EnemyBoss leaves the label as it is.
        if (textEnemyLv != null && m_bossCharacterData != null)
        {
            // Multiplayer quests use the boss's multiplayer total power instead of the solo one.
            if (questData.IsMulti)
            {
                textEnemyLv.text = string.Format("推奨総合力：<color=#FFDE00FF>{0}</color>", m_bossCharacterData.TotalPowerMulti);
            }
            else
            {
                textEnemyLv.text = string.Format("推奨総合力：<color=#FFDE00FF>{0}</color>", m_bossCharacterData.TotalPower);
            }
        }

        var btn = GetComponentFromName<Button>("@ImageBg");
        if (btn != null)
        {
            btn.onClick.AddListener(OnTapThis);
        }

		// 報酬ボタン
		var btnReward = GetComponentFromName<Button>("@BtnReward");
		if (btnReward != null)
		{
			btnReward.onClick.AddListener(OnTapReward);
		}

		NormalRewardName = normalRewardName;
		SpecialRewardName = specialRewardName;
    }

    private void OnTapThis()
    {
		SEManager.Play("se101");
        if (m_onTapThis != null)
        {
            m_onTapThis(this);
        }
    }

	private void OnTapReward()
	{
		SEManager.Play("se101");

		// The grouped layout needs both names; if either is null or empty, the popup only gets the
		// three normal reward lots as a flat array.
		if (string.IsNullOrEmpty(NormalRewardName) || string.IsNullOrEmpty(SpecialRewardName))
		{
			PopupReward popupReward = PopupManager.Create<PopupReward>("PopupReward");
			popupReward.Init(new int[] {	QuestData.RewardLotCn1, QuestData.RewardLotCn2, QuestData.RewardLotCn3 });
		}
		else
		{
			PopupReward popupReward = PopupManager.Create<PopupReward>("PopupReward");

			var list = new List<PopupReward.RewardCNInfo>();
			// Special rewards are added first, so they are listed above the normal ones.
			list.Add(new PopupReward.RewardCNInfo(SpecialRewardName, new List<int>() {
				QuestData.SpecialRewardLotCn1,
				QuestData.SpecialRewardLotCn2,
				QuestData.SpecialRewardLotCn3
			}));
			list.Add(new PopupReward.RewardCNInfo(NormalRewardName, new List<int>() {
				QuestData.RewardLotCn1,
				QuestData.RewardLotCn2,
				QuestData.RewardLotCn3
			}));

			popupReward.Init(list);
		}
	}
}
