/*
 * Fills one story-episode list row from a quest record: a cover image loaded in the background,
 * episode number and title, the boss's recommended power, the AP price, and a reward popup button.
 * It then shows either a lock message or a next button with New/Clear marks. Tapping next passes
 * this item to the callback stored by Init. The reward button captures the quest passed to Init
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;
using HERO.Net;

public class ListitemBtnStoryTitle : UIBase
{
    private System.Action<ListitemBtnStoryTitle> m_onTapNext;
    private ResRQuestList.QuestEx m_questData;

    public ResRQuestList.QuestEx QuestData { get { return m_questData; } }

    public void Init(ResRQuestList.QuestEx questData, System.Action<ListitemBtnStoryTitle> onTapNext)
    {
        if (questData == null) return;

        m_questData = questData;
        m_onTapNext = onTapNext;

        // 画像
        string assetPath = string.Format("Cinema/SS/ss{0}01.png", questData.quest_no.ToString("D3"));
        // The image stays hidden until the texture arrives, and remains hidden if loading fails or
        // the row is destroyed first.
        GetComponentFromName<RawImage>("@ADVImage", true).gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(assetPath, (UnityEngine.Object asset, bool error) =>
        {
            if (this == null) return;
            if (error) return;
            GetComponentFromName<RawImage>("@ADVImage", true).gameObject.SetActive(true);
            GetComponentFromName<RawImage>("@ADVImage", true).texture = asset as Texture2D;
        }, false);

        List<HERO.Net.Master.MstEnemy.EnemyTeam> enemyList = questData.EnemyTeam;
        // The boss is the first enemy team entry whose boss field equals 1; its enemy number and
        // the quest level give the power shown below.
        int bossEnemyCn = enemyList.Find((HERO.Net.Master.MstEnemy.EnemyTeam i) => { return (i.boss == 1); }).enemy_cn;
        HERO.CharacterData characterData = new HERO.CharacterData(bossEnemyCn, questData.Level);
        // 推奨総合力
        GetComponentFromName<Text>("@EnemyLv", true).text = characterData.TotalPower.ToString();

        // 話数
        AppUtil.FindObjectFromName<Text>(this.gameObject, "Story_set", "@StoryNum").text = questData.quest_no.ToString();

        // イベント名
        AppUtil.FindObjectFromName<Text>(this.gameObject, "Story_set", "@StoryTitle").text = questData.Name.ToString();

        // AP
        AppUtil.FindObjectFromName<Text>(this.gameObject, "Stamina_set", "@Stamina").text = questData.PriceNum.ToString();

        // 報酬
        GetComponentFromName<Button>("@BtnReward", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
			PopupReward popupReward = PopupManager.Create<PopupReward>("PopupReward");
			// The story popup lists the special reward lot as a fourth entry in the same flat
			// array as the three normal lots.
			popupReward.Init(new int[] { questData.RewardLotCn1, questData.RewardLotCn2, questData.RewardLotCn3, questData.SpecialRewardLotCn });
        });

        if (!questData.IsUnlock)
        {
            GetComponentFromName<RectTransform>("UnLock_set", true).gameObject.SetActive(true);
            GetComponentFromName<RectTransform>("on", true).gameObject.SetActive(false);
            // The prerequisite quest is looked up by this quest's type and unlock number; when
            // none is found, the row shows a wait-for-update notice instead of naming an episode
            // to clear.
            var unlockQuestData = HERO.QuestData.GetQuestDataFromQuestTypeAndQuestCN(questData.quest_type, questData.UnlockQuestCn);
            string messageText = string.Empty;
            if (unlockQuestData != null)
            {
                messageText = string.Format("第 {0} 話 {1} {2}\n\nクリアで開放します",
                    unlockQuestData.quest_no, unlockQuestData.Name, unlockQuestData.DifficultyStr);
            }
            else
            {
                messageText = string.Format("アップデートをお待ちください");
            }
            AppUtil.FindObjectFromName<Text>(this.gameObject, "UnLock_set", "@UnlockMessage").text = messageText;
        }
        else
        {
            GetComponentFromName<RectTransform>("UnLock_set", true).gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("on", true).gameObject.SetActive(true);

            Button buttonNextProgress = AppUtil.FindObjectFromName<Button>(this.gameObject, "on", "@BtnNext");
            // The next button is only wired for unlocked quests, so locked rows never reach the
            // callback through it.
            buttonNextProgress.onClick.AddListener(OnTapNext);
            AppUtil.FindObjectFromName<Text>(buttonNextProgress.gameObject, "Text_01").text = questData.DifficultyStr;

            // 「【New】」「【CLEAR】」マーク
            if (questData.execute_cnt == 0)
            {
                GetComponentFromName<RectTransform>("@New", true).gameObject.SetActive(true);
                GetComponentFromName<RectTransform>("@Clear", true).gameObject.SetActive(false);
            }
            else
            {
                GetComponentFromName<RectTransform>("@New", true).gameObject.SetActive(false);

                //クリアしている場合
                if (questData.clear_cnt != 0)
                {
                    GetComponentFromName<RectTransform>("@Clear", true).gameObject.SetActive(true);
                }
                else
                {
                    GetComponentFromName<RectTransform>("@Clear", true).gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnTapNext()
    {
        if (m_onTapNext != null)
        {
            m_onTapNext(this);
        }
    }
}
