/*
 * Builds the gasha scene. Awake turns the gasha ids from the cached network response into master
 * entries. The Start coroutine then either shows a tutorial-only page, or creates a tab icon and
 * banner scroll for each tab that has entries, selects the tab the scene loader asks for, and
 * fades in.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class GashaScene : UIBase {
    /// <summary>
    /// Must match the tutorial id in GashaPageManager; Start reads that entry's price to find which
    /// item to count.
    /// </summary>
    int tutorial_ID = 99999999;
    public enum GashaTab
    {
        Limited,
        Normal,
        Ticket,
        TabMax
    }

    public static GashaScene sInstance { get; private set; }

    public bool init_end { get; private set; }

	List<MstGasha.Gasha> m_gashaList = new List<MstGasha.Gasha>();

    void Awake()
    {
        sInstance = this;

        init_end = false;

        // Ids missing from the master data are logged and skipped, so m_gashaList can be shorter
        // than the response while keeping its order.
        foreach (HERO.Net.ResDGasha.Gasha data in NetworkManager.RecentResponseCache.d_gasha.GashaList)
        {
            var gasha = MasterDataManager.Master.m_gasha.GetDataFromID(data.gasha_id);
            if (gasha == null) {
                Debug.LogError(string.Format("****** マスタにGashaID：{0} が存在しません。", data.gasha_id));
                continue;
            }
            m_gashaList.Add(gasha);
        }

        Debug.Log("GashaData Count  : " + m_gashaList.Count);
    }

    IEnumerator Start()
    {
        if (!TutorialManager.IsClear(Tutorial.Gasha1))
        {
            TutorialManager.Play(Tutorial.Gasha1);
        }
        if (!TutorialManager.IsClear(Tutorial.Gasha2))
        {
            // If the player holds none of the tutorial price item, the second tutorial plays and
            // its end callback ends the dock's gasha tutorial; otherwise a tutorial page replaces
            // the normal setup.
            if (HERONetwork.ItemInfo.GetCountFromCN(MasterDataManager.Master.m_price.GetDataFromCN(MasterDataManager.Master.m_gasha.GetDataFromID(tutorial_ID).price_cn).content_cn) == 0)
            {
                TutorialManager.Play(Tutorial.Gasha2, () =>
                {
                    DockManager.instance.EndGashaTutorial();
                });
            }
            else
            {
                //ガシャページだけ簡易的にチュートリアル版を表示
                GameObject tutorial_object;
                tutorial_object = this.InstantiatePrefab(this.GetComponentFromName<RectTransform>("@GashaPageHierarchy").gameObject, "@GashaPage_Tutorial");
                // Takes the name @GashaPage, which Init_Tutorial looks up for its
                // SlideJudgeManager.
                tutorial_object.name = "@GashaPage";
                tutorial_object.GetComponent<GashaPageManager>().Init_Tutorial();
                BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;

                // Ends the coroutine here, so no tabs are built, init_end stays false and no
                // fade-in runs.
                yield break;
            }
        }
       
        //タブアイコン生成
        foreach (GashaTab tab in Enum.GetValues(typeof(GashaTab))) {

            int tabIndex = (int)tab;
            var gashaList = m_gashaList.FindAll(x => x.tab == tabIndex);
            if (gashaList == null || gashaList.Count <= 0) continue;

            //タブ作成
            CreateTab(gashaList);
        }

        SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Gasha>();
        if (loader != null) {
            var call = loader.GetInt("shop_call");
            // A value of -1 means there is no shop call; otherwise the first banner whose GashaCN
            // matches gets SpecialCall.
            if(call != -1){
                foreach (var banner in this.GetComponentFromName<RectTransform>("@TabBanners").GetComponentsInChildren<BannerImageManager>()) {
                    if (call == banner.GashaCN) {
                        banner.SpecialCall();
                        break;
                    }
                }
            }

            this.GetComponentFromName<ChangeTabManager>("@GashaHomeView").InitTabs(loader.GetInt("tab"));
        }
        else {
            this.GetComponentFromName<ChangeTabManager>("@GashaHomeView").InitTabs(0);

        }

        // Set before the wait and fade, so code that polls init_end sees the tabs ready while the
        // screen is still fading in.
        init_end = true;
        yield return new WaitForSeconds(0.1f);

		BGMManager.Play("1");
		yield return FadeManager.FadeIn();

        BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;
    }

    /// <summary>
    /// Both objects are named from TabIconManager.GashaTab_name using the first entry's tab, so
    /// every entry in the list should share that tab.
    /// </summary>
    private void CreateTab(List<MstGasha.Gasha> gashaList)
    {
        if (gashaList == null || gashaList.Count <= 0) return;

        int tabIndex = gashaList[0].tab;
        //アイコン作成
        var obj = this.InstantiatePrefab(this.GetComponentFromName<RectTransform>("@TabIconContents").gameObject, "@TabIconBase");
        obj.name = TabIconManager.GashaTab_name[tabIndex];
        obj.GetComponent<TabIconManager>().Gasha_Init(tabIndex);

        obj = this.InstantiatePrefab(this.GetComponentFromName<RectTransform>("@TabBanners").gameObject, "@BaseBannerScroll");
        obj.name = TabIconManager.GashaTab_name[tabIndex] + "Contents";
        obj.GetComponent<CreateBannerImage>().Init(gashaList);
        // A value of 1 scrolls the banners to the top.
        obj.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

    }

}
