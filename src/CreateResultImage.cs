/*
 * Builds and runs the gasha result screen. Init_Mixture handles mixed energy and item draws,
 * Energy_Init handles energy only and Item_Init handles items only. Each one creates a result
 * prefab per drawn entry, passes that entry to the prefab's ResultImageManager, collects the
 * prefabs in IconList and wires the OK button. The coroutines PlayOpenAnim, NewGetAnimStart and
 * StartOpenAndFade then play the reveal, and AllOpenedCheck reports when every icon is opened and
 * then shows the closing buttons. Each Init stores this object in the static sInstance, which
 * isAllSkip and setSkipFlg read, so an Init has to run before either of them is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class CreateResultImage : UIBase
{
    /// <summary>
    /// Value of result_data.is_new that marks a first-time acquisition; NewGetAnimStart plays the
    /// new-get animation only for entries carrying it.
    /// </summary>
    private const int Is_new = 1;

    /// <summary>
    /// Set by the Init methods when any drawn energy's group rarity is above 4; PlayOpenAnim then
    /// plays se116 instead of se115.
    /// </summary>
    bool HighRarity = false;
    public static CreateResultImage sInstance;

    /// <summary>
    /// Set to true only by the all-skip button that NewGetAnimStart adds; that coroutine's loop
    /// checks it before each icon.
    /// </summary>
    private bool AllSkip = false;

    /// <summary>
    /// Writes are ignored while sInstance is still null, so the skip button only takes effect after
    /// an Init method has run.
    /// </summary>
    public bool isAllSkip
    {
        private set
        {
            if (sInstance == null) return;
            AllSkip = value;
        }
        get { return AllSkip; }
    }
    bool isTutorial;
    /// <summary>
    /// Result objects in draw order, filled by the Init methods. AllOpenedCheck, NewGetAnimStart
    /// and StartOpenAndFade read a ResultImageManager from entries without a null check, so each
    /// entry needs one.
    /// </summary>
    public List<GameObject> IconList = new List<GameObject>();

    public bool canSkipFlg = true;

    /// <summary>
    /// Writes to the shared sInstance, not necessarily this object. Exactly 0.0f turns skipping
    /// off; any other value, negatives included, turns it on.
    /// </summary>
    public void setSkipFlg(float flg)
    {
        if (flg == 0.0f)
        {
            sInstance.canSkipFlg = false;
        }
        else
        {
            sInstance.canSkipFlg = true;
        }
    }

    /// <summary>
    /// One result gets a large single prefab chosen by its content. From 2 to 11 results get small
    /// icons spread over up to three rows by GetResultIcon. Any other count, including an empty
    /// array, only logs an error and still wires the OK button.
    /// </summary>
    public void Init_Mixture(HERO.Net.ResRGasha.Gasha[] Result, bool rising)
    {
        sInstance = this;

        if (1 == Result.Length)
        {
            GameObject Icon = null;

            //エナジー
            if ((int)HERO.Net.Defines.GashaContentType.Energy == Result[0].content_type)
            {
                HERO.Net.Master.MstEnergy.EnergyGroup energyGroup = HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(Result[0].content_cn);
                // Group layout 1 uses the horizontal card prefab; every other layout value falls
                // back to the vertical one.
                if (1 == energyGroup.layout)
                {
                    Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@CommonCard_H_Layout", true).gameObject, "@GashaChard_H");
                }
                else
                {
                    Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@CommonCard_V_Layout", true).gameObject, "@GashaChard_V");
                }
                Icon.GetComponentInChildren<CommonCard>().Init(new HERO.EnergyData(Result[0].content_cn, Result[0].Level, Result[0].SkillLv),null);
                Icon.GetComponentInChildren<CommonCard>().longPressIntervalSeconds = 0;
                Icon.GetComponent<ResultImageManager>().Energy_Init1(Result[0], rising);
                if (4 < energyGroup.rarity)
                {
                    HighRarity = true;
                }
            }
            //アイテム
            else
            {
                // Any content that is not energy is treated as an item here. Item type 4 gets the
                // badge prefab, which also receives the drawn count; other item types get the
                // plain single-item prefab.
                if (4 == HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(Result[0].content_cn).type)
                {
                    Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@Gasha_SingleItem_Layout", true).gameObject, "@GashaBadge");
                    Icon.GetComponent<CharaBadge_Gasha>().Init(new HERO.ItemData(Result[0].content_cn, 1), Result[0].num);
                    Icon.GetComponent<ResultImageManager>().CharaBadge_Init1(Result[0]);
                }
                else
                {
                    Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@Gasha_SingleItem_Layout", true).gameObject, "@Gasha_SingleItem");
                    Icon.GetComponent<CommonCharacterIcon>().Init(new HERO.ItemData(Result[0].content_cn,1));
                    Icon.GetComponent<ResultImageManager>().Item_Init1(Result[0]);
                }
            }
            // Only one entry is added, so IconList.Count of 1 later selects the single-result
            // paths in PlayOpenAnim and NewGetAnimStart.
            IconList.Add(Icon);
        }
        else if (2 <= Result.Length && 11 >= Result.Length)
        {
            // Hides all three rows first. GetResultIcon re-activates only the rows that receive an
            // icon, so a two-entry draw shows a single row.
            InitResultLayoutActive();
            for (int i = 0; i < Result.Length; i++)
            {
                GameObject Icon = GetResultIcon(Result.Length, i);
                // An entry whose icon, CommonIcon or ResultImageManager is missing is skipped and
                // never reaches IconList, so the list can be shorter than Result.
                if (Icon == null) continue;
                CommonIcon iconComp = Icon.GetComponentInChildren<CommonIcon>();
                if (iconComp == null) continue;
                ResultImageManager imageManager = Icon.GetComponent<ResultImageManager>();
                if (imageManager == null) continue;

                if ((int)HERO.Net.Defines.GashaContentType.Energy == Result[i].content_type)
                {
                    iconComp.Init(new HERO.EnergyData(Result[i].content_cn, Result[i].Level, Result[i].SkillLv),null);
                    iconComp.longPressIntervalSeconds = 0;
                    // View level 1 stays in place until PlayOpenAnim's last pass calls
                    // SetViewLevelDefault on each icon.
                    imageManager.SetViewLevelTemporarily(1, false);
                    // The first rarity-5 energy clears rising, so that energy and every later one
                    // in the loop are initialised without it.
                    if (rising && 5 == HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(Result[i].content_cn).rarity)
                    {
                        rising = false;
                    }
                    // Checked independently of the rising rule above, so a rarity-5 energy still
                    // marks HighRarity after rising has been cleared.
                    if(4 < HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(Result[i].content_cn).rarity)
                    {
                        HighRarity = true;
                    }
                    imageManager.Energy_Init10(Result[i], rising);
                }
                else
                {
                    iconComp.Init(new HERO.ItemData(Result[i].content_cn, 1));
                    iconComp.longPressIntervalSeconds = 0;
                    imageManager.Item_Init10(Result[i]);
                }
                IconList.Add(Icon);
            }
        }
        else
        {
            // Nothing is created for this count, and IconList keeps whatever it already held.
            Debug.LogError("Result.Length : " + Result.Length);
        }

        // Registers the normal OK handler and leaves the button non-interactable; it can be
        // enabled later through OkButtonInteractable.
        OKButton_OnClick();
    }

    /// <summary>
    /// Energy-only variant. rarity4 is forwarded to every ResultImageManager call. tutorial is
    /// stored so that AllOpenedCheck returns before setting up the power-up button, and it also
    /// selects the tutorial OK handler. The rising rule differs from Init_Mixture: only the first
    /// energy of rarity 5 or higher receives the caller's rising value. Later ones of that rarity
    /// take GashaPageBase.GetLotteryResult for energy, and lower rarities always get false.
    /// </summary>
    public void Energy_Init(HERO.Net.ResRGasha.Gasha[] Result, bool rising, bool rarity4, bool tutorial = false)
    {
        sInstance = this;
        isTutorial = tutorial;
        if (1 == Result.Length)
        {
            GameObject Icon;
            HERO.Net.Master.MstEnergy.EnergyGroup energyGroup = HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(Result[0].content_cn);
            if (1 == energyGroup.layout)
            {
                Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@CommonCard_H_Layout", true).gameObject, "@GashaChard_H");
            }
            else
            {
                Icon = InstantiatePrefab(GetComponentFromName<RectTransform>("@CommonCard_V_Layout", true).gameObject, "@GashaChard_V");
            }
            Icon.GetComponentInChildren<CommonCard>().Init(new HERO.EnergyData(Result[0].content_cn, Result[0].Level, Result[0].SkillLv),null);
            Icon.GetComponentInChildren<CommonCard>().longPressIntervalSeconds = 0;
            Icon.GetComponent<ResultImageManager>().Energy_Init1(Result[0], rising, rarity4);
            IconList.Add(Icon);
            if (4 < energyGroup.rarity)
            {
                HighRarity = true;
            }
        }
        else if (2 <= Result.Length && 11 >= Result.Length)
        {
            InitResultLayoutActive();
            // Stays true until the first energy of rarity 5 or higher has been given the caller's
            // rising value.
            bool oneTime = true;
            for (int i = 0; i < Result.Length; i++)
            {
                GameObject Icon = GetResultIcon(Result.Length, i);
                if (Icon == null) continue;
                CommonIcon iconComp = Icon.GetComponentInChildren<CommonIcon>();
                ResultImageManager imageManager = Icon.GetComponent<ResultImageManager>();
                if (imageManager == null) continue;

                iconComp.Init(new HERO.EnergyData(Result[i].content_cn, Result[i].Level, Result[i].SkillLv),null);
                iconComp.longPressIntervalSeconds = 0;
                imageManager.SetViewLevelTemporarily(1, false);
                // Rarity here is looked up through the energy's group CN. Example: rarities [3, 5,
                // 4, 5] give index 1 the caller's rising value, index 3 the lottery result, and
                // indices 0 and 2 false.
                if (5 <= HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromGroupCN(HERO.Net.Master.MasterDataManager.Master.m_energy.GetDataFromCN(Result[i].content_cn).energy_group_cn).rarity)
                {
                    if (oneTime)
                    {
                        imageManager.Energy_Init10(Result[i], rising, rarity4);
                        oneTime = false;
                    }
                    else if(GashaPageBase.GetLotteryResult((int)HERO.Net.Defines.GashaContentType.Energy))
                    {
                        imageManager.Energy_Init10(Result[i],true,rarity4);
                    }
                    else
                    {
                        imageManager.Energy_Init10(Result[i], false, rarity4);
                    }
                }
                else
                {
                    imageManager.Energy_Init10(Result[i], false, rarity4);
                }
                
                IconList.Add(Icon);
                // HighRarity is decided after the icon is added, by a separate group lookup from
                // the energy CN.
                if (4 < HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(Result[i].content_cn).rarity)
                {
                    HighRarity = true;
                }
            }
        }
        else
        {
            Debug.LogError("Result.Length = " + Result.Length);
        }

        OKButton_OnClick(tutorial);
    }

    /// <summary>
    /// Item-only variant. onFinishLoad_callBack is forwarded to the image loaders so the caller can
    /// learn when icon loading ends. For an out-of-range count it is invoked directly with true, so
    /// a caller waiting on it still gets a call.
    /// </summary>
    public void Item_Init(HERO.Net.ResRGasha.Gasha[] Result,Action<bool> onFinishLoad_callBack = null)
    {
        sInstance = this;
        if (1 == Result.Length)
        {
            GameObject gashaIcon = null;

            // Type 4 items use the badge prefab, which takes the callback itself. Other items load
            // their image into @ImageIcon through LoadApplyImage.
            if (4 == HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(Result[0].content_cn).type)
            {
                gashaIcon = InstantiatePrefab(GetComponentFromName<RectTransform>("@Gasha_SingleItem_Layout", true).gameObject, "@GashaBadge");
                
                gashaIcon.GetComponent<CharaBadge_Gasha>().Init(new HERO.ItemData( Result[0].content_cn,1), Result[0].num, onFinishLoad_callBack);
                gashaIcon.GetComponent<ResultImageManager>().CharaBadge_Init1(Result[0]);
                
            }
            else
            {
                gashaIcon = InstantiatePrefab(GetComponentFromName<RectTransform>("@Gasha_SingleItem_Layout", true).gameObject, "@Gasha_SingleItem");

                //アイコンの読み込み処理実行.
                gashaIcon.GetComponent<LoadApplyImage>().ItemLoadApply(Result[0].content_cn, "@ImageIcon", onFinishLoad_callBack);
                //ガシャ演出に関わるデータを設定.
                gashaIcon.GetComponent<ResultImageManager>().Item_Init1(Result[0]);
            }
            IconList.Add(gashaIcon);
        }
        else if (2 <= Result.Length && 11 >= Result.Length)
        {
            InitResultLayoutActive();
            bool badgeFlg = false;   //昇格アイテム存在フラグ.
            for (int i = 0; i < Result.Length; i++)
            {
                GameObject Icon = GetResultIcon(Result.Length, i);
                if ( Icon == null)
                {
                    continue;
                }
                if ( 4 == HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(Result[i].content_cn).type)
                {
                    badgeFlg = true;
                }

                // The same callback is handed to every icon in the multi-result layout.
                Icon.GetComponentInChildren<CommonIcon>().Init(new HERO.ItemData(Result[i].content_cn, 1), null, onFinishLoad_callBack);
                Icon.GetComponentInChildren<CommonIcon>().longPressIntervalSeconds = 0;
                
                Icon.GetComponent<ResultImageManager>().Item_Init10(Result[i]);
                IconList.Add(Icon);
            }
        }
        else
        {
            Debug.LogError("Result.Length = " + Result.Length);
            if (onFinishLoad_callBack != null)
            {
                onFinishLoad_callBack(true);
            }
        }

        OKButton_OnClick();
    }

    /// <summary>
    /// Resets the three row containers so that only rows GetResultIcon fills become visible.
    /// </summary>
    void InitResultLayoutActive()
    {
        GetComponentFromName<RectTransform>("@ResultLayout1", true).gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@ResultLayout2", true).gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@ResultLayout3", true).gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates the icon for entry number of a resultMax-sized draw in one of three rows and
    /// activates that row. rowMax is the number of started blocks of four; colmn1 and colmn2 are
    /// the last indices of rows 1 and 2. Example: resultMax 11 gives resultMax1 10, rowMax 3,
    /// colmn1 3 and colmn2 7, so indices 0–3, 4–7 and 8–10 fill the rows. resultMax 5 gives rowMax
    /// 2, colmn1 2 and colmn2 5, so the rows hold 3 and 2.
    /// </summary>
    GameObject GetResultIcon(int resultMax, int number)
    {
        GameObject gashaIcon = null;

        GameObject parentObj = null;

        int resultMax1 = (resultMax - 1);
        int rowMax = resultMax1 / 4 + 1;            //画像の行数
        int colmn1 = resultMax1 / rowMax;           //1行目の最後の番号
        int colmn2 = colmn1 * 2 + 1;                //2行目の最後の番号

        if (colmn1 >= number)
        {
            parentObj = GetComponentFromName<RectTransform>("@ResultLayout1", true).gameObject;
        }
        else if (colmn2 >= number)
        {
            parentObj = GetComponentFromName<RectTransform>("@ResultLayout2", true).gameObject;
        }
        else
        {
            parentObj = GetComponentFromName<RectTransform>("@ResultLayout3", true).gameObject;
        }
        gashaIcon = InstantiatePrefab(parentObj, "@GashaResultIcon");
        parentObj.SetActive(true);
        return gashaIcon;
    }

    /// <summary>
    /// 演出のアニメーション終了時の該当するデータの取得の確認.
    /// </summary>
    /// <returns> true：取得完了</returns>
    public bool AllOpenedCheck()
    {
        // An empty IconList counts as all opened and shows the OK button with no go-to button.
        bool isOpen = true;

        // Stops at the first icon not yet opened and returns false without touching any UI, so
        // repeated calls are harmless until everything is open.
        foreach (var Icon in IconList)
        {
            if (Icon.GetComponent<ResultImageManager>().opened == false)
            {
                isOpen = false;
                break;
            }
        }
        if (isOpen)
        {
            /**********************************
             *  全ての演出の終了後.
             *********************************/
            bool charaBadge_flg = false;
            bool item_flg = false;
            // Only the final flag values matter. A chara badge anywhere wins over energy, so a
            // mixed draw shows the chara-list button and never the power-up button. Items that are
            // not badges set neither flag.
            foreach (var Icon in IconList)
            {
                if ( (int)HERO.Net.Defines.GashaContentType.Item == Icon.GetComponent<ResultImageManager>().result_data.content_type &&
                    (int)HERO.Net.Defines.ItemType.CharaBadge == HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(Icon.GetComponent<ResultImageManager>().result_data.content_cn).type )
                {
                    //.キャラバッジの時
                    charaBadge_flg = true;
                }
                else if ((int)HERO.Net.Defines.GashaContentType.Energy == Icon.GetComponent<ResultImageManager>().result_data.content_type)
                {
                    //エナジーの時
                    item_flg = true;
                }
            }
            // Swaps the skip button for the result count and OK button once every reveal is done.
            GetComponentFromName<RectTransform>("@Resulttext", true).gameObject.SetActive(true);      //取得個数.

            GetComponentFromName<RectTransform>("@SkippButton", true).gameObject.SetActive(false);

            GetComponentFromName<RectTransform>("@OkButton", true).gameObject.SetActive(true);
            // Each go-to button is shown non-interactable, and its listeners are cleared first, so
            // repeated calls leave a single handler.
            if (charaBadge_flg)
            {
                SetCharaListButtonInteractable(false);
                GetComponentFromName<Button>("@GoCharaBadgeButton", true).onClick.RemoveAllListeners();
                GetComponentFromName<Button>("@GoCharaBadgeButton", true).onClick.AddListener(() =>
                {
                    SEManager.Play("se101");
                    SceneLoader_CharacterList.LoadfromGasha();
                });
                GetComponentFromName<Button>("@GoCharaBadgeButton", true).gameObject.SetActive(true);
            }
            else if( item_flg )
            {
                // In the tutorial the method returns true here, before the power-up button is
                // configured or shown.
                if(isTutorial)
                {
                    return true;
                }
                SetPowerUpButtonInteractable(false);
                GetComponentFromName<Button>("@GoPowerUpButton", true).onClick.RemoveAllListeners();
                GetComponentFromName<Button>("@GoPowerUpButton", true).onClick.AddListener(() =>
                {
                    SEManager.Play("se101");
                    SceneLoader_EnergyPowerUp.Load(true);
                });
                GetComponentFromName<Button>("@GoPowerUpButton", true).gameObject.SetActive(true);
            }

        }
        return isOpen;
    }

    /// <summary>
    /// Runs three passes over IconList. Every rising animation is started before any waiting, so
    /// they play together; the second pass then yields frames until each one has stopped. Finally
    /// one sound is chosen from HighRarity and every icon not yet opened is opened.
    /// </summary>
    public IEnumerator PlayOpenAnim()
    {
        foreach (var Icon in IconList)
        {
            ResultImageManager imageManager = Icon.GetComponent<ResultImageManager>();
            {
                if (imageManager != null)
                {
                    // Forces view level 1 on every icon before the rising animations; the last
                    // pass restores the default.
                    imageManager.SetViewLevelTemporarily(1, false);
                    if (imageManager.risingFlg)
                    {
                        imageManager.PlayRaisingAnim();
                    }
                }
            }
        }
        foreach (var Icon in IconList)
        {
            ResultImageManager imageManager = Icon.GetComponent<ResultImageManager>();
            if (imageManager != null)
            {
                while (imageManager.IsPlayRaisingAnim())
                {
                    yield return null;
                }
            }
        }
        //演出(魔法陣の回転後)が開始時点で火の粉SE再生.
        if (HighRarity)
        {
            SEManager.Play("se116");
        }
        else
        {
            SEManager.Play("se115");
        }
        //火の粉.
        foreach (var Icon in IconList)
        {
            ResultImageManager imageManager = Icon.GetComponent<ResultImageManager>();
            if (imageManager != null)
            {
                imageManager.SetViewLevelDefault();
                if (!imageManager.opened)
                {
                    // With one icon, the entry's own content type selects the open effect; with
                    // several, 11 is passed for every icon.
                    if (1 >= IconList.Count)
                    {
                        imageManager.Image_Opne(imageManager.result_data.content_type);
                    }
                    else
                    {
                        imageManager.Image_Opne(11);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the new-get animation for each new energy or chara badge in turn, on multi-result
    /// screens only; a single result returns at once. MultipleLayout is hidden and the all-skip
    /// button shown until the loop ends.
    /// </summary>
    public IEnumerator NewGetAnimStart()
    {
        if (IconList.Count <= 1)
        {
            yield break;
        }

        GetComponentFromName<Transform>("MultipleLayout", true).gameObject.SetActive(false);

        GetComponentFromName<Button>("@AllSkipButton", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            isAllSkip = true;
        });
        GetComponentFromName<RectTransform>("@AllSkipButton", true).gameObject.SetActive(true);

        // 演出中にガシャの中身を知られないために、同じやつは新出情報を送らない（クライアント側で制御）.
        HashSet<int> result_EnergyCn = new HashSet<int>();
        HashSet<int> result_ItemCn = new HashSet<int>();

        HERO.Net.Master.MstItem.Item itemData;

        // Only the first occurrence of a CN can animate; a later duplicate marked new has its
        // @NewGasha marker hidden instead. Example: two entries with CN 7, both new: the first
        // plays the animation, the second is hidden.
        foreach (var Icon in IconList)
        {
            // スキップ処理.
            if (isAllSkip)
            {
                // Skipping is checked only between icons, so a running animation finishes first.
                // Icons after the break are not visited and their @NewGasha objects are left
                // untouched.
                break;
            }

            ResultImageManager componentCache = Icon.GetComponent<ResultImageManager>();

            int contentType = componentCache.result_data.content_type;
            int contentCN = componentCache.result_data.content_cn;
            // Looked up for every entry, energy included; only the badge branch reads it, after a
            // null check.
            itemData = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(contentCN);

            bool already = false;
            if (contentType == (int)HERO.Net.Defines.GashaContentType.Energy)
            {
                // CNが含まれているかどうか.
                if (!result_EnergyCn.Add(contentCN))
                {
                    already = true;
                }
                // 新規獲得時の演出.
                if (componentCache.result_data.is_new == Is_new && !already)
                {
                    // Waits for this animation to end before moving to the next icon, so the
                    // animations play one after another.
                    yield return StartCoroutine(componentCache.NewEnergyAnimation());
                }
                else
                {
                    componentCache.GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(false);
                }
            }
            else if ((itemData != null) && (itemData.type == (int)HERO.Net.Defines.ItemType.CharaBadge))
            {
                // CNが含まれているかどうか.
                if (!result_ItemCn.Add(contentCN))
                {
                    already = true;
                }
                // 新規獲得時の演出.
                if (componentCache.result_data.is_new == Is_new && !already)
                {
                    yield return StartCoroutine(componentCache.NewBadgeAnimation());
                }
                else
                {
                    componentCache.GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(false);
                }
            }
        }

        GetComponentFromName<Transform>("MultipleLayout", true).gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@AllSkipButton", true).gameObject.SetActive(false);
    }

    /// <summary>
    /// Single-result reveal. It plays OpenAndFade on the first icon and waits for it, then sets up
    /// the chara-list button for a badge or the power-up button for energy. IconList must hold at
    /// least one entry, because index 0 is read directly.
    /// </summary>
    public IEnumerator StartOpenAndFade(bool rising)
    {
        ResultImageManager imageManager = IconList[0].GetComponent<ResultImageManager>();
        yield return StartCoroutine(imageManager.OpenAndFade(imageManager.result_data.content_type, rising));

        if ( (int)HERO.Net.Defines.GashaContentType.Item == imageManager.result_data.content_type &&
            (int)HERO.Net.Defines.ItemType.CharaBadge == HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(imageManager.result_data.content_cn).type )
        {
            //.キャラバッジの時
            SetCharaListButtonInteractable(false);
            GetComponentFromName<Button>("@GoCharaBadgeButton", true).onClick.RemoveAllListeners();
            GetComponentFromName<Button>("@GoCharaBadgeButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");
                SceneLoader_CharacterList.LoadfromGasha();
            });
            GetComponentFromName<Button>("@GoCharaBadgeButton", true).gameObject.SetActive(true);
        }
        else if ((int)HERO.Net.Defines.GashaContentType.Energy == imageManager.result_data.content_type)
        {
            //エナジーの時
            SetPowerUpButtonInteractable(false);
            GetComponentFromName<Button>("@GoPowerUpButton", true).onClick.RemoveAllListeners();
            GetComponentFromName<Button>("@GoPowerUpButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");
                SceneLoader_EnergyPowerUp.Load(true);
            });
            GetComponentFromName<Button>("@GoPowerUpButton", true).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turns the result filter image and the performance filter on or off together.
    /// </summary>
    public void FilterSwitch(bool flg)
    {
        GetComponentFromName<Image>("@ResultFilter", true).enabled = flg;
        GetComponentFromName<RectTransform>("@PerformanceFilter", true).gameObject.SetActive(flg);
    }
    /// <summary>
    /// Disables OK, then attaches either the tutorial exit or the normal exit back to the gasha
    /// page.
    /// </summary>
    void OKButton_OnClick(bool tutorial_flg = false)
    {
        OkButtonInteractable(false);
        if (tutorial_flg)
        {
            GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");
                TutorialManager.Play(HERO.Tutorial.Gasha2, () =>
                {
                    FadeManager.FadeOut(0.4f);

                    DockManager.instance.EndGashaTutorial();
                    SceneLoader_Gasha.Load();
                });
                // Disables OK on the first tap so it cannot be pressed again while the tutorial
                // plays.
                GetComponentFromName<Button>("@OkButton", true).interactable = false;
                BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;
            });
        }
        else
        {
            GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(() =>
            {
                SEManager.Play("se101");

                BGMManager.Stop();

                //元の画面でBGMが再再生されるように変更.
                BGMManager.Play("1", true);
                // Refreshes the gasha page's script list and UI before this result screen removes
                // itself.
                GashaScene.sInstance.UpdateScriptList<GashaPageBase>();
                GashaScene.sInstance.GetComponentFromName<GashaPageBase>("@GashaPage", true).UIBehavior();
                Destroy(gameObject);
                // Runs after Destroy, which in Unity only takes effect at frame end, so the rest
                // of the handler still executes.
                BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;
            });
        }
    }

    public void OkButtonInteractable(bool flg)
    {
        GetComponentFromName<Button>("@OkButton", true).interactable = flg;
    }
    public void SetPowerUpButtonInteractable(bool flg)
    {
        GetComponentFromName<Button>("@GoPowerUpButton", true).interactable = flg;
    }
    public void SetCharaListButtonInteractable(bool flg)
    {
        GetComponentFromName<Button>("@GoCharaBadgeButton", true).interactable = flg;
    }
}
