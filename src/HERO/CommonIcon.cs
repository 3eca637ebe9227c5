/*
 * Displays one piece of content (hero soul, item, model or energy) as a tappable icon, and sends
 * taps and long presses to callbacks and detail popups. Each typed Init overload stores the
 * content in m_data, registers the tap callback and starts an asynchronous texture load. The
 * energy overload also fills in rarity stars, the attribute background and frame, the level, the
 * UR sparkle and the skill badges. Both texture loaders save m_data before loading and drop the
 * result if the icon has been given other content by the time it arrives. Awake wires the button
 * to m_didTapIcon and onLongPress to DidLongTap, while the pointer handlers and Update time how
 * long a press is held.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace HERO
{
public class CommonIcon : HERO.EventBonusViewBase, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
    /// <summary>
    /// Parent of the rarity stars; UpdateRarity switches it on before setting the individual star
    /// slots.
    /// </summary>
    public UnityEngine.GameObject m_rarityRoot;

    /// <summary>
    /// True only when m_data holds a HeroSoulData; the `as` cast gives null for any other type and
    /// for a null m_data.
    /// </summary>
    private bool IsHeroSoul
    {
        get { return (this.m_data as HERO.HeroSoulData) != null; }
    }

    public bool IsCount
    {
        set { this.GetComponentFromName<UnityEngine.UI.Text>("@CountText").gameObject.SetActive(value); }
    }

    //排出レベル表示切替
    public void SetVisibleLevel(bool flg)
    {
        this.GetComponentFromName<UnityEngine.RectTransform>("@Lv").gameObject.SetActive(flg);
    }

    /// <summary>
    /// // レベル表示ONかどうか
    /// </summary>
    /// <returns>レベル表示ONならTrue</returns>
    public bool GetVisibleLevel()
    {
        return this.GetComponentFromName<UnityEngine.RectTransform>("@Lv").gameObject.GetActive();
    }

    public void SetLevel(int level, bool isLevelMax)
    {
        UnityEngine.GameObject level_window = this.GetComponentFromName<UnityEngine.RectTransform>("@Lv").gameObject;

        if(level_window == null)
        {
            return;
        }

        level_window.SetActive(true);

        level_window.transform.Find("MAX").gameObject.SetActive(isLevelMax);
        if(isLevelMax)
        {
            level_window.transform.Find("TextNum").gameObject.SetActive(false);
        }
        else
        {
            level_window.transform.Find("TextNum").gameObject.SetActive(true);
            level_window.transform.Find("TextNum").GetComponent<UnityEngine.UI.Text>().text = "Lv." + level;
        }

        return;
    }

    // 排出指定でレベルマックスと判定する場合はこっちを使う
    public bool IsLevelMax
    {
        // Content that is missing or not energy counts as not at max; otherwise level 50 with
        // MaxLevel 50 gives true.
        get
        {
            EnergyData data = this.m_data as EnergyData;

            if(data == null)
            {
                return false;
            }

            return data.Level >= data.MaxLevel;
        }
    }

    //アイテム用
    public void ItemUpdate(int count, string unit = null)
    {
        // Strips every card-only decoration (level, frame, rarity, 3D background, sparkle, skill
        // badges) so that only the icon and the count remain, then writes the count.
        SetVisibleLevel(false);

        this.GetComponentFromName<UnityEngine.UI.RawImage>("@Waku").gameObject.SetActive(false);
        this.GetComponentFromName<UnityEngine.RectTransform>("@Rarity").gameObject.SetActive(false);
        this.GetComponentFromName<UnityEngine.UI.RawImage>("@3DCardBG").gameObject.SetActive(false);
        this.GetComponentFromName<UnityEngine.Animation>("@kira").gameObject.SetActive(false);
        AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").gameObject.SetActive(false);
        AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@CharaPassive").gameObject.SetActive(false);

        this.UpdateCount(count, unit);
    }

    public HERO.ItemData ItemData
    {
        get { return this.m_data as HERO.ItemData; }
    }

    public HERO.ModelData ModelData
    {
        get { return this.m_data as HERO.ModelData; }
    }

    public HERO.EnergyData EnergyData
    {
        get { return this.m_data as HERO.EnergyData; }
    }
    /// <summary>
    /// Gives 0 whenever m_data is not an EnergyData.
    /// </summary>
    public int EnergyID{ get{ if(EnergyData == null) return 0; else return EnergyData.EnergyID; } }

    /// <summary>
    /// The content currently shown; the texture loaders compare against it to discard results that
    /// arrive after the icon was reassigned.
    /// </summary>
    public HERO.HeroContent m_data;
    //アイコンをタップした際の処理
    public System.Action<CommonIcon> m_didTapIcon;
    //長押し判定を無効にするフラグ
    public bool enabledLongPress = true;

    /// <summary>
    /// Builds content from a type code and a content number and passes it to the matching typed
    /// Init: 10 hero soul, 30 item, 50 energy, 40 model. Any other code only registers the callback
    /// and loads the item icon path for that number, leaving m_data unchanged.
    /// </summary>
    public void Init(int contentType, int contentCn, System.Action<CommonIcon> didTapIcon = null)
    {
        if(contentType == 10)
        {
            this.Init(new HeroSoulData(contentCn), didTapIcon);
        }
        else if(contentType == 30)
        {
            this.Init(new HERO.ItemData(contentCn, 1), null);
        }
        else if (contentType == 50)
        {
            this.Init(new HERO.EnergyData(contentCn, 1, 1), didTapIcon);
        }
        else if (contentType == 40)
        {
            this.Init(new HERO.ModelData(contentCn, 1), didTapIcon);
        }
        else
        {
            this.Init(didTapIcon);
            LoadIconTexture(ItemData.GetIconAssetPath(contentCn));
        }
    }

    // ショップ用。固定アイテムは単品指定だが、ガチャセレクトはリストで指定される。必ずitem_goods[0]で登録される想定
    public void Init(ShopInfoData shopInfo, System.Action<CommonIcon> didTapIcon = null)
    {
        // A missing shop record or an empty goods list leaves the icon untouched.
        if(shopInfo == null)
        {
            return;
        }

        if(shopInfo.shop == null)
        {
            return;
        }

        if(shopInfo.shop_goods == null || !shopInfo.shop_goods.Any())
        {
            return;
        }

        string shop_icon_path = Net.Master.MstShop.GetIconAssetPath(shopInfo.shop.shop_cn);

        // A dedicated shop icon is used when its asset exists, and in that case m_data and the tap
        // callback are not changed; otherwise the first goods entry decides the icon through the
        // type-code Init.
        if(AssetBundleManager.IsAssetExists(shop_icon_path))
        {
            LoadIconTexture(shop_icon_path);
        }
        else
        {
            this.Init(shopInfo.shop_goods[0].content_type, shopInfo.shop_goods[0].content_cn, didTapIcon);
        }
    }

    /// <summary>
    /// Dispatches on the runtime type; null or any other type only registers the callback and
    /// leaves m_data and the image as they were.
    /// </summary>
    public void Init(HERO.HeroContent content, System.Action<CommonIcon> didTapIcon = null)
    {
        if ((content as HERO.HeroSoulData) != null)
        {
            this.Init((HERO.HeroSoulData)content, didTapIcon);
        }
        else if ((content as HERO.ItemData) != null)
        {
            this.Init((HERO.ItemData)content, didTapIcon);
        }
        else if ((content as HERO.EnergyData) != null)
        {
            this.Init((HERO.EnergyData)content, didTapIcon);
        }
        else if ((content as HERO.ModelData) != null)
        {
            this.Init((HERO.ModelData)content, didTapIcon);
        }
        else
        {
            this.Init(didTapIcon);
        }
    }

    public void Init(HERO.HeroSoulData data, System.Action<CommonIcon> didTapIcon = null)
    {
        // m_data has to be assigned before LoadIconTexture, because the loader saves it to detect
        // stale results.
        this.m_data = data;
        this.Init(didTapIcon);
        // Hero souls use the path ItemData returns for number 0 instead of a path of their own.
        LoadIconTexture(ItemData.GetIconAssetPath(0));
    }

    public void Init(HERO.ItemData data, System.Action<CommonIcon> didTapIcon = null, System.Action<bool> onFinished_Callback = null)
    {
        this.m_data = data;
        this.Init(didTapIcon);
        // onFinished_Callback receives the load's error flag, false on success.
        LoadIconTexture(data.IconAssetPath, 0, onFinished_Callback);
    }

    public void Init(HERO.ModelData data, System.Action<CommonIcon> didTapIcon = null)
    {
        this.m_data = data;
        this.Init(didTapIcon);

        LoadIconTexture(data.IconAssetPath);
    }

    /// <summary>
    /// Fills the full card around the icon. didCloseLongTapPopup is stored on every call, so
    /// calling without it clears a handler set earlier.
    /// </summary>
    public void Init(HERO.EnergyData data, System.Action<CommonIcon> didTapIcon = null, System.Action<CommonIcon> didCloseLongTapPopup = null)
    {
        this.m_data = data;
        this.m_didCloseLongTapPopup = didCloseLongTapPopup;
        this.Init(didTapIcon);
        LoadIconTexture(data.IconAssetPath, (int)data.Rarity);

        UpdateRarity((int)data.Rarity, (int)data.RarityMax);

        // 背景
        LoadBGTexture (string.Format("UI/icon/Card/icon_BG_{0}.png", data.Attr.ToString("d2")));

        // Max is judged as Level >= MaxLevel, the same test IsLevelMax uses.
        SetLevel((int)data.Level, (int)data.Level >= (int)data.MaxLevel);

        UnityEngine.UI.RawImage Waku = this.GetComponentFromName<UnityEngine.UI.RawImage>("@Waku");
        Waku.texture = AttributeManager.GetWakuTexture((int)data.Attr);
        Waku.gameObject.SetActive(true);

        // kira
        this.GetComponentFromName<UnityEngine.Animation>("@kira").gameObject.SetActive(false);
        if (data.Rarity == Quality.Kind.UR)
        {
            this.GetComponentFromName<UnityEngine.Animation>("@kira").gameObject.SetActive(true);
        }

        // スキルアイコン
        AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").gameObject.SetActive(false);
        AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@CharaPassive").gameObject.SetActive(false);

        switch (data.SkillData.Kind)
        {
            // A special attack shows child 01 only.
            case (int)Di_KindType.kind_act:
                //必殺技
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").gameObject.SetActive(true);
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("01").gameObject.SetActive(true);
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("02").gameObject.SetActive(false);
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("03").gameObject.SetActive(false);
                break;
            // A leader special shows child 02 when ultimate and child 03 otherwise.
            case (int)Di_KindType.kind_leader_act:
                //リーダー必殺技
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").gameObject.SetActive(true);
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("01").gameObject.SetActive(false);
                if (data.SkillData.IsUltimate)
                {
                    // 究極明晰夢
                    AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("02").gameObject.SetActive(true);
                    AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("03").gameObject.SetActive(false);
                }
                else
                {
                    // 通常リーダースキル
                    AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("02").gameObject.SetActive(false);
                    AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").Find("03").gameObject.SetActive(true);
                }
                break;
            case (int)Di_KindType.kind_passive: 
                //パッシブ
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@CharaPassive").gameObject.SetActive(true);
                break;
            // Summon, none and any other kind fall through to the default, so both badges stay
            // hidden.
            case (int)Di_KindType.kind_summon:
                //召喚アクション
            case (int)Di_KindType.kind_none:
                //なし
            default:
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@SpAttack").gameObject.SetActive(false);
                AppUtil.FindObjectFromName<UnityEngine.RectTransform>(this.gameObject, "@CharaPassive").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// A null callback is ignored rather than stored, so a handler registered earlier survives a
    /// re-initialisation that passes none.
    /// </summary>
    public void Init(System.Action<CommonIcon> didTapIcon)
    {
        if(didTapIcon == null)
        {
            return;
        }

        this.m_didTapIcon = didTapIcon;
    }

    // よくないね。みんなObject.nameの検索知ってるからいっか
    public void UpdateRarity(int rarity, int rarityMax)
    {
        this.m_rarityRoot.gameObject.SetActive(true);
        for (int i = 1; i <= (int)Quality.Kind._MAX; i++)
        {
            this.GetComponentFromName<UnityEngine.UI.Image>("@Rarity" + i.ToString("d2")).gameObject.SetActive((int)rarityMax >= i);
            AppUtil.FindObjectFromName<UnityEngine.UI.Image>(this.GetComponentFromName<UnityEngine.UI.Image>("@Rarity" + i.ToString("d2")).gameObject, "on").gameObject.SetActive((int)rarity >= i);
        }
    }

    public void LoadIconTexture(string path, int rarity = 0, System.Action<bool> onFinished_Callback = null)
    {
        // Saved so the callback can tell whether Init assigned other content while the load was
        // pending.
        HeroContent content_data_bak = this.m_data;
        this.GetComponentFromName<UnityEngine.UI.RawImage>("@icon").gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(path,
            (asset, error) =>
            {
                if (content_data_bak != this.m_data)
                {
                    return;
                }
                if (this == null)
                {
                    return;
                }
                // 画像が取得できなかった
                if (error)
                {
                    if (onFinished_Callback != null) { onFinished_Callback(error); }
                    UnityEngine.Debug.LogError("画像読み込み失敗");
                    return;
                }
                this.GetComponentFromName<UnityEngine.UI.RawImage>("@icon").gameObject.SetActive(true);
                this.GetComponentFromName<UnityEngine.UI.RawImage>("@icon").texture = asset as UnityEngine.Texture;
                if (onFinished_Callback != null) { onFinished_Callback(error); }
                return;
            }, true);
    }

    public void LoadBGTexture(string path)
    {
        HeroContent content_data_bak = this.m_data;
        this.GetComponentFromName<UnityEngine.UI.RawImage>("@3DCardBG").gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(path,
            (asset, error) =>
            {
                if (content_data_bak != this.m_data)
                {
                    return;
                }
                if (this == null)
                {
                    return;
                }
                // 画像が取得できなかった
                if (error)
                {
                    return;
                }
                this.GetComponentFromName<UnityEngine.UI.RawImage>("@3DCardBG").gameObject.SetActive(true);
                this.GetComponentFromName<UnityEngine.UI.RawImage>("@3DCardBG").texture = asset as UnityEngine.Texture;
                return;
            }, true);
    }

    // 長押し用
    public float longPressIntervalSeconds = 0.5f;
    /// <summary>
    /// Fired by Update once per hold; Awake clears its listeners and subscribes DidLongTap.
    /// </summary>
    public UnityEngine.Events.UnityEvent onLongPress = new UnityEngine.Events.UnityEvent();
    /// <summary>
    /// Turns off after firing so that a continued hold does not fire again; OnPointerUp turns it
    /// back on.
    /// </summary>
    bool isEnabledLongPress = true;
    float pressingSeconds;
    bool isPressing;

    /// <summary>
    /// Adds frame time while the pointer is held. With the 0.5 s default at 60 fps, about 30 frames
    /// of holding fire onLongPress once. When enabledLongPress is false, no time is counted at all.
    /// </summary>
    private void Update()
    {
        if(!enabledLongPress)
        {
            return;
        }

        if(isPressing && isEnabledLongPress)
        {
            this.pressingSeconds += UnityEngine.Time.deltaTime;

            if(this.pressingSeconds >= this.longPressIntervalSeconds)
            {
                this.onLongPress.Invoke();
                isEnabledLongPress = false;
            }
        }
    }

    /// <summary>
    /// Picks a popup by content type: hero souls and items open ItemDetailPopUp with the texture
    /// from iconImage, and energy opens PopupEnergyDetail and relays its close to didClose. Models
    /// and null content open nothing, and didClose is passed on only for energy.
    /// </summary>
    public static void OpenDetailPopup(HERO.HeroContent contentData, UnityEngine.UI.RawImage iconImage, System.Action didClose = null)
    {
        if(iconImage == null)
        {
            return;
        }
        if(contentData is HeroSoulData || contentData is ItemData)
        {
            SEManager.Play("se101");
            PopupManager.Create<ItemDetailPopUp>("@ItemDetailPopUp").Init(contentData.ContentType, contentData.ContentCN, iconImage.texture);
        }
        else if(contentData is ModelData)
        {
        }
        else if(contentData is EnergyData)
        {
            EnergyData data = contentData as EnergyData;
            // 排出詳細画面
            SEManager.Play("se101");
            PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail").Init(data, () =>
            {
                if(didClose != null)
                {
                    didClose();
                }
            });
        }
    }

    // (コード登録では)挑戦中エリアに表示されるときはこっちを使う
    public static void OpenDetailPopup(HERO.Net.Master.MstContentBase mstContent, UnityEngine.UI.RawImage iconImage, System.Action didClose = null)
    {
        if (iconImage == null)
        {
            return;
        }

        // Builds content from the master record so the first overload can choose the popup; models
        // and unknown records stay null, and that overload then opens nothing.
        HERO.HeroContent temp_content = null;

        if (mstContent is Net.Master.MstHeroSoul)
        {
            temp_content = new HeroSoulData(mstContent.ContentCN);
        }
        else if (mstContent is Net.Master.MstItem.Item)
        {
            temp_content = new ItemData(mstContent.ContentCN, 1);
        }
        else if (mstContent is Net.Master.MstModel.Model)
        {

        }
        else if (mstContent is Net.Master.MstEnergy.Energy)
        {
            temp_content = new EnergyData(mstContent.ContentCN, 1, 1);
        }

        CommonIcon.OpenDetailPopup (temp_content, iconImage, didClose);
    }

    private void DidLongTap()
    {
        // アイコン詳細
        OpenDetailPopup(this.m_data, this.GetComponentFromName<UnityEngine.UI.RawImage>("@icon") ,() =>
        {
            // 一番選択にすることで一時的にNewと取得位置表示を消す
            // 編成画面以外ではロック解除表示をする
            if(EnergyData.EnergyID != 0)
            {
                if(this.GetComponentFromName<UnityEngine.UI.Image>("@New") != null)
                    this.GetComponentFromName<UnityEngine.UI.Image>("@New").gameObject.SetActive(false);
                if(this.GetComponentFromName<UnityEngine.UI.Image>("@Lock") != null)
                {
                    this.GetComponentFromName<UnityEngine.UI.Image>("@Lock").gameObject.SetActive(EnergyData.Protect);
                    if (SceneManagerHelper.ActiveSceneName == "EnergySell" || SceneManagerHelper.ActiveSceneName == "EnergyPowerUp")
                        this.GetComponentFromName<UnityEngine.UI.Image>("@Disabled").gameObject.SetActive(EnergyData.Protect);
                }
                if(this.m_didCloseLongTapPopup != null)
                // 排出のアイコン
                this.m_didCloseLongTapPopup(this);
            }
        });
    }
    /// <summary>
    /// Set only by the energy Init.
    /// </summary>
    public System.Action<CommonIcon> m_didCloseLongTapPopup;

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        UnityEngine.Debug.Log("OnPointerDown");
        // Starts the hold that Update times.
        this.isPressing = true;
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        UnityEngine.Debug.Log("OnPointerUp");
        // Resetting all three fields here lets the long press fire again on the next touch.
        this.pressingSeconds = 0;
        this.isEnabledLongPress = true;
        this.isPressing = false;
    }


    /// <summary>
    /// "{0:#,0}" groups thousands with no decimals, so count 1500 with unit "pcs" renders as
    /// ×1,500pcs (in a culture with comma grouping), with the × drawn smaller.
    /// </summary>
    private string defaultCountText = "<size=18>×</size>{0:#,0}{1}";

    /// <summary>
    /// Clears existing listeners before adding, so only this handler remains. Taps go through
    /// ButtonEx's Down_Link event when that component is present, and through the standard Button's
    /// onClick otherwise. Either handler reads m_didTapIcon at tap time, so a later Init still
    /// takes effect.
    /// </summary>
    private void Awake()
    {
        this.onLongPress.RemoveAllListeners();
        this.onLongPress.AddListener(() =>
        {
            this.DidLongTap();
        });

        ButtonEx button_ex = GetComponent<ButtonEx>();

        if (button_ex)
        {
            button_ex.RemoveAllOnClickAction(HERO.EventState.Down_Link);
            button_ex.AddOnClickAction(() =>
            {
                if (this.m_didTapIcon != null)
                {
                    this.m_didTapIcon(this);
                }
            }, HERO.EventState.Down_Link);
        }
        else
        {
            UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                if (this.m_didTapIcon != null)
                {
                    this.m_didTapIcon(this);
                }
            });
        }

        // A standard Button is needed even when ButtonEx handles taps, since its interactable flag
        // is reset here.
        GetComponent<UnityEngine.UI.Button>().interactable = true;

    }

    public void UpdateCount(int count, string unit = null)
    {
        string resultString = string.Empty;
        // A null unit becomes an empty suffix.
        if (unit != null)
        {
            resultString = unit;
        }
        this.GetComponentFromName<UnityEngine.UI.Text>("@CountText").text = string.Format(defaultCountText, count, resultString);
    }

    private UnityEngine.Coroutine m_eventBonusViewCoroutine;
    /// <summary>
    /// Kept so that OnEnable can rebuild the badges, because disabling a GameObject stops its
    /// coroutines.
    /// </summary>
    private List<EventBonusData> m_eventBonusEnergyList;
    private int m_modelCN;

    /// <summary>
    /// Stores the list and immediately rebuilds the event-bonus badges from it.
    /// </summary>
    public void SetEventBonus(List<EventBonusData> eventBonusEnergyList, int modelCN)
    {
        m_eventBonusEnergyList = eventBonusEnergyList;
        m_modelCN = modelCN;
        UpdateEventBonus(this.m_eventBonusEnergyList);
    }

    /// <summary>
    /// Rebuilds the badges and restarts their coroutine after the object is re-enabled.
    /// </summary>
    private void OnEnable()
    {
        if (m_eventBonusEnergyList != null)
        {
            UpdateEventBonus(this.m_eventBonusEnergyList);
        }
    }

    // 表示の入れ替えプレゼン用
    public void UpdateEventBonus(List<EventBonusData> eventBonusEnergyList)
    {
        // 一度全て削除する
        Transform eventBonusRootTarnsform = this.GetComponentFromName<Transform>("@EventSpecial_mini_in");
        // Children are removed first, so a null list or non-energy content leaves no old badges
        // behind; Unity delays Destroy until the end of the frame, so enumerating while destroying
        // is fine.
        foreach (Transform child in eventBonusRootTarnsform)
        {
            GameObject.Destroy(child.gameObject);
        }


        if (eventBonusEnergyList == null)
        {
            return;
        }

        if (this.EnergyData == null)
        {
            return;
        }

        // Collects the distinct bonus types of entries whose EnergyCN matches this energy; two
        // entries of the same type count once.
        HashSet<EventBonusType> eventBonusTypeHashSet = new HashSet<EventBonusType>();

        foreach (EventBonusData eventBonusData in eventBonusEnergyList)
        {
            if (eventBonusData.EnergyCN == this.EnergyData.EnergyCN)
            {
                eventBonusTypeHashSet.Add(eventBonusData.BonusType);
            }
        }

        // Stops any running coroutine before starting a new one, so only one coroutine drives the
        // root at a time.
        if (this.m_eventBonusViewCoroutine != null)
        {
            StopCoroutine(this.m_eventBonusViewCoroutine);
        }

        // The root is shown only when at least one bonus matches.
        if (eventBonusTypeHashSet.Count > 0)
        {
            eventBonusRootTarnsform.gameObject.SetActive(true);
            this.m_eventBonusViewCoroutine = this.StartCoroutine(UpdateEventBonusMini_IE(eventBonusTypeHashSet, eventBonusRootTarnsform));
        }
        else
        {
            eventBonusRootTarnsform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Null when the badge is not temporarily hidden; otherwise it holds the visibility to restore,
    /// and VisibleSkillUp writes are stored here instead of on the object.
    /// </summary>
    private bool? visibleSkillUpTemporarily;

    /// <summary>
    /// Does nothing while already hidden, so the state saved on the first call is kept.
    /// </summary>
    public void HideSkillUpTemporarily()
    {
        if (this.visibleSkillUpTemporarily == null)
        {
            bool visibleSkillUpCache = this.VisibleSkillUp;
            this.VisibleSkillUp = false;
            this.visibleSkillUpTemporarily = visibleSkillUpCache;
        }
    }

    /// <summary>
    /// Clears the field before assigning, so the setter writes to the object rather than back into
    /// the field.
    /// </summary>
    public void CancelHideSkillUpTemporarily()
    {
        if (this.visibleSkillUpTemporarily != null)
        {
            bool visibleSkillUpCache = (bool)this.visibleSkillUpTemporarily;
            this.visibleSkillUpTemporarily = null;
            this.VisibleSkillUp = visibleSkillUpCache;
        }
    }

    public bool TapInteractable
    {
        set
        {
            this.SetActiveObject("@Disabled", !value);
            this.GetComponent<UnityEngine.UI.Button>().interactable = value;
        }
        get { return this.GetComponent<UnityEngine.UI.Button>().interactable; }
    }

    public bool VisibleEquipment
    {
        set { this.SetActiveObject("@Equipment", value); }
        get { return this.GetActiveObject("@Equipment"); }
    }

    public bool VisibleLock
    {
        set { this.SetActiveObject("@Lock", value); }
        get { return this.GetActiveObject("@Lock"); }
    }

    public bool VisibleNew
    {
        set { this.SetActiveObject("@New", value); }
        get { return this.GetActiveObject("@New"); }
    }

    public bool VisibleNotMaterial
    {
        set { this.SetActiveObject("@NotMaterial", value); }
        get { return this.GetActiveObject("@NotMaterial"); }
    }

    public bool VisibleSkillUp
    {
        set
        {
            if (this.visibleSkillUpTemporarily == null)
            {
                this.SetActiveObject("@SkillUp", value);
            }
            else
            {
                this.visibleSkillUpTemporarily = value;
            }
        }
        get { return this.GetActiveObject("@SkillUp"); }
    }

    public bool VisibleSelect
    {
        set
        {
            this.SetActiveObject("@Chack", value);
            if (value == false)
            {
                this.SetActiveObject("@ChackNum", value);
            }
        }
        get { return this.GetActiveObject("@Chack"); }
    }

    /// <summary>
    /// A positive value shows the check mark and that number, so 2 shows "2"; zero or a negative
    /// value hides both. The value is stored either way.
    /// </summary>
    public int SelectNumber
    {
        set
        {
            this.m_selectNumber = value;
            if (this.m_selectNumber > 0)
            {
                this.VisibleSelect = true;
                UnityEngine.GameObject ChackNum = this.SetActiveObject("@ChackNum", true);
                AppUtil.FindObjectFromName<UnityEngine.UI.Text>(ChackNum, "TextNum").text = value.ToString();
            }
            else
            {
                this.VisibleSelect = false;
                this.SetActiveObject("@ChackNum", false);
            }
        }
        get { return this.m_selectNumber; }
    }

    private int m_selectNumber;

    /// <summary>
    /// A missing child is skipped and gives null.
    /// </summary>
    private UnityEngine.GameObject SetActiveObject(string objectName, bool active)
    {
        UnityEngine.Transform obj = this.GetComponentFromName<UnityEngine.Transform>(objectName);
        if (obj == null)
        {
            return null;
        }
        obj.gameObject.SetActive(active);
        return obj.gameObject;
    }

    /// <summary>
    /// A missing child reads as hidden.
    /// </summary>
    private bool GetActiveObject(string objectName)
    {
        UnityEngine.Transform obj = this.GetComponentFromName<UnityEngine.Transform>(objectName);
        if (obj == null)
        {
            return false;
        }
        return obj.gameObject.GetActive();
    }
}
}
