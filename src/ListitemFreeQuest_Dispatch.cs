/*
 * Shows a free quest that is already in progress as a dispatch: location, a live countdown, the
 * dispatched character's icon, level, description and rare mark. The Go button passes this item to
 * the callback stored by Init. The reward button opens a popup with the quest's four reward lots.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using DG.Tweening;

public class ListitemFreeQuest_Dispatch : UIBase
{
    // 現時点で選択しているアイテムのクエストデータ
    private System.Action<ListitemFreeQuest_Dispatch> m_onTapThis;
    private ResRQuestList.QuestEx m_questData;

    public ResRQuestList.QuestEx QuestData { get { return m_questData; } }

    public void Init(ResRQuestList.QuestEx questData, System.Action<ListitemFreeQuest_Dispatch> onTapThis)
    {
        if (questData == null) return;
        // Only quests with status 1 are shown; any other status returns before anything is stored,
        // so QuestData stays unset.
        if (questData.Status != 1) return;

        m_questData = questData;
        m_onTapThis = onTapThis;

        GetComponentFromName<RectTransform>("Request_set", true).gameObject.SetActive(false);
        // The progress group replaces the request group for this row.
        GetComponentFromName<RectTransform>("Progress_set", true).gameObject.SetActive(true);

        // 調査地点
        AppUtil.FindObjectFromName<Text>(this.gameObject, "Progress_set", "@Place").text = questData.LocationName;

        // 残り時間
        var textTime = AppUtil.FindObjectFromName<Text>(this.gameObject, "Progress_set", "@Time");
        StartCoroutine(RemainingTimeCountDown_IE(questData));

        // ファイルからプレハブを取得
        var model = HERONetwork.ModelInfo.GetDataFromID(questData.SendModelId);
        var dummy = AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "Progress_set", "CommonChara_in");
        // A CommonChara prefab is instantiated at the placeholder and given the dispatched model's
        // data.
        var icon = this.InstantiatePrefab(dummy.gameObject, "CommonChara").GetComponent<CommonCharacterIcon>();
        icon.Init(model);

        RawImage image = AppUtil.FindObjectFromName<RawImage>(this.gameObject, "CharaIcon_Mask", "@CharaIcon");
        // The avatar image stays disabled until its texture loads, so a failed load shows nothing.
        image.enabled = false;
        AssetBundleManager.GetAssetAsync(model.IconAssetPath, (UnityEngine.Object asset, bool error) =>
        {
            if (this == null) return;
            if (error) return;
            image.texture = asset as Texture2D;
            image.enabled = true;
        }, false);

        GetComponentFromName<Text>("@EnemyLv", true).text = questData.Level.ToString();
        GetComponentFromName<Text>("@Text_Description", true).text = questData.Detail;

        // レアクエストの場合は画像をつける
        if (!questData.IsRare)
        {
            GetComponentFromName<RectTransform>("@RARE", true).gameObject.SetActive(false);
        }

        var buttonNextProgress = AppUtil.FindObjectFromName<Button>(this.gameObject, "Progress_set", "@BtnGo");
        buttonNextProgress.onClick.AddListener(OnTapThis);

        // 報酬ボタン
        var btnReward = GetComponentFromName<Button>("@BtnReward", true);
        btnReward.onClick.AddListener(OnTapReward);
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
        PopupReward popupReward = PopupManager.Create<PopupReward>("PopupReward");
        popupReward.Init(new int[] { m_questData.RewardLotCn1, m_questData.RewardLotCn2, m_questData.RewardLotCn3, m_questData.SpecialRewardLotCn });
    }

    IEnumerator RemainingTimeCountDown_IE(ResRQuestList.QuestEx questData)
    {
        Text timeTextObj = GetComponentFromName<Text>("@Time", true);
        if (timeTextObj == null) yield break;
        // Remaining time is recomputed from server time every 0.1 seconds rather than counted down
        // locally. With an end 30 seconds after server time, the label starts at 30 seconds, and
        // the loop ends once the difference reaches zero, leaving the finished text.
        System.TimeSpan remainingTime = questData.EndTimeDT - NetworkManager.ServerTime;
        while (remainingTime.TotalSeconds > 0)
        {
            timeTextObj.text = ResRQuestList.QuestEx.GetTimeStr(remainingTime);
            yield return new WaitForSeconds(0.1f);
            remainingTime = questData.EndTimeDT - NetworkManager.ServerTime;
        }
        timeTextObj.text = "終了";
    }
}
