/*
 * Drives the ranking table scene. On Start it reads the ranking CN passed by the scene loader and
 * the cached ranking response. It then shows the around-me list, or the top-ranker list with its
 * tab switched on when the around list is empty. Each tab builds rows in a coroutine that rebuilds
 * the scroll content only when the array type differs from the last one shown. That coroutine
 * fills each row through RankingTableInfo, starts a follow-button watcher per row and finally
 * scrolls to the player's own row, while following runs two API calls with taps blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HERO.Net;
using HERO;
using HERO.UI;
using System;

public class RankingTableManager:UIBase {

    private ResRRanking r_ranking;
    private ResRRanking.RankingSelf rankingSelf;
    private ResRRanking.RankingAround[] rankingAroundInfo;
    private ResRRanking.RankingTopRanker[] rankingTopRankerInfo;

    /// <summary>
    /// Last array shown; its runtime type is what decides whether a tab change requires rebuilding
    /// the rows.
    /// </summary>
    private ResRRanking.RankingBase[] beforeTable;

    private RankingTableInfo rankingTableInfo;
    private Color myColor = new Color();

    /// <summary>
    /// Per-row scratch value, overwritten before each row is filled.
    /// </summary>
    private float percetage;
    private bool isChangedTab;

    /// <summary>
    /// Height of the last instantiated row, used by the scroll position math; it stays 0 until a
    /// row has been created.
    /// </summary>
    private float nodeHeight;
    private ScrollRect scrollRect;
    /// <summary>
    /// Player's rank from the cached response, compared against each row's rank to mark and scroll
    /// to the player's row.
    /// </summary>
    private int currentMyRanking;

    private int m_currentRankingCN;

    /// <summary>
    /// Sound for the next table build: Init sets se101 so the first build plays it, then it is
    /// emptied and later builds fall back to se105.
    /// </summary>
    private string tapSEName = string.Empty;

    public RankingTableManager() {

    }

    // Use this for initialization
    void Start () {
        // Init runs before PushButton, so switching the top tab on inside Init fires no listener
        // and the table is built only once at start.
        Init ();
        PushButton ();
    }

    private void Init(){

        //外部シーンから渡される値
        var loader = SceneLoader.GetLoader<SceneLoader_RankingTable>();
        // Kept for each row to pick the master data that supplies the point unit.
        m_currentRankingCN = loader.GetInt(SceneLoader_RankingTable.sceneFlag_RankingCN);

        r_ranking = NetworkManager.ResponseCache.r_ranking;

        if(r_ranking!=null){
            rankingSelf = r_ranking.GetRankingMyInfo ();
            rankingAroundInfo = r_ranking.GetAroundRankingInfo ();
            rankingTopRankerInfo = r_ranking.GetTopRankerRankingInfo ();
        }

        if(rankingSelf!=null){
            currentMyRanking = rankingSelf.ranking;
        }
        tapSEName = "se101";

        // Rows are built under this scroll view's content; when it is absent both build coroutines
        // stop immediately.
        scrollRect = GetComponentFromName<ScrollRect> ("Scroll View");

        //序盤は一律でAround
        if(rankingAroundInfo.Length>0){
            //周辺ランキング
            OnTapAroundRanking();
        }else{
            //上位5000ランキング
            OnTapTopRanking();
            Toggle topRkingToggle = GetComponentFromName<Toggle>("TopRankerRankingButton");
            if(topRkingToggle!=null){
                topRkingToggle.isOn =true;
            }
        }
    }

    //すべてのボタンをここで設定
    void PushButton(){
        //閉じるボタン
        RankingClose close = GetComponentFromName<RankingClose> ("CloseRanking");
        // Closing unloads this ranking scene through the scene loader.
        close.UnLoadScene (()=>{
            SceneLoader.Unload<SceneLoader_RankingTable>();
        });

        //周辺ランキングタブ
        Toggle aroundRankingTab=GetComponentFromName<Toggle>("AroundRankingButton");
        if(aroundRankingTab!=null){
            // Toggles report both on and off; only turning on rebuilds, so one tab switch builds
            // once.
            aroundRankingTab.onValueChanged.AddListener((bool isTap)=>{
                if(isTap){
                    OnTapAroundRanking();
                }
            });
        }

        //上位ランキングタブ
        Toggle topRankingTab = GetComponentFromName<Toggle>("TopRankerRankingButton");
        if(topRankingTab!=null){
            topRankingTab.onValueChanged.AddListener((bool isTap)=>{
                if(isTap){
                    OnTapTopRanking();
                }
            });
        }
    }

    // ランキングテーブルを生成してAPIのデータを格納する ================
    public void OnTapAroundRanking(){
        // Each tab passes its array with its concrete element type, which SetRankingEachTableInfo
        // compares to detect a tab change.
        StartCoroutine(SetRankingEachTableInfo<ResRRanking.RankingAround>(rankingAroundInfo,m_currentRankingCN));
    }

    public void OnTapTopRanking(){
        StartCoroutine(SetRankingEachTableInfo<ResRRanking.RankingTopRanker>(rankingTopRankerInfo,m_currentRankingCN));
    }

    // ランキング表組関数  ========================
    IEnumerator SetScrollViewNormalizePos<T>(T[] rankingTable,int nodeIndex) where T: ResRRanking.RankingBase
    {
        // The scroll view is switched off for one frame and back on before the position is
        // computed from the laid-out rows.
        if(this.scrollRect==null){yield break;}
        this.scrollRect.gameObject.SetActive (false);
        yield return null;
        this.scrollRect.gameObject.SetActive (true);

        //初期位置（上位ランキング）
        this.scrollRect.verticalNormalizedPosition = 0;
        // Only the around list scrolls to the player's row; any other array type shows its top,
        // position 1.
        if(rankingTable.GetType()!=typeof(ResRRanking.RankingAround[])){
            this.scrollRect.verticalNormalizedPosition = 1;
            yield break;
        }

        //各種計算に必要なものを取得
        float spacing = this.scrollRect.content.GetComponent<VerticalLayoutGroup>().spacing;
        int nodeCount = scrollRect.content.transform.childCount;
        float viewSize = (this.scrollRect.transform as RectTransform).rect.height;
        float nodeSize = nodeHeight + spacing;

        //周辺ランキング指定（自分が１位になったとき上位ランキングになる）
        float pos =(nodeSize * nodeIndex)/ (nodeSize*nodeCount-viewSize);
        this.scrollRect.verticalNormalizedPosition = 1-pos;
    }

    IEnumerator SetRankingEachTableInfo<T>(T[] rankingTable,int rankingCN) where T: ResRRanking.RankingBase
    {
        // Stays 0 when the player's rank is not in the array, so the view then scrolls to the
        // first row.
        int nodeIndex = 0;
        if(this.scrollRect==null){yield break;}

        //クリック時のＳＥ
        if(tapSEName.Equals(string.Empty)){
            tapSEName = "se105";
        }
        SEManager.Play(tapSEName);

        //テーブルを生成する
        if( beforeTable!=null)
        {
            // Change is judged by array runtime type, RankingAround[] versus RankingTopRanker[];
            // tapping the same tab again keeps the existing rows and does not refill them.
            isChangedTab = (rankingTable.GetType() != beforeTable.GetType());
        }
        else
        {
            //初回時はnullなのでそのまま一緒か調べるとエラーになる
            isChangedTab = (beforeTable == null);
        }

        if (isChangedTab == true){
            // Unity destroys objects at the end of the frame, so the old rows are gone only after
            // the frame yield in SetScrollViewNormalizePos.
            DestroyChild(this.scrollRect.content.transform);
        }

        Transform noJoin = GetComponentFromName<Transform> ("NotJoined");
        if(rankingTable.Length>0) {
            //ランキング情報が１以上の時はランキング順位を表示
            for(int i=0;i<rankingTable.Length;i++)
            {
                //ランキングの何番目かを検索する
                bool isMyRankingInTable = currentMyRanking == rankingTable[i].ranking;
                if(isMyRankingInTable){
                    nodeIndex = i;
                }

                //テーブルコンテナ以下のオブジェクトを取得（既に生成していたら）
                Transform container = AppUtil.FindObjectFromName<Transform> (scrollRect.content.gameObject,string.Format("item_{0}",i));

                if(isChangedTab == true){
                    //テーブルオブジェクトの生成
                    container = InstantiatePrefab(scrollRect.content.gameObject,"listitem_RankingList").transform;
                    if(container != null){
                        container.name =string.Format("item_{0}",i);
                        // The scroll math treats every row as having this height of the last
                        // created row.
                        nodeHeight = container.GetComponent<RectTransform>().sizeDelta.y;
                        // Holds the component of the row just created, so the fill call below
                        // targets that row.
                        rankingTableInfo = container.GetComponent<RankingTableInfo>();
                    }
                }
                //上位許容パーセントを計算
                percetage = r_ranking.GetRankingPercentage<T>(rankingTable[i]);
                // GetRankingConfig reuses an existing child named RankingConfig, otherwise
                // instantiates one; it is called once per row.
                RankingConfig config = GetRankingConfig();
                if (config != null)
                {
                    myColor = config.GetMyRankingColor();
                }

                if(isChangedTab == true){
                    // One watcher per row keeps the follow button in step with the follow list
                    // until the row is destroyed or the user is followed.
                    StartCoroutine(PushFollowPlay<T>(rankingTable[i],isMyRankingInTable,container.gameObject));

                    if(rankingTableInfo!=null){
                        rankingTableInfo.SetRankingInfo<T>(rankingTable[i],myColor,percetage,isMyRankingInTable,rankingCN);
                    }
                }
            }

            // The NotJoined notice is shown only when the array is empty.
            if (noJoin != null) {
                noJoin.gameObject.SetActive (false);
            }

        }else{
            if (noJoin != null) {
                noJoin.gameObject.SetActive (true);
            }
        }

        //一つ前のランキング情報に代入
        beforeTable = rankingTable;

        //スクロールビューの表示位置を再設定（入れ直したテーブル情報の関係で）
        yield return SetScrollViewNormalizePos<T>(rankingTable, nodeIndex);

        // Cleared so later builds, started by tab taps, play se105.
        tapSEName = string.Empty;
    }

    IEnumerator PushFollowPlay<T> (T rankingTable, bool isSelf, GameObject prefab) where T : ResRRanking.RankingBase
    {
        // Nothing happens for the player's own row or when either follow child is missing from the
        // row.
        bool isFollow = false;
        if(isSelf == false && prefab != null)
        {
            var followBtn = AppUtil.FindObjectFromName<Button> (prefab, "@FriendButton");

            if (followBtn != null)
            {
                var followSprites = AppUtil.FindObjectFromName<Button>(prefab, "@Friend");

                if (followSprites != null)
                {
                    var followStatus = NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(rankingTable.user_id);
                    if (followStatus != null)
                    {
                        // Status values 1 and 3 count as followed; any other value, or no entry in
                        // the follow list, leaves the follow button shown.
                        isFollow = followStatus.status == 1 || followStatus.status == 3;
                    }

                    if (isFollow == false)
                    {
                        followBtn.gameObject.SetActive(true);

                        // The popup message is built from the entry's name when the button is
                        // clicked.
                        followBtn.onClick.AddListener(() =>
                        {
                            string followedMsg = string.Format("{0}さんをフォローしました。", rankingTable.name);
                            // The popup and sound run only when both requests in ExecAPI succeed.
                            StartCoroutine(ExecAPI(rankingTable.user_id, () =>
                            {
                                var popup = PopupManager.Create<PopupOK>("PopupOK");
                                popup.Init(followedMsg);
                                SEManager.Play("se101");
                            }));
                        });
                    }
                    else
                    {
                        followSprites.gameObject.SetActive(true);
                    }

                    // フォローされるまで状態を監視する
                    while (isFollow == false)
                    {
                        // Destroyed Unity objects compare equal to null, so destroying the row,
                        // for example on a tab change, ends this loop.
                        if (prefab == null)
                        {
                            yield break;
                        }

                        // The cached follow list is polled once per frame, so the button swaps to
                        // the followed sprite as soon as the cache reports status 1 or 3.
                        followStatus = NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(rankingTable.user_id);
                        if (followStatus != null)
                        {
                            isFollow = followStatus.status == 1 || followStatus.status == 3;
                            if (isFollow == true)
                            {
                                followBtn.gameObject.SetActive(false);
                                followSprites.gameObject.SetActive(true);
                                yield break;
                            }
                        }

                        yield return null;
                    }
                }
            }
        }
    }

    IEnumerator ExecAPI(string user_id, Action isDone){
        // If the tap block is already on, the call returns without sending anything and isDone
        // never runs.
        if(TapBlockManager.IsEnabled == true){
            yield break;
        }
        // Taps stay blocked and the loading indicator shown until both requests finish, and both
        // are cleared whatever the results.
        TapBlockManager.IsEnabled = true;
        NowLoadingManager.IsEnabled = true;

        bool isError1 = false;

        // フォローAPI実行
        var api = new ReqFollowFollow();
        api.user_id = user_id;
        // The handler only records failure; waiting is done on the network manager's busy flag.
        api.OnFinishEvent += (bool bError) => {  
            isError1 = bError;
        };
        NetworkManager.ConnectBy(api);

        // APIが終わるまでここで処理ストップ
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        bool isError2 = false;
        // 再度、フォローAPIを実行して、フォローリストを更新
        var _api = new ReqFollowInfo();
        // isDone runs only when neither this request nor the follow request reported an error.
        _api.OnFinishEvent += (bool bError) =>
        {
            isError2 = bError;
        };
        NetworkManager.ConnectBy(_api);

        // APIが終わるまでここで処理ストップ
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        NowLoadingManager.IsEnabled = false;
        TapBlockManager.IsEnabled = false;

        if (isError1 == false && isError2 == false)
        {
            isDone();
        }
        else
        {
            yield break;
        }

        yield return null;
    }

    /// <summary>
    /// 子をすべて削除（タブ切り替え時に一回削除する為）
    /// </summary>
    /// <param name="transes">Transes.</param>
    private void DestroyChild(Transform transes){
        // A null transform is ignored; each child GameObject is queued for destruction at the end
        // of the frame.
        if (transes == null) {
            return;
        }
        foreach (Transform trans in transes) {
            Destroy(trans.gameObject);
        }
    }

    public RankingConfig GetRankingConfig()
    {
        var objName = "RankingConfig";
        // An existing child named RankingConfig is returned; otherwise the prefab of that name is
        // instantiated under this object, and null is returned when that yields nothing.
        var config = AppUtil.FindObjectFromName<RankingConfig>(base.gameObject, objName);

        if (config != null)
        {
            return config;
        }

        var trans = base.transform;
        var go = this.InstantiatePrefab(trans.gameObject, objName);
        if (go != null)
        {
            var cfg = go.GetComponent<RankingConfig>();
            return cfg;
        }

        return null;
    }
}
