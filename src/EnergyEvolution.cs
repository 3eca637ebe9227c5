/*
 * Runs the evolution screen. It spawns an EnergyEvolutionList so the player can pick a base
 * energy. It then shows the current card and the next-form card, their stat texts, the required
 * materials and the coin cost, and sends the rank-up request once the player confirms. The list
 * calls Init with the chosen energy id and its scroll position; the position is kept in m_scroll
 * so a reopened list lands at the same place. Init enables @Done first, and SetNeedItems or
 * SetNeedCoin then disable it on any shortage. After a successful request, a result popup reopens
 * the list when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;


public class EnergyEvolution : UIBase
{
  
  /// <summary>
  /// The selected base energy, looked up by id in SetBaseEnergy and read by SetStatus and ExecAPI.
  /// </summary>
  private EnergyData m_energyData;
  /// <summary>
  /// Preview of the evolved form, built in SetStatus at level 1 and passed to the result popup.
  /// </summary>
  private EnergyData m_nextEnergyData;
  /// <summary>
  /// Snapshot of the base taken before the request, with the same CN and level but 1 as the third
  /// constructor argument, shown by the result popup.
  /// </summary>
  private EnergyData m_oldEnergyData;
  /// <summary>
  /// Master row of the base; its evo_energy_cn picks the next form and its evo_price_cn picks the
  /// cost rows.
  /// </summary>
  private HERO.Net.Master.MstEnergy.Energy m_MstEnergyData;
  /// <summary>
  /// Vertical normalized scroll of the list, where 1 is the top; it is passed to InitList and
  /// updated on each selection.
  /// </summary>
  private float m_scroll = 1;

  private bool isEvolution = true;

  IEnumerator Start()
  {
    ShowEnergyBaseList();

    BGMManager.Play("4");

    yield return FadeManager.FadeIn(0.3f);
  	if (!TutorialManager.IsClear(HERO.Tutorial.EnergyEvolution))
    	TutorialManager.Play(HERO.Tutorial.EnergyEvolution);
  }

  private void ShowEnergyBaseList()
  {
    GetComponentFromName<ButtonEx>("@Done", true).interactable = false;

    // Destroying old lists first keeps only one list alive when this runs again from the back
    // button or the result popup.
    EnergyEvolutionList[] uis = GetComponentsInChildren<EnergyEvolutionList>();
    foreach (EnergyEvolutionList ui in uis)
      Destroy(ui.gameObject);

    {
      GameObject energyEvolutionList = Instantiate(GetObject("EnergyEvolutionList") as GameObject, transform);
      {
        var list = energyEvolutionList.GetComponent<EnergyEvolutionList>();
        StartCoroutine(list.InitList(Init, m_scroll));
      }
    }
  }

  private void Init(int base_id, float scroll)
  {
    m_scroll = scroll;


    // Enabled before SetNeedItems and SetNeedCoin run so that those calls can only turn it off.
    GetComponentFromName<ButtonEx>("@Done", true).interactable = true;

    // Init runs once per selection, so handlers are cleared first; otherwise one confirmation per
    // earlier selection would stack up.
    GetComponentFromName<ButtonEx>("@Done", true).RemoveAllOnClickAction();
    GetComponentFromName<ButtonEx>("@Done", true).AddOnClickAction(() =>
    {
      SEManager.Play("se101");

      string msg = "レベルが<color=red>1</color>に戻ります。\n\n進化してよろしいですか?";

      // The popup's decline callback is null, so declining does nothing and accepting runs
      // SendRequest.
      PopupManager.Create<PopupYN>("PopupYN").Init(msg,
      () =>
      {
        StartCoroutine(SendRequest());
      }, null);
    });

    GetComponentFromName<Button>("@BackPopupBtn", true).onClick.RemoveAllListeners();
    // Going back reopens the list and removes the cards and material icons that SetStatus and
    // SetNeedItems created, so the next selection fills empty containers.
    GetComponentFromName<Button>("@BackPopupBtn", true).onClick.AddListener(() =>
    {
      SEManager.Play("se102");
      ShowEnergyBaseList();

      foreach (Transform child in GetComponentFromName<RectTransform>("@NowH", true).transform)
        Destroy(child.gameObject);
      foreach (Transform child in GetComponentFromName<RectTransform>("@NowV", true).transform)
        Destroy(child.gameObject);
      foreach (Transform child in GetComponentFromName<RectTransform>("@NextH", true).transform)
        Destroy(child.gameObject);
      foreach (Transform child in GetComponentFromName<RectTransform>("@NextV", true).transform)
        Destroy(child.gameObject);
      foreach (Transform child in GetComponentFromName<HorizontalLayoutGroup>("MaterialPanel", true).transform)
        Destroy(child.gameObject);
    });

    SetBaseEnergy(base_id);

    SetStatus();
    SetNeedItems();
    SetNeedCoin();
  }

  /// <summary>
  /// The old snapshot and the master row both come from this one record, so all three fields
  /// describe the same selection.
  /// </summary>
  private void SetBaseEnergy(int energy_id)
  {
    m_energyData = HERONetwork.EnergyInfo.GetDataFromID(energy_id);

    m_oldEnergyData = new EnergyData(m_energyData.EnergyCN, m_energyData.Level, 1);

    m_MstEnergyData = MasterDataManager.Master.m_energy.GetDataFromCN(m_energyData.EnergyCN);

  }

  /// <summary>
  /// Prefab and container for each card depend on IsHorizontal.
  /// </summary>
  private void SetStatus()
  {
    GetComponentFromName<Text>("@NowName", true).text = m_energyData.Name;
    if (m_energyData.IsHorizontal)
    {
      GameObject nowHCard = Instantiate(GetObject("CommonCard_H") as GameObject, GetComponentFromName<RectTransform>("@NowH", true).transform);
      nowHCard.name = "CommonCard_H";
      nowHCard.GetComponent<CommonCard>().Init(m_energyData);
    }
    else
    {
      GameObject nowVCard = Instantiate(GetObject("CommonCard_V") as GameObject, GetComponentFromName<RectTransform>("@NowV", true).transform);
      nowVCard.name = "CommonCard_V";
      nowVCard.GetComponent<CommonCard>().Init(m_energyData);
    }

    GetComponentFromName<Text>("@EnergyLv", true).text = string.Format("{0}/{1}", m_energyData.Level, m_energyData.MaxLevel);
    GetComponentFromName<Text>("@HP", true).text = m_energyData.HP.ToString();
    GetComponentFromName<Text>("@SP", true).text = m_energyData.SP.ToString();
    GetComponentFromName<Text>("@ATK", true).text = m_energyData.Atk.ToString();
    GetComponentFromName<Text>("@DEF", true).text = m_energyData.Def.ToString();
    GetComponentFromName<Text>("@HIT", true).text = m_energyData.Hit.ToString();
    GetComponentFromName<Text>("@AVO", true).text = m_energyData.Avo.ToString();
    GetComponentFromName<Text>("@LUK", true).text = m_energyData.Luk.ToString();


    // Preview is the evolved CN at level 1, with the base's SkillLevel as the third argument.
    m_nextEnergyData = new EnergyData(m_MstEnergyData.evo_energy_cn, 1, m_energyData.SkillLevel);

    // No next card is spawned when the preview has no card asset path, but the name and stats
    // below are still written.
    if (m_nextEnergyData.CardAssetPath != null)
    {
      if (m_nextEnergyData.IsHorizontal)
      {
        GameObject nextHCard = Instantiate(GetObject("CommonCard_H") as GameObject, GetComponentFromName<RectTransform>("@NextH", true).transform);
        nextHCard.name = "CommonCard_H_Next";
        nextHCard.GetComponent<CommonCard>().Init(m_nextEnergyData);
      }
      else
      {
        GameObject nextVCard = Instantiate(GetObject("CommonCard_V") as GameObject, GetComponentFromName<RectTransform>("@NextV", true).transform);
        nextVCard.name = "CommonCard_V_Next";
        nextVCard.GetComponent<CommonCard>().Init(m_nextEnergyData);
      }
    }

    GetComponentFromName<Text>("@NextName", true).text = m_nextEnergyData.Name;
    // Example: with MaxLevel 60 this renders "1/  60", with the 60 colored and enlarged through
    // rich text.
    GetComponentFromName<Text>("@NextEnergyLv", true).text = m_nextEnergyData.Level + "/  " + "<color=#00FF95FF><size=40>" + m_nextEnergyData.MaxLevel + "</size></color>";
    GetComponentFromName<Text>("@NextHP", true).text = m_nextEnergyData.HP.ToString();
    GetComponentFromName<Text>("@NextSP", true).text = m_nextEnergyData.SP.ToString();
    GetComponentFromName<Text>("@NextATK", true).text = m_nextEnergyData.Atk.ToString();
    GetComponentFromName<Text>("@NextDEF", true).text = m_nextEnergyData.Def.ToString();
    GetComponentFromName<Text>("@NextHIT", true).text = m_nextEnergyData.Hit.ToString();
    GetComponentFromName<Text>("@NextAVO", true).text = m_nextEnergyData.Avo.ToString();
    GetComponentFromName<Text>("@NextLUK", true).text = m_nextEnergyData.Luk.ToString();
  }

  /// <summary>
  /// Rebuilds MaterialPanel from the evo_price_cn rows. Each row with content_type 30 and
  /// content_cn other than 1 gets an icon and an owned/needed count.
  /// </summary>
  private void SetNeedItems()
  {
    foreach (Transform child in GetComponentFromName<HorizontalLayoutGroup>("MaterialPanel", true).transform)
    {
      Destroy(child.gameObject);
    }
    List<HERO.Net.Master.MstPrice.Price> price = MasterDataManager.Master.m_price.GetAllDataFromPriceCN(m_MstEnergyData.evo_price_cn);
    foreach (HERO.Net.Master.MstPrice.Price p in price)
    {
      if (p.content_type == 30 && p.content_cn != 1)
      {
        var item = MasterDataManager.Master.m_item.GetDataFromCN(p.content_cn);
        GameObject go = Instantiate(GetObject("MaterialItem") as GameObject, GetComponentFromName<HorizontalLayoutGroup>("MaterialPanel", true).transform);
        go.GetComponentInChildren<CommonIcon>().Init(p.content_type, item.item_cn);

        if (HERONetwork.ItemInfo.GetCountFromCN(item.item_cn) < p.num)
        {
          // Example: owning 1200 of an item that needs 2000 shows "1,200/2000" with the owned part
          // in red; only the owned count gets the "#,0" grouping.
          go.transform.Find("@NeedItemCount1").GetComponent<Text>().text = "<color=\"red\">" + HERONetwork.ItemInfo.GetCountFromCN(item.item_cn).ToString("#,0") + "</color>" + "/" + p.num;
        }
        else
        {
          go.transform.Find("@NeedItemCount1").GetComponent<Text>().text = "<color=#00FF95FF>" + HERONetwork.ItemInfo.GetCountFromCN(item.item_cn).ToString("#,0") + "</color>" + "/" + p.num;
        }


        // A single short material is enough to disable @Done, and nothing in this method enables
        // it again.
        if (HERONetwork.ItemInfo.GetCountFromCN(item.item_cn) < p.num)
        {
          GetComponentFromName<ButtonEx>("@Done", true).interactable = false;
        }
      }
    }
  }

  private void SetNeedCoin()
  {
    List<HERO.Net.Master.MstPrice.Price> price = MasterDataManager.Master.m_price.GetAllDataFromPriceCN(m_MstEnergyData.evo_price_cn);
    var item = price.Find((i) => i.content_cn == 1);
    GetComponentFromName<Text>("@Coin", true).text = "<color=#00FF95FF>" + item.num.ToString("#,0") + "</color>";
    if (HERONetwork.UserData.AppMoney < item.num)
    {
      GetComponentFromName<Text>("@Coin", true).text = "<color=\"red\">" + item.num.ToString("#,0") + "</color>";
      GetComponentFromName<ButtonEx>("@Done", true).interactable = false;
    }
  }

  private void RefreshUI()
  {
  }

  /// <summary>
  /// TapBlockManager.IsEnabled works as a shared busy flag: if it is already set the request is
  /// dropped, so confirming twice sends only one request.
  /// </summary>
  private IEnumerator SendRequest()
  {
    if (TapBlockManager.IsEnabled) yield break;
    TapBlockManager.IsEnabled = true;

    yield return StartCoroutine(ExecAPI());

    TapBlockManager.IsEnabled = false;

    RefreshUI();
  }

  /// <summary>
  /// Sends ReqEnergyRankUp for the base id and waits while NetworkManager.IsExec is true. On
  /// success, the finish event starts ExecTeamInfo without waiting for it and shows the result
  /// popup.
  /// </summary>
  IEnumerator ExecAPI()
  {
    bool isError = false;

    ReqEnergyRankUp api = new ReqEnergyRankUp();
    api.base_energy_id = m_energyData.EnergyID;
    api.OnFinishEvent += (bool bError) =>
    {
      isError = bError;
      if (!isError)
      {
        StartCoroutine(ExecTeamInfo());

        GameObject go = Instantiate(GetObject("PopupEvolutionEvent") as GameObject, this.transform);
        // Closing the popup reopens the list and clears the four card containers.
        go.GetComponent<PopupEvolutionEvent>().Init(m_oldEnergyData, m_nextEnergyData, () =>
        {
          ShowEnergyBaseList();
          foreach (Transform child in GetComponentFromName<RectTransform>("@NowH", true).transform)
            Destroy(child.gameObject);
          foreach (Transform child in GetComponentFromName<RectTransform>("@NowV", true).transform)
            Destroy(child.gameObject);
          foreach (Transform child in GetComponentFromName<RectTransform>("@NextH", true).transform)
            Destroy(child.gameObject);
          foreach (Transform child in GetComponentFromName<RectTransform>("@NextV", true).transform)
            Destroy(child.gameObject);
        });
      }
    };

    NetworkManager.ConnectBy(api);
    // Polls the shared NetworkManager busy state once per frame.
    while (NetworkManager.IsExec) { yield return null; }

    // 通信エラー・ワークフローエラーチェック
    yield return !isError;
  }

  /// <summary>
  /// Requests team info and waits the same way as ExecAPI.
  /// </summary>
  IEnumerator ExecTeamInfo()
  {
    bool isError = false;

    ReqTeamInfo api = new ReqTeamInfo();
    api.OnFinishEvent += (bool bError) =>
    {
      isError = bError;
    };

    NetworkManager.ConnectBy(api);
    while (NetworkManager.IsExec) { yield return null; }

    // 通信エラー・ワークフローエラーチェック
    yield return !isError;
  }

}
