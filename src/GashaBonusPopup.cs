/*
 * Shows the bonus contents attached to a gasha. Init looks up the bonus list by the gasha's bonus
 * CN, sorts it, and creates one grid row per entry with an icon, name and count. It then sets the
 * title and wires the close button. The optional didTapClose callback runs whenever the popup is
 * destroyed, including when no list is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class GashaBonusPopup : UIBase
{
    [SerializeField]
    string GashaBonusTitle = "おまけ";
    /// <summary>
    /// Format used for step-up gashas: {0} receives step_no, so step 3 shows
    /// STEP&lt;size=60&gt;3&lt;/size&gt;.
    /// </summary>
    [SerializeField]
    string StepUpGashaBonusTitle = "STEP<size=60>{0}</size>";

    Action m_didTapClose;

    public void Init(HERO.Net.Master.MstGasha.Gasha gashaData, Action didTapClose = null)
    {
        this.m_didTapClose = didTapClose;

        List<HERO.Net.Master.MstGasha.GashaBonus> gashaDataList = HERO.Net.Master.MasterDataManager.Master.m_gasha.GetDataFromBonusCN((int)gashaData.gasha_bonus_cn);
        // A missing or empty list closes the popup at once: the callback runs and the object is
        // destroyed without building rows.
        if (gashaDataList == null ||gashaDataList.Count <= 0)
        {
            Debug.LogError(string.Format("****** GashaBonsuCN：{0} が存在しません。", gashaData.gasha_bonus_cn));

            if (this.m_didTapClose != null)
            {
                this.m_didTapClose();
            }

            Destroy(gameObject);
        }
        else
        {
            //ガシャのデータでソート
            gashaDataList.Sort((a, b) =>
            {
                // Orders rows by content_type, then by content_cn within a type. Example: (type 2,
                // cn 5), (type 1, cn 9), (type 2, cn 3) sorts to (1, 9), (2, 3), (2, 5).
                return (a.content_type == b.content_type) ? ((int)a.content_cn - (int)b.content_cn) : (a.content_type - b.content_type);
            });

            RectTransform listTr = GetComponentFromName<RectTransform>("Grid", true);

            foreach (var gasha in gashaDataList)
            {
                var newTabNode = InstantiatePrefab(listTr.gameObject, "listitem_StepupGasha");
                // Moving each new row to the end keeps the grid in sorted order.
                newTabNode.transform.SetAsLastSibling();

                AppUtil.FindObjectFromName<CommonIcon>(newTabNode.gameObject, "CommonIcon", true).Init(gasha.content_type, gasha.content_cn, null);

                // Content types other than item and energy get only the icon; their name and count
                // texts stay as the prefab has them.
                switch (gasha.content_type)
                {
                    case (int)HERO.Net.Defines.GashaContentType.Item:
                        HERO.Net.Master.MstItem.Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN((int)gasha.content_cn);
                        AppUtil.FindObjectFromName<Text>(newTabNode.gameObject, "@name", true).text = item.name;
                        // #,0 groups thousands, so 1200 shows as 1,200, followed by the item's
                        // unit.
                        AppUtil.FindObjectFromName<Text>(newTabNode.gameObject, "@count", true).text = string.Format("{0:#,0}{1}", gasha.num, item.unit);

                        break;
                    case (int)HERO.Net.Defines.GashaContentType.Energy:
                        HERO.Net.Master.MstEnergy.EnergyGroup energyGroup = HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN((int)gasha.content_cn);
                        AppUtil.FindObjectFromName<Text>(newTabNode.gameObject, "@name", true).text = energyGroup.name;
                        AppUtil.FindObjectFromName<Text>(newTabNode.gameObject, "@count", true).text = string.Format("{0:#,0}枚", gasha.num);
                        break;
                }
            }

            // Category 0 shows the plain bonus title; any other category shows the step number.
            if (gashaData.category == 0)
            {
                GetComponentFromName<Text>("TextTitle", true).text = GashaBonusTitle;
            }
            else
            {
                GetComponentFromName<Text>("TextTitle", true).text = string.Format(StepUpGashaBonusTitle, (int)gashaData.step_no);
            }

            GetComponentFromName<Button>("@CloseButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");

                if (this.m_didTapClose != null)
                {
                    this.m_didTapClose();
                }

                Destroy(gameObject);
            });
        }
    }
}
