/*
 * Shows a popup listing three stamina-recovery items with their owned counts. From it the player
 * can confirm using one, or go to the shop when none is owned. Init fills the stamina header and
 * builds m_itemDataList from the item info in Low, Normal, Hi order. DrawIcon then creates one row
 * per entry and wires its use button. Each use button hides the Canvas object held in obj while a
 * yes/no popup is open, and choosing No there shows it again. Init must run before any button is
 * used, because obj and m_itemDataList are set there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class PopupStaminaItems : ItemUseBase
{
    private enum ITEM_TYPE
    {
        Low,
        Normal,
        Hi,
    }

    [SerializeField] private GameObject content;
    [SerializeField] private GameObject parent;
    private GameObject obj;

    private List<HERO.ItemData> m_itemDataList;

    /// <summary>
    /// The SortedDictionary returns Values in enum order (Low, Normal, Hi), which fixes the order
    /// of the rows.
    /// </summary>
    private SortedDictionary<ITEM_TYPE, HERO.ItemCN> m_itemType;

    public PopupStaminaItems()
    {
        m_itemType = new SortedDictionary<ITEM_TYPE, HERO.ItemCN>
        {
            { ITEM_TYPE.Low,    HERO.ItemCN.StaminaRecovery_Low},
            { ITEM_TYPE.Normal, HERO.ItemCN.StaminaRecovery_Normal},
            { ITEM_TYPE.Hi,     HERO.ItemCN.StaminaRecovery_Hi}
        };
    }

    public void Init(int staminaNow, int staminaMax, int questStamina = 0, int useCount = 1)
    {
        Init(useCount);
        m_itemDataList = new List<HERO.ItemData>();

        obj = GetComponentFromName<RectTransform>("Canvas", true).gameObject;

        GetComponentFromName<Text>("@stamina", true).text = string.Format("スタミナ {0}/{1}", staminaNow, staminaMax);

        if (questStamina > 0)
        {
            // Shortfall shown to the player: a quest costing 30 with 12 stamina gives "(18不足)".
            // Left-aligning the stamina text leaves room for it.
            int val = questStamina - staminaNow;
            GetComponentFromName<Text>("@staminaLack", true).text = string.Format("({0}不足)", val);
            GetComponentFromName<Text>("@stamina", true).alignment = TextAnchor.MiddleLeft;
        }
        else
        {
            GetComponentFromName<Text>("TextTitle", true).text = "スタミナを回復します";
            // ホーム等から開いたときは不足数は無し。
            GetComponentFromName<Text>("@staminaLack", true).text = string.Empty;
            GetComponentFromName<Text>("@stamina", true).alignment = TextAnchor.MiddleCenter;
        }

        // An item absent from the owned-item info gets a placeholder with count 0. Every tier
        // still gets a row, and its button leads to the shop prompt.
        foreach (HERO.ItemCN val in m_itemType.Values)
        {
            int no = (int)val;
            var item = HERO.Net.HERONetwork.ItemInfo.GetDataFromCN(no);
            if (item == null)
            {
                item = new HERO.ItemData(no, 0);
            }

            m_itemDataList.Add(item);
        }

        DrawIcon();
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(
            () => { DidTapNo(); });
    }

    private void DrawIcon()
    {
        for (int i = 0; i < m_itemDataList.Count; i++)
        {
            HERO.ItemData data = null;
            if (0 <= i && i < m_itemDataList.Count)
            {
                data = m_itemDataList[i];
            }

            if (data == null) continue;

            // Each row is a new RecoveryItem prefab added under content. Nothing here removes rows
            // made earlier.
            GameObject prefab_smallParty = InstantiatePrefab(content, "RecoveryItem");

            RectTransform iconParent = AppUtil.FindObjectFromName<RectTransform>(prefab_smallParty, "CommonIcon_in", true);

            CommonIcon commonIcon = InstantiatePrefab(iconParent.gameObject, "CommonIcon")
                .GetComponent<CommonIcon>();

            commonIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            AppUtil.FindObjectFromName<Text>(prefab_smallParty, "@name", true).text = data.Name;
            AppUtil.FindObjectFromName<Text>(prefab_smallParty, "@detail", true).text = data.Detail;
            // The count uses thousands separators, so 1234 shows as "所持数× 1,234".
            AppUtil.FindObjectFromName<Text>(prefab_smallParty, "@num", true).text = "所持数× " + string.Format("{0:#,0}", data.Count);

            AppUtil.FindObjectFromName<Button>(prefab_smallParty, "@UseButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");

                              // Hides the whole canvas while the confirmation popup is up. The No
                              // callback of both branches reactivates it.
                              obj.SetActive(false);

                            if (data.Count > 0)
                {
                    PopupManager.Create<PopupYN>("PopupYN").Init(
                        string.Format("{0}を使って\nスタミナを回復しますか？", data.Name),
                        () => { DidTapYes(data); },
                        () => { obj.SetActive(true); }
                    );
                }
                else
                {
                    PopupManager.Create<PopupYN>("PopupYN").Init(
                        string.Format("{0}\nがありません。\nショップで購入しますか?", data.Name),
                        () => {

                            // Going to the shop destroys this popup instead of restoring the
                            // canvas.
                            SceneLoader_Shop_Exchange.Load();

                            Destroy(gameObject);
                        },
                        () => { obj.SetActive(true); }
                    );
                }
            });

            commonIcon.Init(data);
        }
    }
}
