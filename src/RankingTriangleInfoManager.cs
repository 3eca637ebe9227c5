/*
 * Draws the player's position on a triangle chart split into ranking classes. SetTriangleInfo,
 * called first from Init, reads the class backgrounds BG01, BG02 and onward. It measures each
 * class band's height from the fill amounts of consecutive backgrounds and stores the band heights
 * and their running start offsets. SetUserArrow then turns the player's top percentage into a
 * vertical offset inside the player's class band and moves the arrow there. These lists are shared
 * state, so the arrow depends on SetTriangleInfo having run.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HERO.Net;
using HERO;
using HERO.Net.Master;

public class RankingTriangleInfoManager:UIBase {

    /// <summary>
    /// Result for one class: the band's start offset, its height per percent, and the percentage at
    /// which the band starts.
    /// </summary>
    class ClassPercentageInfo {
        public float justBeforePosY;
        public float onePercentagePosY;
        public int justBeforePercentage;
    }

    // 現在位置を示す配列
    [SerializeField]
    private GameObject playerArrowObj;
    [SerializeField]
    private RectTransform playerArrowObjParent;

    [SerializeField]
    private RankingManager rankingManager;

    /// <summary>
    /// Each class's band height divided by its percentage span, one value per class.
    /// </summary>
    private List<float> trgLengthOnePercentage; //1%当たりの3角形の要素で伸びる長さ;

    private List<float> triangleClassLengthList; // クラス毎の三角形の長さ
    private List<float> triangleBefoClassLengthList;  // クラス毎の三角形の長さの要素毎に加算する長さ一つ前の高さを足して行く、BGのクラスで使用

    /// ランキング情報を配置
    /// ===================================================
    public RankingTriangleInfoManager()
    {

    }

    //三角形情報と矢印
    public void Init(int ranking,int ranking_count,float rankingPercent,int rankingClass, List<MstRanking.RankingClass> rankingClassList){
        // The arrow calculation reads the band lists filled by this first call.
        SetTriangleInfo (rankingClassList);
        SetUserArrow (ranking,ranking_count,rankingPercent,rankingClass,rankingClassList);
    }

    /// <summary>
    /// 見た目用三角形の壱番目を設定
    /// </summary>
    private void SetTriangleInfo(List<MstRanking.RankingClass> rankingClassList)
    {
        float worldPos = 0;
        float befoWorldPos = 0;

        triangleClassLengthList = new List<float> ();
        triangleBefoClassLengthList = new List<float>();

        string bgName = string.Empty;
        string nextBgName = string.Empty;
        string percentName = "@percent";

        RankingConfig config = rankingManager.GetRankingConfig();

        // Classes are matched to backgrounds by position: entry i uses the BG named with i+1 as
        // two digits.
        for(int i = 0; i < rankingClassList.Count; i++)
        {
            var num = i+1;

            Transform BGTrans = null;
            Transform NextBGTrans = null;

            bgName = string.Format("BG{0:D2}",num);
            BGTrans = GetComponentFromName<Transform>(bgName);

            // The next background is read only while another class follows; for the last class
            // NextBGTrans stays null.
            if(0 < num+1 && num+1 <= rankingClassList.Count){
                nextBgName =  string.Format("BG{0:D2}",num+1);
                NextBGTrans = GetComponentFromName<Transform>(nextBgName);
            }

            if(BGTrans != null){
                var percentage =AppUtil.FindObjectFromName<Text>(BGTrans.gameObject, percentName);
                // Each band's label shows the class's lower value followed by a percent sign.
                percentage.text = string.Format("{0}%", rankingClassList[i].lower);

                //クラス毎に色指定
                var bg = BGTrans.GetComponent<Image>();
                bg.color = config.GetClassColor(num);

                // A band starts at the total of all earlier heights; a class whose BG is missing
                // adds no entry to either list.
                triangleBefoClassLengthList.Add((float)worldPos);

                if(NextBGTrans != null){
                    var nextBg = NextBGTrans.GetComponent<Image>();

                    // Band height is this fill minus the next background's fill, times the arrow
                    // parent's height. Example: height 600 with fills 1.0 and 0.6 gives 600 - 360
                    // = 240.
                    var z1 = (playerArrowObjParent.rect.height) * bg.fillAmount;
                    var z2 = (playerArrowObjParent.rect.height) * nextBg.fillAmount;
                    befoWorldPos = z1 - z2;
                }else{
                    var z1 = (playerArrowObjParent.rect.height) * bg.fillAmount;
                    // The last band runs from its fill down to zero.
                    befoWorldPos = z1;
                }

                worldPos += befoWorldPos;

                // クラス毎の三角形の長さ
                triangleClassLengthList.Add((float)befoWorldPos);
            }
        }
    }

    /// 回答者の矢印を示す位置を配置
    private void SetUserArrow(int ranking,int rankingCount, float rankingPercent, int rankingClass, List<MstRanking.RankingClass> rankingClassList)
    {
        // A rank of 0 or below hides the arrow; a count of 0 or below keeps it shown but leaves it
        // where it was.
        if(ranking <= 0)
        {
            playerArrowObj.SetActive(false);
            return;
        }

        playerArrowObj.SetActive(true);

        //個数かパーセンテージどちらか０以下が来たら設置しない
        if(rankingCount<=0){
            //回答者の矢印表示非表示
            return;
        }

        trgLengthOnePercentage = new List<float> ();

        for (int i = 0; i < rankingClassList.Count; i++)
        {
            // The span is lower minus upper. Example: a class from 10 to 30 with a 240 band gives
            // 240 / 20 = 12 per percent.
            var percentage = rankingClassList[i].lower - rankingClassList[i].upper;
            trgLengthOnePercentage.Add(this.triangleClassLengthList[i]/percentage);
        }

        ClassPercentageInfo info = GetMyClassJustBeforePercentage(rankingClass, rankingPercent,rankingClassList);
        if (info == null)
        {
            return;
        }

        float calcPercent = 0;
        // At or above the maximum percent the offset inside the band stays 0, and the band's end,
        // added in GetMyClassJustBeforePercentage, places the arrow.
        if (rankingPercent < RankingManager.RANKING_MAX_PERCENT)
        {
            calcPercent = rankingPercent - info.justBeforePercentage;
        }

        // 矢印オブジェクト
        RectTransform arrowObjRT = playerArrowObj.GetComponent<RectTransform>();

        // Example: band start 240, 12 per percent, player at 25 in a band starting at 10 gives 12
        // * 15 + 240 = 420. The arrow is then set 420 below its anchor.
        float nowPercentPosY = info.onePercentagePosY * calcPercent + info.justBeforePosY;
        arrowObjRT.anchoredPosition = new Vector2(arrowObjRT.anchoredPosition.x, -nowPercentPosY);
    }

    /// <summary>
    /// 3角形クラス(BG01.BG02.BG03)のexcelから読み込んだ入力値(upper,lower)を
    /// ランキング上位パーセンテージが３角形のどこの要素にあるかを求める
    /// (check_Result内ランキング順位)
    /// (excel:RankingListにあるUpper,Lower等は一切使用しない)
    /// </summary>
    /// <param name="rankingClass">Ranking class.</param>
    /// <param name="rankingParcetage">ランキングパーセント</param>
    ClassPercentageInfo GetMyClassJustBeforePercentage(int rankingClass, float rankingParcetage, List<MstRanking.RankingClass> rankingClassList)
    {
        //0始まりの添え字参照用
        int zeroRankingClass = rankingClass - 1;
        // rankingClass counts from 1. A value outside any of the four lists returns null, and the
        // arrow is left unmoved.
        if(0 > zeroRankingClass || zeroRankingClass >= this.trgLengthOnePercentage.Count) return null;

        if (0 > zeroRankingClass || zeroRankingClass >= this.triangleBefoClassLengthList.Count) return null;

        if (0 > zeroRankingClass || zeroRankingClass >= this.triangleClassLengthList.Count) return null;

        if (0 > zeroRankingClass || zeroRankingClass >= rankingClassList.Count) return null;

        float yPoint = 0;
        float onePer = 0;

        int downPercentNum = 0; // 下のクラス

        //１％あたりの高さ
        onePer = this.trgLengthOnePercentage[zeroRankingClass];
        yPoint = this.triangleBefoClassLengthList[zeroRankingClass];

        //クラス最終かどうか
        if (rankingParcetage >= RankingManager.RANKING_MAX_PERCENT)
        {
            // At the maximum percent the arrow goes to the far end of the class band.
            yPoint += this.triangleClassLengthList[zeroRankingClass];
        }

        // The band's start percentage is the previous class's lower value, or for the first class
        // its own upper value.
        if (0 < zeroRankingClass)
        {
            //下のクラス
            downPercentNum = rankingClassList[zeroRankingClass - 1].lower;
        }
        else
        {
            downPercentNum = rankingClassList[zeroRankingClass].upper;
        }

        ClassPercentageInfo info = new ClassPercentageInfo();
        info.onePercentagePosY = onePer;
        info.justBeforePosY = yPoint;
        info.justBeforePercentage = downPercentNum;
        return info;
    }
}
