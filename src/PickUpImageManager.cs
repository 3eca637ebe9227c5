/*
 * Drives a gacha banner that shows an intro image and, for pickup gachas, cycles through pages of
 * featured energy cards or item medals. One of three coroutine initialisers loads textures through
 * LoadPicupImage, which hands each result back in the shared tmpTexture field, then stores the
 * list, sets the page counter and starts the intro clip while taps are blocked and the screen
 * fades in. Page changes then come from EndAnimation when auto-scroll is on, from
 * PlayLoopAnimation, or from the left and right buttons; each moves NowPageNo, redraws through
 * SetTexture, updates the page marker and plays the loop clip. The page index is NowPageNo modulo
 * ListCount+1, and the index equal to ListCount is the banner page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//================================================================
/* 
  ピックアップ画像を管理するクラス
*/
//================================================================
public class PickUpImageManager : UIBase
{
    private const int AutoScroll = 0;
    /// <summary>
    /// Ever-growing or shrinking counter, not a page index; GetListPage reduces it modulo
    /// ListCount+1 to find the page actually shown.
    /// </summary>
    public int NowPageNo { private set; get; }
    /// <summary>
    /// Textures for energy pickups, filled by LoadingEnergyTexture in the same order as the energy
    /// list, so index i belongs to PicUpEnergy[i].
    /// </summary>
    List<PicTextures> picTextures;
    /// <summary>
    /// Textures for item pickups, filled by LoadingMedalTexture in the same order as the item list.
    /// </summary>
    List<PicTextures> medalTextures;
    /// <summary>
    /// Stays null for item and non-pickup gachas; PlayGasha_in_Animation, SetTexture and
    /// DetailButton_OnClick choose their branch by which of the two lists is non-null.
    /// </summary>
    List<HERO.Net.Master.MstEnergy.Energy> PicUpEnergy;
    List<HERO.Net.Master.MstItem.Item> PicUpItem;
    /// <summary>
    /// The new modifier hides a member of the same name inherited from UIBase; this class reads and
    /// writes only its own field.
    /// </summary>
    new Texture BannerTexture = new Texture();
    /// <summary>
    /// Receives the result of the most recent LoadPicupImage call and is overwritten by the next
    /// one, so each caller copies it out right after its yield.
    /// </summary>
    Texture tmpTexture = new Texture();
    /// <summary>
    /// Number of pickup pages; it is also the page index of the banner, since GetListPage returns
    /// values from 0 to ListCount.
    /// </summary>
    int ListCount;
    new Animation anim;

    [SerializeField]
    string[] AnimName = { "Gasha_BannerAnim_ItemGasha", "Gasha_BannerAnim_PickupGasha_in", "Gasha_BannerAnim_PickupGasha_Loop" };
    /// <summary>
    /// Cleared when the pickup list is empty, which makes both slide buttons do nothing.
    /// </summary>
    bool IsSlide = true;
    /// <summary>
    /// Cleared when the gasha's disable_auto_scroll is non-zero; Update then cuts the loop clip
    /// halfway and EndAnimation stops advancing pages.
    /// </summary>
    bool autoScrollFlg = true;
    
    /// <summary>
    /// 初期化
    /// </summary>
    void Awake(  )
    {
        // Cached here, but Update fetches it again if it is still null.
        anim = GetComponent<Animation>();
        // The detail button is optional; no handler is attached when the named child is missing.
        ButtonEx button = GetComponentFromName<ButtonEx>("@DetailButton");
        if(button != null){
            button.AddOnClickAction(DetailButton_OnClick);
        }
    }
    
    /// <summary>
    /// ループアニメーション中か判定する
    /// </summary>
    /// <returns>The playing loop animation.</returns>
    public bool IsPlayingLoopAnim(){
        if(anim.IsPlaying(AnimName[2])){
            return true;
        }
        return false;
    }

    /// <summary>
    /// 何ページ目がわかる専用の変数
    /// </summary>
    /// <returns>The page.</returns>
    public int GetListPage(){
        // Example with ListCount 3: NowPageNo 39 gives 39 % 4 = 3, the banner page, and 40 gives
        // 0, the first pickup.
        int TmpInt = 0;
        if(NowPageNo != 0){
            TmpInt = NowPageNo % (ListCount + 1);
        }
        return TmpInt;
    }

