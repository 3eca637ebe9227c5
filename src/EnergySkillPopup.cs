/*
 * Lists the attack skills carried by a set of energy items so the player can pick one for a skill
 * slot. Init stores the slot number and the callback. It then counts the items per attribute and
 * per SkillCN across the whole list before building any rows, because each row prints those
 * counts. Only skills that are valid for the character and of kind CT or BT get a row. Tapping a
 * row passes the slot number and that item's EnergyID to the callback and destroys the popup; the
 * close button destroys it without calling back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rファクター所持スキルポップアップ(スキルスロット選択時に表示)
/// </summary>
public class EnergySkillPopup : UIBase
{
    /// <summary>
    /// アクションに送るR属性ごとの所持個数
    /// </summary> 
    private Dictionary<int, int> AttrMatchedList;

    /// <summary>
    /// アクションに送るRスキルごとの所持個数
    /// </summary> 
    private Dictionary<int, int> SkillMatchedList;

    /// <summary>
    /// スキルスロットの番号 (一番目が0)
    /// </summary> 
    private int m_skillPosition;

    /// <summary>
    /// 実行する処理
    /// </summary>
    private Action<int, int> m_doneAction;

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="list"></param>
    /// <param name="characterData"></param>
    /// <param name="skillPosition"></param>
    /// <param name="doneAction"></param>
    public void Init(List<HERO.EnergyData> list, HERO.CharacterData characterData, int skillPosition, Action<int, int> doneAction)
    {
        // A fixed sorting order of 1002 draws this canvas above canvases that have a lower order.
        this.GetComponent<Canvas>().sortingOrder = 1002;
        m_skillPosition = skillPosition;
        m_doneAction    = doneAction;

        // Must run before CreateSkillList, which reads both count dictionaries while filling each
        // row.
        CalcAttrSkillCount(list);
        CreateSkillList(list, characterData);
        this.GetComponentFromName<Button>("@Close", true).onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// アクションに送る属性とスキル属性の辞書作成
    /// </summary>
    /// <param name="energyList"></param>
    private void CalcAttrSkillCount(List<HERO.EnergyData> energyList)
    {
        // New dictionaries are made on every call, so counts never carry over. Every item is
        // counted, including ones that get no row later. For example, three items of Attr 2, two
        // of them with SkillCN 10, give counts of 3 and 2.
        AttrMatchedList  = new Dictionary<int, int>();
        SkillMatchedList = new Dictionary<int, int>();
        foreach (var energy in energyList)
        {
            SetAttrMatchedCount((int)energy.Attr, GetAttrMatchedCount((int)energy.Attr) + 1);
            SetSkillMatchedCount(energy.SkillCN, GetSkillMatchedCount(energy.SkillCN) + 1);
        }
    }

    /// <summary>
    /// スキル選択ポップアップ作成
    /// </summary>
    /// <param name="energyList"></param>
    /// <param name="character"></param>
    private void CreateSkillList(List<HERO.EnergyData> energyList, HERO.CharacterData character)
    {
        // Each skipped item still contributes to the counts shown on the other rows.
        foreach (var energy in energyList)
        {
            // 情報ないサーバに当たるので枠だけ真っ白のボタンできているから除外
            if (energy.SkillData.IsValidSkill(character) == false)
            {
                continue;
            }

            // Passive skills and other kinds are skipped, so the Kind label below only has these
            // two cases to handle.
            if (energy.SkillData.Kind != (int)HERO.MST.SkillData.KIND.CT && energy.SkillData.Kind != (int)HERO.MST.SkillData.KIND.BT)
            {
                continue;
            }

            // Each row is a copy of the SkillListBase object placed under @Content. Its children
            // are then looked up by fixed names under a child called Content.
            GameObject skillListGameObject = Instantiate(GetObject("SkillListBase") as GameObject, GetComponentFromName<RectTransform>("@Content", true).transform);

            //属性
            if (energy.SkillData.Kind == (int)HERO.MST.SkillData.KIND.CT)
            {
                skillListGameObject.transform.Find("Content").transform.Find("@Kind").GetComponent<Text>().text = "【技】";
            }
            else if (energy.SkillData.Kind == (int)HERO.MST.SkillData.KIND.BT)
            {
                skillListGameObject.transform.Find("Content").transform.Find("@Kind").GetComponent<Text>().text = "【必殺技】";
            }

            //技名
            if (energy.SkillData.Name != null)
            {
                // A null name shows as empty text through the else branch, and the detail text
                // follows the same rule.
                skillListGameObject.transform.Find("Content").transform.Find("@SkillName").GetComponent<Text>().text = energy.SkillData.Name;
            }
            else
            {
                skillListGameObject.transform.Find("Content").transform.Find("@SkillName").GetComponent<Text>().text = string.Empty;
            }

            //SP
            skillListGameObject.transform.Find("Content").transform.Find("@SP").GetComponent<Text>().text = energy.SkillData.SP.ToString();

            //効果説明
            if (energy.SkillData.Detail != null)
            {
                skillListGameObject.transform.Find("Content").transform.Find("@Detail").GetComponent<Text>().text = energy.SkillData.Detail;
            }
            else
            {
                skillListGameObject.transform.Find("Content").transform.Find("@Detail").GetComponent<Text>().text = string.Empty;
            }

            //属性一致数
            skillListGameObject.transform.Find("Content").transform.Find("@AttrCount").transform.Find("@Num").GetComponent<Text>().text = "属性 " + GetAttrMatchedCount((int)energy.Attr).ToString();

            //技一致数
            skillListGameObject.transform.Find("Content").transform.Find("@SkillCount").transform.Find("@Num").GetComponent<Text>().text = "技 " + GetSkillMatchedCount(energy.SkillCN).ToString();

            // From C# 5 on, foreach gives each iteration its own energy variable, so each row's
            // listener reports its own EnergyID.
            skillListGameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The callback receives the slot number as passed into Init.
                m_doneAction(m_skillPosition, energy.EnergyID);
                Destroy(gameObject);
            });
        }
    }

    /// <summary>
    /// アクションに送る属性別の個数を取得
    /// </summary>
    /// <param name="key">(int)energy.Attr</param>
    private int GetAttrMatchedCount(int key)
    {
        // A missing key reads as 0. This lets CalcAttrSkillCount increment a key it has not seen
        // yet without a separate insert step.
        if (!AttrMatchedList.ContainsKey(key))
        {
            return 0;
        }
        return AttrMatchedList[key];
    }

    /// <summary>
    /// アクションに送る属性別の個数を更新
    /// </summary>
    /// <param name="key"></param>
    /// <param name="count"></param>
    private void SetAttrMatchedCount(int key, int count)
    {
        // The indexer adds a new key or overwrites an existing one, so the same key can be set
        // again and again.
        AttrMatchedList[key] = count;
    }

    /// <summary>
    /// アクションに送るスキル別の個数を取得
    /// </summary>
    /// <param name="key">energy.SkillCN</param>
    private int GetSkillMatchedCount(int key)
    {
        // Same missing-key rule as for attributes: a SkillCN not seen yet counts as 0.
        if (!SkillMatchedList.ContainsKey(key))
        {
            return 0;
        }
        return SkillMatchedList[key];
    }

    /// <summary>
    /// アクションに送るスキル別の個数を更新
    /// </summary>
    /// <param name="key"></param>
    /// <param name="count"></param>
    private void SetSkillMatchedCount(int key, int count)
    {
        SkillMatchedList[key] = count;
    }
}
