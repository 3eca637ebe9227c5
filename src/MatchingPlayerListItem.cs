/*
 * One player row in a matching list. Init stores the player data and fills in the name, rank,
 * character name and a character icon built from the player's model code. UpdateView then shows
 * the "@GoOK" mark when IsSortie is true.
 */
using HERO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マッチングプレイヤーリストアイテム.
/// </summary>
public class MatchingPlayerListItem : UIBase
{
    /// <summary>
    /// プレイヤー情報.
    /// </summary>
    private SyncData_Player m_playerData;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(SyncData_Player playerData)
    {
        m_playerData = playerData;
        GetComponentFromName<Text>("Text_UsueName").text = m_playerData.Name;
        GetComponentFromName<Text>("@Rank").text = m_playerData.Rank.ToString();
        ModelData modelData = new ModelData(m_playerData.ModelCN, 1);
        GetComponentFromName<Text>("@CharaName").text = modelData.Name;
        // Each Init call adds a new character icon under "CommonChara_in".
        CommonCharacterIcon obj = InstantiatePrefab(GetComponentFromName<Transform>("CommonChara_in").gameObject, "CommonChara").GetComponent<CommonCharacterIcon>();
        obj.Init(modelData);
    }

    /// <summary>
    /// 表示更新.
    /// </summary>
    public void UpdateView()
    {
        // Needs Init first, because it reads m_playerData.
        GetComponentFromName<Image>("@GoOK").gameObject.SetActive(m_playerData.IsSortie);
    }
}
