/*
 * Character picker for sending a model on a quest, built on CharacterSelectPopup. Init resets it.
 * SetRecommendModels and SetSendingModels wait until the base has generated the grid icons, then
 * mark them with dispatch rates or sending state, and the recommendation list also drives the sort
 * order. The OK button stays disabled until a model is selected, and OK destroys the popup after
 * the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstQuestFree;
using HERO;


public class SendCharacterSelectPopup : CharacterSelectPopup
{
    private ResRQuestList.QuestEx m_selectQuestData;
    private List<AgentGroup> m_recommendGroupList = null;

    public void Init(ResRQuestList.QuestEx selectQuestData)
    {
        Init();

        m_selectQuestData = selectQuestData;

        // Cleared so that sorting falls back to the default order until recommendations arrive.
        m_recommendGroupList = null;
        BtnOKInteractable = false;
    }

    override protected void OnTapOK()
    {
        base.OnTapOK();
        SEManager.Play("se101");
        Destroy(gameObject);
    }

	protected override int CompareFuncDefaultOverride(ModelData a, ModelData b)
	{
		if (null == m_recommendGroupList || m_recommendGroupList.Count == 0)
		{
			return SortFilterManager.CompareModelsByDefault(a, b);
		}

		// Recommended models sort before others. When both are recommended, the higher
		// great-success rate comes first: rates 80 and 60 give 60 - 80 = -20, so the 80 model
		// leads.
		bool isRecommendA = m_recommendGroupList.Find(x => x.model_cn == a.ModelCN) != null ? true : false;
		bool isRecommendB = m_recommendGroupList.Find(x => x.model_cn == b.ModelCN) != null ? true : false;
		if (isRecommendA && !isRecommendB)
		{
			return -1;
		}
		else if (!isRecommendA && isRecommendB)
		{
			return 1;
		}
		if (isRecommendA && isRecommendB)
		{
			return b.AgentGreatSuccessRate - a.AgentGreatSuccessRate;
		}

		return SortFilterManager.CompareModelsByDefault(a, b);
	}

    // おすすめキャラクター表示
    public void SetRecommendModels(List<AgentGroup> recommendGroupList)
	{
		StartCoroutine(SetRecommendModels_IE(recommendGroupList));
	}

	protected IEnumerator SetRecommendModels_IE(List<AgentGroup> recommendGroupList)
	{
		while (!m_generatedCharactersFlag) yield return null;
		// 描画
		foreach (Transform child in GetComponentFromName<GridLayoutGroup>("@Grid", true).transform)
		{
			var icon = child.GetComponent<CommonCharacterIcon>();
			if (icon == null) continue;
			// Models missing from the recommendation list are scored with advantage 0.
			int advantage = 0;
			var group = recommendGroupList.Find(x => x.model_cn == icon.ModelCN);
			if (group != null) advantage = group.advantage;
			var model = icon.Model;
			if (model == null) continue;
			model.UpdateAgentGreatSuccessRate(m_selectQuestData.Difficulty, advantage);
			icon.UpdateDispatchRate(model.AgentGreatSuccessRate);
			icon.ShowDispatchRate = true;
		}
		// Stored before sorting so that the comparator above applies the recommended ordering.
		m_recommendGroupList = recommendGroupList;
		var models = new List<ModelData>(HERONetwork.ModelInfo.ModelList);
		models = SortFilterManager.SharedInstance.SortModels(models);
		SortModels(models);
    }

    // 派遣中表示
    public void SetSendingModels(List<int> sendCharaCNList)
    {
        StartCoroutine(SetSendingModels_IE(sendCharaCNList));
    }

    protected IEnumerator SetSendingModels_IE(List<int> sendCharaCNList)
    {
        while (!m_generatedCharactersFlag) yield return null;

        foreach (Transform child in GetComponentFromName<GridLayoutGroup>("@Grid", true).transform)
        {
            var icon = child.GetComponent<CommonCharacterIcon>();
            if (icon == null) continue;

            // Find returns 0 when no entry matches, so a model counts as sending only when its CN
            // is found and is greater than zero.
            bool flag = sendCharaCNList.Find(x => x == icon.CharacterCN) > 0 ? true : false;

            icon.IsSending = flag;
        }
    }

    protected override IEnumerator SetSelectedModel_IE(ModelData model, bool value)
    {
        yield return base.SetSelectedModel_IE(model, value);

        if (m_selectModel != null)
        {
            BtnOKInteractable = true;
        }
        else
        {
            BtnOKInteractable = false;
        }
    }
}