    /// <summary>
    /// 次ページがフリップバナーか
    /// </summary>
    /// <returns><c>true</c>, if is first banner was nexted, <c>false</c> otherwise.</returns>
    bool NextIsFirstBanner() {
        // True when one step forward lands on the banner index; with ListCount 3 and NowPageNo 42,
        // 43 % 4 = 3.
        int tmpInt = (NowPageNo + 1)% (ListCount + 1);
        if(tmpInt == ListCount){
            return true;
            
        }
        return false;
    }

    /// <summary>
    /// 前ページがフリップバナーか
    /// </summary>
    /// <returns><c>true</c>, if the previous page is the first banner, <c>false</c> otherwise.</returns>
    bool PrevIsFirstBanner() {
        // Mirrors NextIsFirstBanner one step back; with ListCount 3 and NowPageNo 36, 35 % 4 = 3,
        // so moving left from the first pickup returns to the banner.
        int tmpInt = (NowPageNo - 1)% (ListCount + 1);
        if(tmpInt == ListCount){
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(){
        // Starts on a banner page ten cycles up; with ListCount 3 this is 39. Since reaching the
        // banner again always calls Init, the counter only moves within about one cycle on either
        // side of this value.
        NowPageNo = (ListCount + 1) * 10 - 1 ;
        // Marker id 0 is kept for the banner; ChangeToggle gives pickup pages ids from 1 upward.
        ChangeToggle(true);
        PlayGasha_in_Animation();
    }

    /// <summary>
    /// 期間限定ではなくなった場合の対策
    /// </summary>
    /// <returns>The top image.</returns>
    public IEnumerator ChangeTopImage(HERO.Net.Master.MstGasha.Gasha gasha) {
        // Changes only the banner image; the pickup lists and page counter are left unchanged.
        yield return StartCoroutine(LoadPicupImage(string.Format("{0}.png", gasha.image_path)));
        BannerTexture = tmpTexture;
        GetComponentFromName<RawImage>("@PicUpBanner").texture = BannerTexture;
    }
    /// <summary>
    /// キャラ用のInit.
    /// </summary>
    /// <returns>The init energy.</returns>
    /// <param name="list">List.</param>
    public IEnumerator Init_Energy(List<HERO.Net.Master.MstEnergy.Energy> list, HERO.Net.Master.MstGasha.Gasha gasha) {
        
        // Taps stay blocked until all textures are loaded and the fade-in has finished.
        TapBlockManager.IsEnabled = true;
        // With an empty list ListCount becomes 0, so every page index equals 0 and the banner is
        // the only page.
        if(list.Count == 0){
            IsSlide = false;
        }

        if(gasha.disable_auto_scroll != 0){
            autoScrollFlg = false;
        }

        // 画像の取得
        yield return StartCoroutine(LoadingEnergyTexture(list,gasha.lot_cn));
        yield return StartCoroutine(LoadPicupImage(gasha.image_path + ".png"));
        BannerTexture = tmpTexture;

        PicUpEnergy = new List<HERO.Net.Master.MstEnergy.Energy>();
        // PicUpEnergy has to be set before PlayGasha_in_Animation runs, since that method picks
        // the flipping intro only when a pickup list is non-null.
        PicUpEnergy = list;
        ListCount = list.Count;
        NowPageNo = (ListCount + 1) * 10 - 1;
        ChangeToggle(true);
        PlayGasha_in_Animation();

        // Loading indicator off before the 0.3 second fade-in; taps are unblocked only after the
        // fade finishes.
        NowLoadingManager.IsEnabled = false;
        yield return FadeManager.FadeIn(0.3f,null);
        TapBlockManager.IsEnabled = false;
    }

    /// <summary>
    /// Same sequence as Init_Energy, but for item pickups, storing medal textures and PicUpItem in
    /// place of energy data.
    /// </summary>
    public IEnumerator Init_Medal(List<HERO.Net.Master.MstItem.Item> list, HERO.Net.Master.MstGasha.Gasha gasha){
        TapBlockManager.IsEnabled = true;
        if(list.Count == 0){
            IsSlide = false;
        }

        if(gasha.disable_auto_scroll != 0){
            autoScrollFlg = false;
        }
        // 画像の取得
        yield return StartCoroutine(LoadingMedalTexture(list,gasha.lot_cn));
        yield return StartCoroutine(LoadPicupImage(gasha.image_path + ".png"));
        BannerTexture = tmpTexture;

        PicUpItem = new List<HERO.Net.Master.MstItem.Item>();
        PicUpItem = list;
        ListCount = list.Count;
        NowPageNo = (ListCount + 1) * 10 - 1;
        ChangeToggle(true);
        PlayGasha_in_Animation();


        NowLoadingManager.IsEnabled = false;
        yield return FadeManager.FadeIn(0.3f,null);
        TapBlockManager.IsEnabled = false;
    }

    /// <summary>
    /// Banner-only setup: both lists stay null and ListCount stays 0, so the non-flipping intro
    /// plays and the detail button is hidden.
    /// </summary>
    public IEnumerator Init_NonPickUp(HERO.Net.Master.MstGasha.Gasha gasha){

        TapBlockManager.IsEnabled = true;
        yield return StartCoroutine(LoadPicupImage(gasha.image_path + ".png"));
        BannerTexture = tmpTexture;
        GetComponentFromName<RawImage>("@PicUpBanner").texture = BannerTexture;


        PlayGasha_in_Animation();
        GetComponentFromName<RectTransform>("@DetailButton").gameObject.SetActive(false);

        NowLoadingManager.IsEnabled = false;
        yield return FadeManager.FadeIn(0.3f,null);
        TapBlockManager.IsEnabled = false;
    }

    /// <summary>
    /// 画像テクスチャの読み込み
    /// </summary>
    /// <returns>The LoadingEnergy texture.</returns>
    IEnumerator LoadingEnergyTexture(List<HERO.Net.Master.MstEnergy.Energy> energyList,int lot_cn) {
        List<HERO.Net.Master.MstGasha.GashaLot> lotList = new List<HERO.Net.Master.MstGasha.GashaLot>();
        // Lot entries for this gasha; they supply the per-pickup background image matched by
        // content_cn.
        lotList = HERO.Net.Master.MasterDataManager.Master.m_gasha.GetLotDataFromCN(lot_cn);
        picTextures = new List<PicTextures>();
        foreach(HERO.Net.Master.MstEnergy.Energy energy in energyList){
            PicTextures tmpTextures = new PicTextures();
            HERO.EnergyData energyData = new HERO.EnergyData(energy.energy_cn,1,1);
            // Card and frame load one after the other, each copied out of tmpTexture before the
            // next load replaces it.
            yield return StartCoroutine(LoadPicupImage(energyData.CardAssetPath));
            tmpTextures.picUpImage = tmpTexture;

            yield return StartCoroutine(LoadPicupImage(energyData.FrameAssetPath));
            tmpTextures.picUpFrame = tmpTexture;

            // Only the first matching lot is used; if none matches, picUpBackGround stays null for
            // that entry.
            foreach(HERO.Net.Master.MstGasha.GashaLot lot in lotList){
                if(energy.energy_cn == lot.content_cn){
                    yield return StartCoroutine(LoadPicupImage("UI/gasha/" + lot.image_path + ".png"));
                    tmpTextures.picUpBackGround = tmpTexture;
                    break;
                }
            }
            // Added even when a load failed, so indices keep matching the energy list.
            picTextures.Add(tmpTextures);
        }
    }

    IEnumerator LoadingMedalTexture(List<HERO.Net.Master.MstItem.Item> itemList,int lot_cn) {
        medalTextures = new List<PicTextures>();
        List<HERO.Net.Master.MstGasha.GashaLot> lotList = new List<HERO.Net.Master.MstGasha.GashaLot>();
        lotList = HERO.Net.Master.MasterDataManager.Master.m_gasha.GetLotDataFromCN(lot_cn);
        foreach(HERO.Net.Master.MstItem.Item item in itemList){
            PicTextures tmpTextures = new PicTextures();
            HERO.ItemData itemData = new HERO.ItemData(item.item_cn,1);
            yield return StartCoroutine(LoadPicupImage(itemData.IconAssetPath));
            tmpTextures.picUpImage = tmpTexture;

            // Medals have no frame; only icon and background are used in SetTexture.
            tmpTextures.picUpFrame = null;

            foreach(HERO.Net.Master.MstGasha.GashaLot lot in lotList){
                if(item.item_cn == lot.content_cn){
                    // Lots without an image path fall back to a fixed default background.
                    if(string.IsNullOrEmpty(lot.image_path)){
                        yield return StartCoroutine(LoadPicupImage("UI/gasha/gasha_chara_image_0001.png"));
                        tmpTextures.picUpBackGround = tmpTexture;
                        break;
                    }else{
                        yield return StartCoroutine(LoadPicupImage("UI/gasha/" + lot.image_path + ".png"));
                        tmpTextures.picUpBackGround = tmpTexture;
                        break;
                    }
                }
            }
            medalTextures.Add(tmpTextures);
        }
    }

    void PlayGasha_in_Animation(){
        GetComponentFromName<RawImage>("@PicUpBanner").texture = BannerTexture;
        // && binds tighter than ||: the banner-only intro plays when both lists are null or when
        // auto-scroll is disabled; otherwise the flipping intro plays.
        if(PicUpItem == null && PicUpEnergy == null || !autoScrollFlg){
            GetComponentFromName<RectTransform>("@PicUpBanner").gameObject.SetActive(true);
            anim.Play(AnimName[0]); // ガシャ導入動画
        }else{
            anim.Play(AnimName[1]); // Item,キャラフリップ用アニメ
        }
    }

	public void PlayLoopAnimation(){
        // Does the same page step as the auto-scroll branch of EndAnimation, but without first
        // checking for the banner page.
        NowPageNo += 1;
        // ページによってテクスチャを変える。
        SetTexture();
        ChangeToggle(false);
        SEManager.Play("se105");
		anim.Play(AnimName[2]); // ガシャ画像ループ用アニメ
	}

    /// <summary>
    /// テクスチャ更新
    /// </summary>
    public void SetTexture(){
        // Energy pickups take priority; the item branch runs only when no energy list with entries
        // is present.
        if(PicUpEnergy != null && 0 < PicUpEnergy.Count){
            
            GetComponentFromName<RectTransform>("@TechniqueImage_H").gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("@TechniqueImage_V").gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("@PicUpIconBg_H").gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("@PicUpIconBg_V").gameObject.SetActive(false);
            int page = GetListPage();
            // page is replaced only when it is above the count; GetListPage never returns more
            // than ListCount, which equals this count.
            if(PicUpEnergy.Count < page){
                page = PicUpEnergy.Count - 1;
            }

            // Shows the final evolution of the listed energy rather than the listed entry itself.
            HERO.Net.Master.MstEnergy.Energy nowEnergy 
                = HERO.Net.Master.MasterDataManager.Master.m_energy.GetLastEvoDataFromCN(PicUpEnergy[page].energy_cn);
            HERO.Net.Master.MstEnergy.EnergyGroup nowGroup 
                = HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(PicUpEnergy[page].energy_cn);

            GetComponentFromName<RectTransform>("@CharNameBg").gameObject.SetActive(false);

            GetComponentFromName<Text>("@NameText").text = nowGroup.name;
        
            // スキルはEnergyにしかない
            HERO.SkillData skillData = new HERO.SkillData(
                                    HERO.Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(nowEnergy.energy_cn).skill_cn
                                ,1);
            // Return here skips the card setup, background and skill text for this page.
            if(skillData == null){
                return;
            }

            // カードの初期化
            if (nowGroup.layout == 1) {
                GetComponentFromName<CommonCard>("CommonCard_H").Init(new HERO.EnergyData(nowEnergy.energy_cn,1,1));
                GetComponentFromName<SetPickUpIcon>("@PicUpIconBg_H").gameObject.SetActive(true);
            }else {
                GetComponentFromName<CommonCard>("CommonCard_V").Init(new HERO.EnergyData(nowEnergy.energy_cn,1,1));
                GetComponentFromName<SetPickUpIcon>("@PicUpIconBg_V").gameObject.SetActive(true);
            }

            // 背景テクスチャ
            if(picTextures.Count < page){
                page = picTextures.Count - 1;
            }

            GetComponentFromName<RawImage>("@PicUpImage").texture = picTextures[page].picUpBackGround;

            // スキル名・補正値
            bool isSkill = (skillData.Kind == 2 || skillData.Kind == 3);
            GetComponentFromName<RectTransform>("@SkillNameBg").gameObject.SetActive(isSkill);
            GetComponentFromName<RectTransform>("@FactorSpecificBg").gameObject.SetActive(!isSkill);
            if(isSkill){
                GetComponentFromName<Text>("@SkillNameText").text = skillData.Name;
            }else{
                GetComponentFromName<Text>("@SpecificText").text = skillData.Name;
            }
            GetComponentFromName<Text>("@SkillInformationText").text = skillData.Detail;
        }else if(PicUpItem != null && 0 < PicUpItem.Count) {
            // Item page: background and medal icon come from the textures preloaded at the same
            // index.
            int page = GetListPage();
            if(medalTextures.Count < page){
                page = medalTextures.Count - 1;
            }
            GetComponentFromName<RawImage>("@PicUpImage").texture = medalTextures[page].picUpBackGround;
            GetComponentFromName<RawImage>("@PicUpIcon_Medal").texture = medalTextures[page].picUpImage;

            GetComponentFromName<RectTransform>("@SkillNameBg").gameObject.SetActive(false);
            GetComponentFromName<RectTransform>("@CharNameBg").gameObject.SetActive(true);

            // スキル名・補正値
            if(PicUpItem.Count < page){
                page = PicUpItem.Count - 1;
            }
            // The skill is found in steps: item effect_cn gives a model, its ch_skill_cn gives a
            // skill master row, and that row's skill_cn builds the SkillData.
            HERO.SkillData skillData
                = new HERO.SkillData(
                    HERO.Net.Master.MasterDataManager.Master.m_skill.GetDataFromCN(
                        HERO.Net.Master.MasterDataManager.Master.m_model.GetDataFromCN(
                            PicUpItem[page].effect_cn
                        ).ch_skill_cn
                    ).skill_cn
                    ,1);


            GetComponentFromName<Text>("@CharNameText").text = skillData.Name;
            GetComponentFromName<Text>("@SkillInformationText").text = skillData.Detail;

            GetComponentFromName<Text>("@NameText").text = PicUpItem[page].name;

            GetComponentFromName<RectTransform>("@PicUpIconBg_Medal").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    public void EndAnimation(){
        // Without auto-scroll the page stays put when a clip ends; Update has already stopped the
        // loop halfway.
        if(!autoScrollFlg){
            return;
        }

        // After the last pickup the whole cycle restarts from the banner intro instead of moving
        // to the banner index.
        if(NextIsFirstBanner()){
            StopAllAnimation();
            SEManager.Play("se105");
            Init();
        }else{
            NowPageNo += 1;
            // ページによってテクスチャを変える。
            SetTexture();
            ChangeToggle(false);
            SEManager.Play("se105");
            anim.Play(AnimName[2]);
        }
    }

    /// <summary>
    /// 左リスターボタン押したとき
    /// </summary>
    public void LeftSlideButton_OnClick(){

        // Slide buttons have no effect when there are no pickups.
        if(!IsSlide){
            return;
        }
        SEManager.Play("se105");

        GetComponentFromName<RectTransform>("@SkillNameBg").gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@CharNameBg").gameObject.SetActive(false);
        // From the first pickup, moving left returns to the banner through Init instead of
        // stepping NowPageNo down.
        if(PrevIsFirstBanner()){
            Init();
        }else{
            StopAllAnimation();

            // Hides the banner image that the non-flipping intro shows, so the pickup page is
            // visible.
            GetComponentFromName<RawImage>("@PicUpBanner").gameObject.SetActive(false);
            NowPageNo -= 1;
            SetTexture();
            ChangeToggle(false);
            anim.Play(AnimName[2]);
        }
    }

    /// <summary>
    /// 右リスターボタン押したとき
    /// </summary>
    public void RightSlideButton_OnClick(){

        if(!IsSlide){
            return;
        }
        SEManager.Play("se105");

        GetComponentFromName<RectTransform>("@SkillNameBg").gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@CharNameBg").gameObject.SetActive(false);
        if(NextIsFirstBanner()){
            Init();
        }else{
            StopAllAnimation();

            GetComponentFromName<RawImage>("@PicUpBanner").gameObject.SetActive(false);
            NowPageNo += 1;
            SetTexture();
            ChangeToggle(false);
            anim.Play(AnimName[2]);
        }
    }

    /// <summary>
    /// ToggleImageの変更
    /// </summary>
    /// <param name="init">If set to <c>true</c> init.</param>
    void ChangeToggle(bool init = false) {
        int id = 0;
        if(!init){
            // Page 0 maps to marker 1, since marker 0 belongs to the banner.
            id = GetListPage() + 1;
        }

        GetComponentFromName<SelectPageMarker>("@SelectPageMarks").ChangeToggle(id);
    }

    void Update() {

        // オートスクロールするタイプは何もしない
        if(autoScrollFlg){
            // With auto-scroll the loop clip plays in full and EndAnimation handles the page step.
            return;
        }

        // opendialog時落ちてくるため念のため
        if(anim == null){
            anim = GetComponent<Animation>();
        }
        if(anim.IsPlaying(AnimName[2])){
            // Stops the loop clip once it passes half its length, leaving the page shown and not
            // moving on.
            if(anim[AnimName[2]].time >= anim[AnimName[2]].length / 2){
                anim.Stop(AnimName[2]);
            }
        }
    }

    public void StopAllAnimation(){
            
        // Stopping a clip does not always end it at once; n is stepped back so the same clip is
        // stopped again until IsPlaying reports false.
        for(int n = 0; n < AnimName.Length; n++){
            
            anim.Stop(AnimName[n]);
            
            if(anim.IsPlaying(AnimName[n])){
                n--;
            }

        }
            
        // Emission module structs act on their particle system, so setting the rate to 0 stops new
        // glitter particles while leaving those already emitted.
        ParticleSystem.EmissionModule ps = GetComponentFromName<ParticleSystem>("EffectBannerGlitter").emission;
        ps.rateOverTime = new ParticleSystem.MinMaxCurve(0.0f);
        ps = GetComponentFromName<ParticleSystem>("EffectCardGlitter").emission;
        ps.rateOverTime = new ParticleSystem.MinMaxCurve(0.0f);
    }


    /// <summary>
    /// 詳細情報ボタン
    /// </summary>
    public void DetailButton_OnClick(){
        
        // With auto-scroll the details open only while a pickup page's loop clip plays; without it
        // the check passes at once.
        if(!IsPlayingLoopAnim() && autoScrollFlg){
            return;
        }

        // The banner page (index ListCount) has no pickup to show details for.
        if(GetListPage() >= ListCount){
            return;
        }

        SEManager.Play("se101");

        if(PicUpItem == null && 0 < PicUpEnergy.Count){
            HERO.Net.Master.MstEnergy.Energy nowEnergy 
                = HERO.Net.Master.MasterDataManager.Master.m_energy.GetLastEvoDataFromCN(PicUpEnergy[GetListPage()].energy_cn);
            HERO.EnergyData energyData_max = new HERO.EnergyData(nowEnergy.energy_cn, 1,1);
            PopupEnergyDetail dialog
                = PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail");
            // Builds an EnergyData just to read MaxLevel, then opens the detail popup at that
            // level.
            dialog.Init(new HERO.EnergyData(nowEnergy.energy_cn,(int)energyData_max.MaxLevel,1));
        }else if(PicUpEnergy == null && 0 < PicUpItem.Count) {
            HERO.Net.Master.MstItem.Item nowItem
                = PicUpItem[GetListPage()];

            // Item details are built from the item's effect_cn as model data, in a popup created
            // from a prefab instead of through PopupManager.
            GameObject dialogObj = Instantiate(GetObject("PopupCharacterDetail") as GameObject,null);
            PopupCharacterDetail characterDetail = dialogObj.GetComponent<PopupCharacterDetail>() as PopupCharacterDetail;
            characterDetail.Init(new HERO.ModelData(nowItem.effect_cn,1));
        }
    }


    /// <summary>
    /// 素材ガシャの各テクスチャ格納用クラス
    /// </summary>
    public class PicTextures{
        public Texture picUpBackGround;
        public Texture picUpImage;
        public Texture picUpFrame;
    }

    /// <summary>
    /// 画像読み込み
    /// </summary>
    /// <param name="path">Path.</param>
    IEnumerator LoadPicupImage(string path){
        bool LoadEnd = false;

        // The callback may run on a later frame; the loop below yields once per frame until it
        // sets LoadEnd.
        AssetBundleManager.GetAssetAsync<Object>(path, (asset, error) =>
        {
            // Unity's == reports true for a destroyed component, so a late callback after the
            // object is destroyed leaves all fields untouched.
            if (this == null)
            {
                return;
            }

            if (error)
            {
                Debug.LogError(path);
                // On failure the caller receives null in tmpTexture and carries on; no error is
                // raised to it.
                tmpTexture = null;
                LoadEnd = true;
                return;
            }
            Debug.Log(path);

            // An asset that is not a Texture also gives null here.
            tmpTexture = asset as Texture;
            LoadEnd = true;
        });

        while (!LoadEnd)
        {
            yield return null;
        }
    }
}
