/*
 * Fills a PopupYN-derived dialog about a single reward: a present being received, an over-limit
 * notice, a mission reward or a tutorial reward. Each Init method first stores the caller's
 * callbacks in the inherited m_didTapYes/m_didTapNo fields. It then places one CommonIcon under
 * the CommonIcon_In node and builds a "name × count" title from master data. Last, it shows the
 * buttons and binds them to the inherited DidTapYes/DidTapNo handlers. Call only one Init per
 * instance, because each call adds another onClick listener to the buttons it touches.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using UnityEngine;
using UnityEngine.UI;



public class ReceiveOnePopUp : PopupYN
{
    /// <summary>
    /// プレゼント受け取り初期化画面 1つ
    /// </summary>
    public void Present_Init_Complete(ResDPresent.Present present, string text = "", Action didTapYes = null)
    {
        m_didTapYes = didTapYes;
        // InstantiatePrefab places a CommonIcon copy under the CommonIcon_In node, and
        // HeroContent.Create turns the present into the data that the icon's Init takes.
        var newItem = InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In", true).gameObject, "CommonIcon");
        var data = HeroContent.Create(present);
        newItem.GetComponent<CommonIcon>().Init(data);
        string str = string.Empty;
        // Only STAMINA, MAGATAMA and ITEM produce a title; any other content_type leaves it empty.
        // Counts use {0:#,0}, so a num of 12345 shows as 12,345 under a culture that groups digits
        // with commas.
        switch (present.content_type)
        {
            case (int)ResDPresent.ContentType.STAMINA:
                    // STAMINA titles use the group name that m_energy returns for the present's
                    // content_cn.
                    str = string.Format(MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                        present.content_cn).name + " × {0:#,0}", present.num);
                break;
            case (int)ResDPresent.ContentType.MAGATAMA:
                    str = string.Format("英雄魂  × {0:#,0}", present.num);
                break;
            case (int)ResDPresent.ContentType.ITEM:
                    // ITEM titles use the name of the item master row with the present's
                    // content_cn.
                    MstItem.Item item = MasterDataManager.Master.m_item.GetDataFromCN(present.content_cn);
                    str = string.Format(item.name + " × {0:#,0}", present.num);
                break;
        }

        GetComponentFromName<Text>("@ItemTitleText", true).text = str;

        // The empty default keeps whatever body text the prefab already shows.
        if(text != string.Empty)
        {
            GetComponentFromName<Text>("@BodyText", true).text = text;
        }

        // Only the OK button is activated in this mode; Yes and No are left as the prefab sets
        // them.
        GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
    }

    /// <summary>
    /// 個別前の習得数確認メッセージ
    /// </summary>
    public void Init_Overflow_One(ResDPresent.Present data, bool send_present , Action didTapYes = null, Action didTapNo = null)
    {
        // Both callbacks are stored, but which buttons appear depends on send_present below; with
        // true, only OK is shown, and it is bound to DidTapYes.
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;
        var newItem = InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In", true).gameObject, "CommonIcon");
        var data_pr = HeroContent.Create(data);
        newItem.GetComponent<CommonIcon>().Init(data_pr);
        //アイテム名
        string str = string.Empty;
        switch (data.content_type)
        {
            case (int)ResDPresent.ContentType.MAGATAMA:
                str = string.Format("英雄魂 × {0:#,0}", data.num);
                break;
            case (int)ResDPresent.ContentType.ITEM:
                str = MasterDataManager.Master.m_item.GetDataFromCN(
                    data.content_cn).name + string.Format(" × {0:#,0}", data.num);
                break;
            case (int)ResDPresent.ContentType.STAMINA:
                str = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                    data.content_cn).name + string.Format(" × {0:#,0}", data.num);
                break;
            // ETERNALMAGATAMA, like any type not listed, leaves the title empty, while the icon is
            // still shown.
            case (int)ResDPresent.ContentType.ETERNALMAGATAMA:
                break;
        }
        GetComponentFromName<Text>("@ItemTitleText", true).text = str;

        // The new icon is activated explicitly here, after its data and the title are set.
        newItem.gameObject.SetActive(true);

        //一時プレゼントへ
        if (send_present)
        {
            GetComponentFromName<Text>("@BodyText", true).text = "所持上限を超えたため、\nプレゼントBOXに送られました。";
            GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
        }
        else
        {
            //受取ＯＫ
            GetComponentFromName<Button>("@YesButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(DidTapYes);
            GetComponentFromName<Button>("@NoButton", true).gameObject.SetActive(true);
            GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
        }
    }

    /// <summary>
    /// 超過メッセージ
    /// </summary>
    /// <param name="Num">一括受け取りの数</param>
    public void Init_Over(int Num, bool isReceive, Action didTapYes = null, Action didTapNo = null)
    {
        // No icon is created here; the warning is built only from the current energy list size,
        // Num and the user's BoxmaxEnergy.
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        string head_text = string.Empty;
        string body_text = string.Empty;
        string text2 = string.Empty;

        // Num of exactly 1 picks the single-receive question, and any other value, including 0,
        // picks the bulk question.
        if (Num != 1)
        {
            text2 = "一括受け取りしますか？";
        }
        else
        {
            text2 = "受け取りますか？";
        }
        //もし購入確認だったら
        if (!isReceive)
        {
            // When isReceive is false, this purchase question overrides whichever receive question
            // was chosen above.
            text2 = "購入しますか？";
        }


        // A held count at or above BoxmaxEnergy takes the first heading/body pair, and anything
        // lower takes the second. Example: 100 held with a cap of 100 takes the first pair; 98
        // held with Num 5 takes the second, even though 98 + 5 passes the cap.
        if (HERONetwork.EnergyInfo.EnergyList.Count >= HERONetwork.UserData.BoxmaxEnergy)
        {
            head_text = "Sファクターの所持限界枠を\n超過しています。";
            body_text = "このままではパトロールに\n出発することが出来ません。\n" + text2;
        }
        else
        {
            head_text = "Sファクターの所持限界枠を\n超過します。";
            body_text = "超過した状態ではパトロールに\n出発することが出来ません。\n" + text2;
        }

        GetComponentFromName<Text>("@HeadText", true).text = head_text;
        // Built by plain concatenation with no digit grouping: 98 held, Num 5 and a cap of 100
        // give "98 + 5 / 100".
        GetComponentFromName<Text>("@PossessionText", true).text = HERONetwork.EnergyInfo.EnergyList.Count + " + " + Num.ToString() + " / " + HERONetwork.UserData.BoxmaxEnergy;
        GetComponentFromName<Text>("@BodyText", true).text = body_text;
        // Only listeners are added here; the Yes/No buttons keep whatever active state the prefab
        // gives them.
        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(DidTapYes);
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(DidTapNo);
    }
    /// <summary>
    /// ミッション受け取り
    /// </summary>
    public void Mission_Init_Complete(MissionData mission_list, int receivedNum, Action didTapYes = null)
    {
        m_didTapYes = didTapYes;

        //報酬アイコンを作成
        var newItem = InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In", true).gameObject, "CommonIcon");
        // The icon is initialised straight from the mission's content_type and content_cn, not
        // through HeroContent.
        newItem.GetComponent<CommonIcon>().Init(mission_list.m_mission.content_type, mission_list.m_mission.content_cn);

        //アイテム名
        string str = string.Empty;
        // The shown count is the caller's receivedNum, not a value read from the mission. Types
        // other than the three listed leave the title empty.
        switch (mission_list.m_mission.content_type)
        {
            case (int)HERO.Net.ResDPresent.ContentType.MAGATAMA:
                str = string.Format("英雄魂 × {0:#,0}", receivedNum);
                break;
            case (int)HERO.Net.ResDPresent.ContentType.ITEM:
                str = MasterDataManager.Master.m_item.GetDataFromCN(
                    mission_list.m_mission.content_cn).name + string.Format(" × {0:#,0}", receivedNum);
                break;
            case (int)HERO.Net.ResDPresent.ContentType.STAMINA:
                str = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                    mission_list.m_mission.content_cn).name + string.Format(" × {0:#,0}", receivedNum);
                break;
        }
        GetComponentFromName<Text>("@ItemTitleText", true).text = str;

        GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
    }
    /// <summary>
    /// チュートリアルのプレゼントBOXに送る
    /// </summary>
    public void Tutorial_Reward(MstTutorial.Tutorial data, Action didTapYes = null)
    {
        m_didTapYes = didTapYes;

        //報酬アイコンを作成
        var newItem = InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In", true).gameObject, "CommonIcon");
        // Like the mission reward, the icon takes the tutorial row's content_type and content_cn
        // directly.
        newItem.GetComponent<CommonIcon>().Init(data.content_type, data.content_cn);

        //アイテム名
        string str = string.Empty;
        // The branches compare content_type with literal codes, not ContentType members. Code 80
        // and any unlisted code leave the title empty.
        switch (data.content_type)
        {
            case 10:
                str = string.Format("英雄魂 × {0:#,0}", data.num);
                break;
            case 30:
                str = MasterDataManager.Master.m_item.GetDataFromCN(
                    data.content_cn).name + string.Format(" × {0:#,0}", data.num);
                break;
            case 50:
                str = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(
                    data.content_cn).name + string.Format(" × {0:#,0}", data.num);
                break;
            case 80:
                break;
        }
        GetComponentFromName<Text>("@ItemTitleText", true).text = str;

        // The TutorialText node is activated and the body is overwritten with a fixed message. OK
        // is the only button this mode activates.
        GetComponentFromName<RectTransform>("TutorialText", true).gameObject.SetActive(true); //プレゼントに送る
        GetComponentFromName<Text>("@BodyText", true).text = "を自分のプレゼントBOXに" + "\n" + "送りました。";

        GetComponentFromName<Button>("@OkButton", true).gameObject.SetActive(true);
        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapYes);
    }
}
