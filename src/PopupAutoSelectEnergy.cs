/*
 * Picks energy items automatically for one team position, then shows the pick in a second popup
 * for confirmation. Init adds a click sound to each attribute filter toggle and wires the cancel
 * and done buttons. Done reads the chosen attribute from the toggles, builds m_selectEnergies
 * through SelectEnergies, and opens PopupAutoSelectEnergyResult as a child. Only when that child
 * confirms does the callback receive the slot-to-energy map and the attribute computed by GetAttr.
 * activeAttr is shared state: SetActiveToggles writes it, SelectEnergies and GetEnergyList group
 * and sort by it, and GetAttr prefers it.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// おまかせ装備確認ポップアップ
/// </summary>
public class PopupAutoSelectEnergy : UIBase
{
    //属性トグルグループ
    private ToggleGroup attrGroup;

    //有効な属性
    private int activeAttr = 0;

    private TeamData       m_teamData;
    private int            m_position;
    /// <summary>
    /// Keys are slot numbers starting at 1 and going no higher than the character's equip maximum.
    /// The map is rebuilt from scratch on each press of done.
    /// </summary>
    private Dictionary<int, EnergyData> m_selectEnergies;
    private CharacterData  m_characterData;
    private Action<Dictionary<int, EnergyData>, int> callback;
    private Action cancelCallBack;
    
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="action"></param>
    public void Init(TeamData teamData, int position, Action<Dictionary<int, EnergyData>, int> action, Action cancel = null)
    {
        m_teamData     = teamData;
        m_position     = position;
        m_characterData = m_teamData.GetCharacterDataFromPosition(position);
        callback       = action;
        cancelCallBack = cancel;

        attrGroup = GetComponentFromName<ToggleGroup>("@Genus_Set", true);

        // 効果音セット
        foreach (Transform tr in attrGroup.transform.Find("@Filters").transform)
        {
            // The EventTrigger check skips any toggle that already has a trigger, so a second Init
            // does not add a second sound to the same toggle.
            if (tr.GetComponent<Toggle>() != null && tr.GetComponent<EventTrigger>() == null)
            {
                EventTrigger trigger = tr.GetComponent<Toggle>().gameObject.AddComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.RemoveAllListeners();
                entry.callback.AddListener((data) =>
                {
                    SEManager.Play("se101");
                });
                trigger.triggers.Add(entry);
            }
        }

        //キャンセルで閉じる
        GetComponentFromName<Button>("@AutoSelectCancel1", true).onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            // The cancel callback is optional and runs before this popup is destroyed.
            if (cancelCallBack != null)
            {
                cancelCallBack();
            }
            Destroy(gameObject);
        });

        //決定ボタンアクションセット
        GetComponentFromName<ButtonEx>("@AutoSelectDone1", true).AddOnClickAction(() =>
        {
            SEManager.Play("se101");

            // The order matters: SelectEnergies groups and sorts by activeAttr, so the toggles
            // must be read first.
            SetActiveToggles();
            
            SelectEnergies();

            // 確認用のポップアップ作成
            GameObject popup = Instantiate(GetObject("PopupAutoSelectEnergyResult") as GameObject, transform);
            // GetAttr is computed once here for the result display and again inside the confirm
            // lambda. The result popup is created under this one, so destroying this popup also
            // removes it.
            popup.GetComponent<PopupAutoSelectEnergyResult>().Init(m_characterData, m_selectEnergies, GetAttr(), () =>
            {
                activeAttr = GetAttr();
                callback(m_selectEnergies, activeAttr);
            });
        });
    }

    /// <summary>
    /// 有効な属性を保存
    /// </summary>
    private void SetActiveToggles()
    {
        // 0 means no attribute filter. If several toggles are on, the highest-numbered one wins
        // because later iterations overwrite the value.
        activeAttr = 0;
        for (int i=1; i<=5; i++)
        {
           // Toggle names are zero-padded, so i = 3 looks up @Attr_03.
           if( GetComponentFromName<Toggle>("@Attr_"+i.ToString("d2"), true).isOn)
            {
                activeAttr = i;
            }
        }
    }

    /// <summary>
    /// 最も多い属性を取得、なしなら0
    /// </summary>
    /// <returns></returns>
    private int GetAttr()
    {
        // Counts the selected items per attribute, skipping null entries.
        Dictionary<int, int> attrDictionary = new Dictionary<int, int>();
        foreach (var energyData in m_selectEnergies.Values)
        {
            if (energyData == null)
            {
                continue;
            }

            if (attrDictionary.ContainsKey((int)energyData.Attr))
            {
                attrDictionary[(int)energyData.Attr] += 1;
            }
            else
            {
                attrDictionary[(int)energyData.Attr] = 1;
            }
        }

        // When no items are selected the result is 0, the same value that means no attribute.
        if (attrDictionary.Count == 0)
        {
            return 0;
        }
        // The chosen attribute wins whenever at least one selected item has it, even if another
        // attribute is more common.
        if (attrDictionary.ContainsKey(activeAttr))
        {
            return activeAttr;
        }

        int maxAttr = 0;
        int maxCount = 0;

        // The strict greater-than keeps the first pair seen when counts tie. For example, counts
        // {2:3, 4:1} with activeAttr 1 return 2.
        foreach (var pair in attrDictionary)
        {
            if (pair.Value > maxCount)
            {
                maxCount = pair.Value;
                maxAttr = pair.Key;
            }
        }

        return maxAttr;
    }

    /// <summary>
    /// おまかせ装備を選択
    /// </summary>
    private void SelectEnergies()
    {
        // A fresh map is made on each call, so no slot from an earlier run remains.
        m_selectEnergies = new Dictionary<int, EnergyData>();

        List<EnergyData> list = new List<EnergyData>();
        List<int>        equipEnergyId = new List<int>();
        List<EnergyData> list_kill = new List<EnergyData>();
        List<EnergyData> list_skill = new List<EnergyData>();
        List<EnergyData> list_cp = new List<EnergyData>();
        List<EnergyData> list_work = new List<EnergyData>();


        // 現パーティのキャラクター以外がつけているRファクターを消す
        foreach (var equipData in m_teamData.EquipList)
        {
            // Items equipped at any other position are collected so they are never offered for
            // this one. Items equipped at this position stay eligible.
            if (equipData.Position != m_position)
            {
                    equipEnergyId.AddRange(equipData.EnergyIDList.Values);
            }
        }

        // まずは他のキャラクターが装備していないEnergyを取得
        foreach (var energyData in GetEnergyList(activeAttr))
        {
            if (equipEnergyId.Contains(energyData.EnergyID))
            {
                continue;
            }

            // GetEnergyList returns items by rarity, then level, descending, so each bucket keeps
            // that order. Valid BT skills fill list_kill up to three and valid CT skills fill
            // list_skill up to three. CP goes to list_cp. Everything else goes to list_work,
            // including extra skills and items whose skill is not valid for this character.
            if (energyData.SkillData.IsValidSkill(m_characterData))
            {

                switch (energyData.SkillData.Kind)
                {
                    case (int)MST.SkillData.KIND.BT:
                        if (list_kill.Count < 3)
                        {
                            list_kill.Add(energyData);
                        }
                        else
                        {
                            // A fourth or later BT item moves all CT items collected so far into
                            // list_work and empties list_skill, which later CT items can fill
                            // again.
                            if (list_skill.Count > 0)
                            {
                                list_work.AddRange(list_skill);
                                list_skill.Clear();
                            }
                            list_work.Add(energyData);
                        }
                        break;
                    case (int)MST.SkillData.KIND.CT:
                        if (list_skill.Count < 3)
                        {
                            list_skill.Add(energyData);
                        }
                        else
                        {
                            list_work.Add(energyData);
                        }
                        break;
                    case (int)MST.SkillData.KIND.CP:
                        list_cp.Add(energyData);
                        break;
                    default:
                        list_work.Add(energyData);
                        break;
                }
            }
            else
            {
                list_work.Add(energyData);
            }
        }


        // 装備作成
        List<EnergyData> listData = new List<EnergyData>();

        // Merges list_work and list_cp, both already sorted, taking up to ten items from them.
        // When list_work runs out, every remaining CP item is appended at once and the loop ends.
        for (int i = 0; i < 10; ++i)
        {
            if (list_work.Count == 0)
            {
                if(list_cp.Count>0)
                {
                    listData.AddRange(list_cp);
                }
                break;
            }

            // 属性が指定されていない場合は、属性別で優先度をつけず高い順から付ける
            if (activeAttr == 0)
            {
                // With no attribute chosen, CP wins only if it is at least as high in both rarity
                // and level. For example, work rarity 4 level 50 against CP rarity 5 level 40
                // takes the work item, because 50 > 40.
                if (list_cp.Count > 0 && (int)list_work[0].Rarity <= (int)list_cp[0].Rarity && (int)list_work[0].Level <= (int)list_cp[0].Level)
                {
                    listData.Add(list_cp[0]);
                    list_cp.RemoveAt(0);
                }
                else
                {
                    listData.Add(list_work[0]);
                    list_work.RemoveAt(0);
                }
                continue;
            }

            // With an attribute chosen, list_work holds the matching items first, so this branch
            // runs while matching ones remain. A matching CP item wins here only under the same
            // rarity and level test.
            if ((int)list_work[0].Attr == activeAttr)
            {
                if (list_cp.Count > 0 && (int)list_cp[0].Attr == activeAttr && (int)list_work[0].Rarity <= (int)list_cp[0].Rarity && (int)list_work[0].Level <= (int)list_cp[0].Level)
                {
                    listData.Add(list_cp[0]);
                    list_cp.RemoveAt(0);
                }
                else
                {
                    listData.Add(list_work[0]);
                    list_work.RemoveAt(0);
                }
            }
            else
            {
                // Once the head of list_work has another attribute, a CP item of the chosen
                // attribute is taken first, whatever its rarity or level.
                if (list_cp.Count > 0 && (int)list_cp[0].Attr == activeAttr)
                {
                    listData.Add(list_cp[0]);
                    list_cp.RemoveAt(0);
                }
                else if (list_cp.Count > 0 && (int)list_work[0].Rarity <= (int)list_cp[0].Rarity && (int)list_work[0].Level <= (int)list_cp[0].Level)
                {
                    listData.Add(list_cp[0]);
                    list_cp.RemoveAt(0);
                }
                else
                {
                    listData.Add(list_work[0]);
                    list_work.RemoveAt(0);
                }
            }
        }


        // 技はどこでも付けられますよにするため頭に持ってくる
        list_kill.AddRange(list_skill);
        // After the AddRange, BT items come before CT items. At most three skills go to the front,
        // BT first, and any beyond three are left out of list.
        if (list_kill.Count > 3)
        {
            for (int i = 0; i < 3; ++i)
            {
                list.Add(list_kill[i]);
            }
        }
        else
        {
            list.AddRange(list_kill);
        }

        list.AddRange(listData);

        // Slots are numbered from 1. The loop stops early when list is empty. Slot numbers above
        // ModelData.EquipMax are skipped without taking an item, so at most EquipMax items are
        // placed, in list order.
        for (int i = 1; i <= 10; i++)
        {
            if (list.Count == 0)
            {
                break;
            }

            if (i <= m_characterData.ModelData.EquipMax)
            {
                m_selectEnergies[i] = list[0];
                list.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// ソートされたEnergyリストを取得
    /// ※属性指定無しは属性の優先度無く全て
    /// 
    /// 属性指定有りは以下の優先度
    /// 1位：属性
    /// 2位：レアリティ
    /// 3位：レベル
    /// </summary>
    /// <param name="attr"></param>
    /// <returns></returns>
    private List<EnergyData> GetEnergyList(int attr = 0)
    {
        // Copying into a new list lets the sorts below reorder it without reordering
        // EnergyInfo.EnergyList itself.
        List<EnergyData> allEnergyList = new List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);

        // 「属性指定なし」は何も指定してないので、ナチュラルにレアリティとレベルでソート
        if(attr == 0)
        {
            // Sorts by rarity descending, then level descending. For example, a with rarity 3 and
            // b with rarity 5 give 5 - 3 = 2, so b sorts first.
            allEnergyList.Sort(
                (a, b) =>
                {
                    var diff_rarity = (int)b.Rarity - (int)a.Rarity;
                    if (diff_rarity == 0)
                    {
                        return (int)b.Level - (int)a.Level;
                    }
                    return diff_rarity;
                });
            return allEnergyList;
        }


        // 属性で有りならばソート対象となる対象外で分類
        List<EnergyData> attrEnergyList = allEnergyList.FindAll(i => (int)i.Attr == attr);
        // The matching items are split out so that, after each part is sorted the same way, they
        // can be placed ahead of all others.
        List<EnergyData> elseAttrEnergyList = allEnergyList.FindAll(i => (int)i.Attr != attr);

        attrEnergyList.Sort(
            (a, b) =>
            {
                var diff_rarity = (int)b.Rarity - (int)a.Rarity;
                if (diff_rarity == 0)
                {
                    return (int)b.Level - (int)a.Level;
                }
                return diff_rarity;
            });

        elseAttrEnergyList.Sort(
            (a, b) =>
            {
                var diff_rarity = (int)b.Rarity - (int)a.Rarity;
                if (diff_rarity == 0)
                {
                    return (int)b.Level - (int)a.Level;
                }
                return diff_rarity;
            });


        // Appending keeps every item of the chosen attribute before any other item, whatever its
        // rarity.
        attrEnergyList.AddRange(elseAttrEnergyList);


        return attrEnergyList;
    }
}
