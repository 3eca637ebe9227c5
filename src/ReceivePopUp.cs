/*
 * Fills a PopupYN-derived dialog that lists several rewards at once: presents or missions to
 * confirm, presents or missions received, a merged over-limit list, and an over-capacity warning.
 * Every list builder follows one pattern for each entry. It clones the @ItemIcon template, parents
 * the copy under @ReceivedContent, fills the copy's CommonIcon and @ItemTitleText, and activates
 * it, so the rows appear in list order. Callbacks go into the inherited m_didTapYes/m_didTapNo
 * fields, and the buttons are bound to the inherited DidTapYes/DidTapNo handlers. Each Init adds
 * onClick listeners, so each instance should be initialised only once.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class ReceivePopUp : PopupYN
{

    /// <summary>
    /// プレゼント受け取り確認画面 複数
    /// </summary>
    public void Present_Init_Check(List<ResDPresent.Present> present,Action didTapYes = null, Action didTapNo = null)
    {
        m_didTapNo = didTapNo;
        m_didTapYes = didTapYes;

        // An empty list creates no rows but still shows the question and the Yes/No buttons.
        for (int count = 0; count < present.Count; count++)
        {
            //報酬アイコンを作成
            GameObject newItem = GameObject.Instantiate<GameObject>(
                GetComponentFromName<RectTransform>("@ItemIcon", true).gameObject);

            // Passing false for worldPositionStays makes the copy keep the template's local
            // position, rotation and scale under the new parent. SetAsLastSibling then puts each
            // row after the previous ones, so the rows follow the list order.
            newItem.transform.SetParent(
                GetComponentFromName<RectTransform>("@ReceivedContent", true), false);
            newItem.transform.SetAsLastSibling();

            // The icon is found inside the copy by the child name CommonIcon and is given the
            // HeroContent built from the present.
            newItem.GetComponent<UIBase>().GetComponentFromName<CommonIcon>(
                "CommonIcon", true).Init(HeroContent.Create(present[count]));

            //アイテム名
            string str = string.Empty;
            // Types other than STAMINA, MAGATAMA and ITEM fall through every branch and get an
            // empty title. Example: a STAMINA present with num 1500 shows as "name × 1,500" under
            // comma grouping.
            if (present[count].content_type == (int)ResDPresent.ContentType.STAMINA)
            {
                str = string.Format(
                    MasterDataManager.Master.m_energy
                    .GetGroupDataFromEnergyCN(
                        present[count].content_cn).name + " × {0:#,0}", present[count].num);
            }
            else if(present[count].content_type == (int)ResDPresent.ContentType.MAGATAMA)
            {
                str = string.Format("英雄魂  × {0:#,0}", present[count].num);
            }
            else if (present[count].content_type == (int)ResDPresent.ContentType.ITEM)
            {
                MstItem.Item item = MasterDataManager.Master.m_item.GetDataFromCN(present[count].content_cn);
                str = string.Format(item.name + " × {0:#,0}", present[count].num);
            }

            newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                "@ItemTitleText", true).text = str;

            // Each row is activated only after its icon and title are filled.
            newItem.gameObject.SetActive(true);
        }

        GetComponentFromName<Text>("@BodyText", true).text = "まとめて受け取りますか？";

        GetComponentFromName<Button>("@YesButton", true).gameObject.SetActive(true);
        // Yes is bound through a lambda and No directly; both end in the inherited handlers.
        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(() =>
        {
            DidTapYes();
        });

        GetComponentFromName<Button>("@NoButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
    }

    /// <summary>
    /// プレゼント受け取り初期化画面 複数
    /// </summary>
    public void Present_Init_Complete(List<ResDPresent.Present> present, string text = "", Action didTapYes = null)
    {
        // Only the Yes callback is taken, because this view offers just the OK button.
        m_didTapYes = didTapYes;

        for (int count = 0; count < present.Count; count++)
        {
            //報酬アイコンを作成
            GameObject newItem = GameObject.Instantiate<GameObject>(
                GetComponentFromName<RectTransform>("@ItemIcon", true).gameObject);

            newItem.transform.SetParent(
                GetComponentFromName<RectTransform>("@ReceivedContent", true), false);
            newItem.transform.SetAsLastSibling();

            newItem.GetComponent<UIBase>().GetComponentFromName<CommonIcon>(
                "CommonIcon", true).Init(HeroContent.Create(present[count]));

            //アイテム名
            string str = string.Empty;
            if (present[count].content_type == (int)ResDPresent.ContentType.STAMINA)
            {
                str = string.Format(
                    MasterDataManager.Master.m_energy
                    .GetGroupDataFromEnergyCN(
                        present[count].content_cn).name + " × {0:#,0}", present[count].num);
            }
            else if (present[count].content_type == (int)ResDPresent.ContentType.MAGATAMA)
            {
                str = string.Format("英雄魂 × {0:#,0}", present[count].num);
            }
            else
            {
                // Unlike the check view, every type other than STAMINA and MAGATAMA is looked up
                // in m_item here.
                MstItem.Item item = MasterDataManager.Master.m_item.GetDataFromCN(present[count].content_cn);
                str = string.Format(item.name + " × {0:#,0}", present[count].num);
            }

            newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                "@ItemTitleText", true).text = str;

            newItem.gameObject.SetActive(true);
        }

        GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
    
        // The body text is replaced only when a non-empty text is passed; the empty default keeps
        // the prefab text.
        if (text != string.Empty)
        {
            GetComponentFromName<Text>("@BodyText", true).text = text;
        }
    }

    /// <summary>
    /// ミッション受け取り確認画面 複数
    /// </summary>
    public void Mission_Init_Check(List<MissionData> mission_list, Action didTapYes = null, Action didTapNo = null)
    {
        m_didTapNo = didTapNo;
        m_didTapYes = didTapYes;

        for (int count = 0; count < mission_list.Count; count++)
        {
            //報酬アイコンを作成
            GameObject newItem = GameObject.Instantiate<GameObject>(
                GetComponentFromName<RectTransform>("@ItemIcon", true).gameObject);

            newItem.transform.SetParent(
                GetComponentFromName<RectTransform>("@ReceivedContent", true), false);
            newItem.transform.SetAsLastSibling();

            // Mission rows initialise the icon from the mission's content_type and content_cn
            // rather than from HeroContent, and the title shows the mission's own num.
            newItem.GetComponent<UIBase>().GetComponentFromName<CommonIcon>(
                "CommonIcon", true).Init(mission_list[count].m_mission.content_type, mission_list[count].m_mission.content_cn);

            //アイテム名
            string str = string.Empty;
            // The branch rules match the present check view: only STAMINA, MAGATAMA and ITEM get a
            // title.
            if (mission_list[count].m_mission.content_type == (int)ResDPresent.ContentType.STAMINA)
            {
                str = string.Format(
                    MasterDataManager.Master.m_energy
                    .GetGroupDataFromEnergyCN(
                        mission_list[count].m_mission.content_cn).name + " × {0:#,0}", mission_list[count].m_mission.num);
            }
            else if (mission_list[count].m_mission.content_type == (int)ResDPresent.ContentType.MAGATAMA)
            {
                str = string.Format("英雄魂  × {0:#,0}", mission_list[count].m_mission.num);
            }
            else if (mission_list[count].m_mission.content_type == (int)ResDPresent.ContentType.ITEM)
            {
                MstItem.Item item = MasterDataManager.Master.m_item.GetDataFromCN(mission_list[count].m_mission.content_cn);
                str = string.Format(item.name + " × {0:#,0}", mission_list[count].m_mission.num);
            }

            newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                "@ItemTitleText", true).text = str;

            newItem.gameObject.SetActive(true);
        }

        GetComponentFromName<Text>("@BodyText", true).text = "まとめて受け取りますか？";

        GetComponentFromName<Button>("@YesButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(() =>
        {
            DidTapYes();
        });

        GetComponentFromName<Button>("@NoButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
    }
    /// <summary>
    /// ミッション受け取り画面 複数
    /// </summary>
    public void Mission_Init_Complete(List<MissionData> mission_list, Action didTapYes = null)
    {
        m_didTapYes = didTapYes;

        for (int i = 0; i < mission_list.Count; i++)
        {
            //報酬アイコンを作成
            GameObject newItem = GameObject.Instantiate<GameObject>(
                GetComponentFromName<RectTransform>("@ItemIcon", true).gameObject);

            newItem.transform.SetParent(
                GetComponentFromName<RectTransform>("@ReceivedContent", true), false);
            newItem.transform.SetAsLastSibling();

            // Here CommonIcon is taken from the copy's root object, whereas the other builders
            // search for a child named CommonIcon.
            newItem.GetComponent<CommonIcon>().Init(mission_list[i].m_mission.content_type, mission_list[i].m_mission.content_cn);

            // Titles carry only the master-data name, with no "× count". Types outside the three
            // cases keep the template's title text unchanged.
            switch (mission_list[i].m_mission.content_type)
            {
                case (int)HERO.Net.ResDPresent.ContentType.MAGATAMA:
                    newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                    "@ItemTitleText", true).text = MasterDataManager.Master.m_item.GetDataFromCN(
                    mission_list[i].m_mission.content_cn).name;
                    break;
                case (int)HERO.Net.ResDPresent.ContentType.ITEM:
                    newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                    "@ItemTitleText", true).text = MasterDataManager.Master.m_item.GetDataFromCN(
                    mission_list[i].m_mission.content_cn).name;
                    break;
                case (int)HERO.Net.ResDPresent.ContentType.STAMINA:
                    newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                    "@ItemTitleText", true).text = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                    mission_list[i].m_mission.content_cn).name;
                    break;
            }

            newItem.gameObject.SetActive(true);
        }

        // OK is the only button activated, and it is bound to the inherited DidTapYes handler.
        GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
    }

    /// <summary>
    /// 超過メッセージ
    /// </summary>
    public void Init_Overflow(List<ResDPresent.Present> data, bool send_present, Action didTapYes = null, Action didTapNo = null)
    {
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        //↓ここでコンテンツCNごとにNum集計
        List<ResDPresent.Present> combined_list = new List<ResDPresent.Present>();
        for (int i = 0; i < data.Count; ++i)
        {
            var item = combined_list.Find(l => l.content_cn == data[i].content_cn);
            if (item == null)
            {
                combined_list.Add(data[i].Clone() as ResDPresent.Present);
            }
            else
            {
                item.num += data[i].num;
            }
        }
        // From here on, data refers to the merged list; reassigning the parameter does not change
        // which list the caller holds.
        data = combined_list;
        // A CommonIcon copy is placed under CommonIcon_In before the rows are built.
        InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In", true).gameObject, "CommonIcon");
        for (int count = 0; count < data.Count; count++)
        {
            //報酬アイコンを作成
            GameObject newItem = GameObject.Instantiate<GameObject>(
                GetComponentFromName<RectTransform>("@ItemIcon", true).gameObject);

            newItem.transform.SetParent(
                GetComponentFromName<RectTransform>("@ReceivedContent", true), false);
            newItem.transform.SetAsLastSibling();

            // The row's icon is looked up under the name CommonIcon(Clone), the name Unity gives
            // an instantiated copy, rather than CommonIcon as in the other builders.
            newItem.GetComponent<UIBase>().GetComponentFromName<CommonIcon>(
                "CommonIcon(Clone)", true).Init(HeroContent.Create(data[count]));

            //アイテム名
            string str = string.Empty;
            // The title rules match the present check view, with the count taken from the merged
            // num.
            if (data[count].content_type == (int)ResDPresent.ContentType.STAMINA)
            {
                str = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                    data[count].content_cn).name + string.Format(" × {0:#,0}", data[count].num);
            }
            else if (data[count].content_type == (int)ResDPresent.ContentType.MAGATAMA)
            {
                str = string.Format("英雄魂 × {0:#,0}", data[count].num);
            }
            else if (data[count].content_type == (int)ResDPresent.ContentType.ITEM)
            {
                str = MasterDataManager.Master.m_item.GetDataFromCN(
                    data[count].content_cn).name + string.Format(" × {0:#,0}", data[count].num);
            }

            newItem.GetComponent<UIBase>().GetComponentFromName<Text>(
                "@ItemTitleText", true).text = str;

            newItem.gameObject.SetActive(true);
        }

        //受取ＯＫ
        if (send_present)
        {
			// When send_present is true, a fixed notice replaces the body and OK is the only
			// button. When it is false, Yes and No are shown and the prefab body text is kept.
			GetComponentFromName<Text>("@BodyText", true).text = "所持上限を超えたため、\nプレゼントBOXに送られました。";
			GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
        }
        else
        {
            GetComponentFromName<Button>("@YesButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(DidTapYes);
            GetComponentFromName<Button>("@NoButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
        }
    }

    /// <summary>
    /// 超過メッセージ
    /// </summary>
    public void Init_Over(int Num, Action didTapYes = null, Action didTapNo = null)
    {
        // Only Num is taken here; unlike the single-item popup's Init_Over, this version has no
        // purchase wording.
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        string head_text = string.Empty;
        string body_text = string.Empty;
        string text2 = "受け取りますか？";
        // Num of exactly 1 keeps the single-receive question, and any other value, including 0,
        // switches to the bulk question.
        if (Num != 1)
        {
            text2 = "一括受け取りしますか？";
        }

        // The threshold is the same as in the single-item version: a count at or above
        // BoxmaxEnergy picks the first heading/body pair. Example: 120 held with a cap of 100
        // takes the first pair, while 80 held takes the second.
        if (HERONetwork.EnergyInfo.EnergyList.Count >= HERONetwork.UserData.BoxmaxEnergy)
        {
            head_text = "Rファクターの所持限界枠を\n超過しています。";
            body_text = "このままではパトロールに\n出発することが出来ません。\n" + text2;
        }
        else
        {
            head_text = "Rファクターの所持限界枠を\n超過します。";
            body_text = "超過した状態ではパトロールに\n出発することが出来ません。\n" + text2;
        }

        GetComponentFromName<Text>("@HeadText", true).text = head_text;
        // Unlike the single-item version, all three numbers use digit grouping: 1200 held, Num 50
        // and a cap of 1500 give "1,200 + 50 / 1,500" under comma grouping.
        GetComponentFromName<Text>("@PossessionText", true).text = string.Format("{0:#,0} + {1:#,0} / {2:#,0}", HERONetwork.EnergyInfo.EnergyList.Count, Num, HERONetwork.UserData.BoxmaxEnergy);
        GetComponentFromName<Text>("@BodyText", true).text = body_text;
        // Only listeners are added here; Yes and No keep the active state set in the prefab.
        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(DidTapYes);
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
    }
}
