/*
 * Shows one level-up item with a use counter and keeps the owned and used counts in step. Each
 * right press moves one unit from possession to use and each left press moves one back. Every move
 * is reported to the parent EnergyPowerUp through AddItemCount or SubItemCount. Init must run
 * first to set the item CN, the count and the parent, and Clear returns all used units to
 * possession. DownUseCount reads the counter text back, so its format matters.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net.Master;
using HERO.Net;

public class LevelUpItem : UIBase
{
    int m_itemcn = 0;                                                  // アイテムCN
    int m_possessionCount = 0;                                         // アイテム所持数
    int m_useCount = 0;                                                // アイテム使用数
    /// <summary>
    /// Replaces the number once possession exceeds 9999: 9999 still shows as a number, while 10000
    /// shows this text.
    /// </summary>
    const string MAX_TEXT = "所持数×9,999";                            // 所持数9,999以上の場合の表示
    EnergyPowerUp m_parentEnergyPowerUpComponent = null;                // 親コンポーネント参照

    /// <summary>
    /// アイテム一覧生成
    /// </summary>
    public void Init(ItemData item, EnergyPowerUp energyPowerUpComponent)
    {
        m_itemcn = item.ItemCN;
        m_possessionCount = item.Count;
        m_parentEnergyPowerUpComponent = energyPowerUpComponent;
        GetComponentFromName<CommonIcon>("@LevelItemIcon").Init(item);
        GetComponentFromName<Text>("@LevelItemName").text = item.Name;
        // The format #,0 adds group separators, e.g. 1234 shows as 1,234.
        GetComponentFromName<Text>("@LevelItemPossession").text = "所持数×" + m_possessionCount.ToString("#,0");                                        // アイテム所持数
        if (m_possessionCount > 9999)
        {
            GetComponentFromName<Text>("@LevelItemPossession").text = MAX_TEXT;
        }
        GetComponentFromName<RectTransform>("UseCounter").GetComponentInChildren<Text>().text = "0";   // アイテム使用個数に０指定
        // With nothing owned, both buttons are locked and the overlay is shown; the Left lock
        // below applies to every item because use starts at zero.
        if (m_possessionCount == 0)
        {                   // アイテム所持数０時、以下　判別
            GetComponentFromName<Image>("@Disabled").gameObject.SetActive(true);                    // アイテムを非アクティブに
            GetComponentFromName<Button>("@Left").interactable = false;                             // Ｍｉｎボタンを禁止（自身が０のため）
            GetComponentFromName<Button>("@Right").interactable = false;                            // Ｐｌｕｓボタンを禁止（自身が０のため）
        }

        // 長押し操作用のボタン取得・設定
        GetComponentFromName<UILongPress>("@Left").Init(DownUseCount);
        GetComponentFromName<UILongPress>("@Right").Init(UpUseCount);

        // 使用数が０のため、Ｍｉｎボタンを禁止
        GetComponentFromName<Button>("@Left").interactable = false;
    }

    /// <summary>
    /// 使用個数(アイテム所持と切替)ー１ボタン
    /// </summary>
    void DownUseCount()
    {
        // Before Init the parent is null and both step methods do nothing.
        if (m_parentEnergyPowerUpComponent == null)
        {
            return;
        }

        // The use count is resynced from the displayed text after stripping the colour tags
        // wrapped around non-zero values, so a tagged 3 gives 3 and a plain 0 gives 0.
        m_useCount = int.Parse(GetComponentFromName<Text>("@UseNum").text
                                .Replace("<color=#00FF95FF>", string.Empty)
                                .Replace("</color>", string.Empty));                          // 表示中の使用個数を取得

        // At zero nothing moves and the parent is not told, but the display is still refreshed
        // below.
        if (m_useCount > 0)
        {
            m_useCount--;
            m_possessionCount++;

            m_parentEnergyPowerUpComponent.SubItemCount(m_itemcn, 1);           // 親の所有数管理からの減値予約
        }

        GetComponentFromName<Text>("@LevelItemPossession").text = "所持数×" + m_possessionCount.ToString("#,0");                                        // アイテム所持数の格上げ数値
        if (m_possessionCount > 9999)
        {
            GetComponentFromName<Text>("@LevelItemPossession").text = MAX_TEXT;
        }

        // 使用数が０より多い時は、以下ボタン確認と設定
        if (m_useCount > 0)
        {
            GetComponentFromName<Text>("@UseNum").text = "<color=#00FF95FF>" + m_useCount.ToString() + "</color>";    // アイテム使用個数の色つき表示値設定
            AppUtil.FindObjectFromName<Button>(gameObject, "@Left").interactable = true;                            // 使用数が０より多い時は、Ｍｉｎボタンを許可
        }

        // 使用数が０の時は、以下ボタン確認と設定
        else
        {
            GetComponentFromName<Text>("@UseNum").text = m_useCount.ToString();
            AppUtil.FindObjectFromName<Button>(gameObject, "@Left").interactable = false; // 使用数が０である故に、以下　表示の正常化
        }

        // Right is enabled whenever any unit is still owned.
        if (m_possessionCount == 0)
        {                                                                            // 所持数が０ならば「使用数格上げ禁止」
            AppUtil.FindObjectFromName<Button>(gameObject, "@Right").interactable = false;
        }
        else
        {
            AppUtil.FindObjectFromName<Button>(gameObject, "@Right").interactable = true;
        }
    }
    /// <summary>
    /// 使用個数(アイテム所持と切替)＋１ボタン
    /// </summary>
    void UpUseCount()
    {

        if (m_parentEnergyPowerUpComponent == null)
        {
            return;
        }

        // When the parent is at its max level the press is ignored entirely, with no display
        // update.
        if (m_parentEnergyPowerUpComponent.Level == m_parentEnergyPowerUpComponent.GetMaxLevel())
        {
            return;
        }

        // 使用数＜９９かつ所持数＞０の時のみ、使用数を増加
        if (m_useCount < 99 && m_possessionCount > 0)
        {
            // Use is capped at 99 and needs an owned unit. With 5 owned and 0 used, five presses
            // give 0 owned and 5 used, and a sixth changes nothing. Unlike DownUseCount, this
            // method uses the field as it stands and does not read it from the text.
            m_useCount++;           // 使用数を増加
            m_possessionCount--;    // 所持数を減少

            m_parentEnergyPowerUpComponent.AddItemCount(m_itemcn, 1);           // 親の所有数管理からの増値予約
        }

        GetComponentFromName<Text>("@LevelItemPossession").text = "所持数×" + m_possessionCount.ToString("#,0"); // アイテム所持数の格下げ数値
        if (m_possessionCount > 9999)
        {
            GetComponentFromName<Text>("@LevelItemPossession").text = MAX_TEXT;
        }


        // 使用数が０より多い時は、以下ボタン確認と設定
        if (m_useCount > 0)
        {
            GetComponentFromName<Text>("@UseNum").text = "<color=#00FF95FF>" + m_useCount.ToString() + "</color>";    // アイテム使用個数の色つき表示値設定
            AppUtil.FindObjectFromName<Button>(gameObject, "@Left").interactable = true;                            // 使用数が０より多い時は、Ｍｉｎボタンを許可
        }
        // 使用数が０の時は、以下ボタン確認と設定
        else
        {
            // Left keeps its state here, because this method can only raise the count.
            GetComponentFromName<Text>("@UseNum").text = m_useCount.ToString();
        }


        // Checked after the parent was notified, so Right turns off once owned units run out or
        // the parent reports max level.
        if (m_possessionCount == 0 || m_parentEnergyPowerUpComponent.Level == m_parentEnergyPowerUpComponent.GetMaxLevel())
        {
            //　所持数が０またはレベル最大ならば、以下　「使用数格上げ禁止」
            AppUtil.FindObjectFromName<Button>(gameObject, "@Right").interactable = false;
        }
        else
        {
            AppUtil.FindObjectFromName<Button>(gameObject, "@Right").interactable = true;
        }
    }

    /// <summary>
    /// アイテム所持数の取得
    /// </summary>
    public int GetPossession()
    {
        // Owned units not currently in use, e.g. 10 at Init with 3 used returns 7.
        return m_possessionCount;
    }

    /// <summary>
    /// アイテム数のクリア
    /// </summary>
    public void Clear()
    {
        // All used units go back, so 7 owned and 3 used become 10 and 0; Right keeps its state.
        m_possessionCount += m_useCount;
        m_useCount = 0;
        // The colour is reset to white, and the text gets no colour tags because use is now zero.
        GetComponentFromName<Text>("@UseNum").color = Color.white;
        GetComponentFromName<Text>("@UseNum").text = m_useCount.ToString();
        GetComponentFromName<Text>("@LevelItemPossession").text = "所持数×" + m_possessionCount.ToString("#,0");

        AppUtil.FindObjectFromName<Button>(gameObject, "@Left").interactable = false;
    }

}
