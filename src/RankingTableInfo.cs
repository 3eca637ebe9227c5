/*
 * Fills one row of the ranking list from a ranking entry. It looks up its child widgets by name
 * and skips any that are absent, then writes the rank, player name, formatted points, point unit
 * from master data and rounded top percentage into them. The icon texture loads asynchronously,
 * and ranks 1 to 3 switch on a matching medal child. When the row belongs to the local player, a
 * marker is shown and the row background takes the color the caller passes in.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HERO.Net;
using HERO;
using HERO.Net.Master;

public class RankingTableInfo:UIBase {

    public RankingTableInfo() {

    }

    /// <summary>
    /// Called by the table manager once per newly created row. The color is applied only when
    /// mySelf is true, and rankingCN selects the ex battle master entry whose point item supplies
    /// the unit text.
    /// </summary>
    public void SetRankingInfo<T> ( T _rankingInfo, Color color,float _percentage,bool mySelf,int rankingCN) where T: ResRRanking.RankingBase
    {
        var rankingInfo = _rankingInfo;
        var ranking = rankingInfo.ranking.ToString();

        RawImage iconObj = GetComponentFromName<RawImage>("@Icon");
        Text rankingNam =GetComponentFromName<Text>("@RankingNam");
        Text name =GetComponentFromName<Text>("@Name");
        Text point =GetComponentFromName<Text>("@Point");
        Text unit =GetComponentFromName<Text>("@Unit");
        Text top = GetComponentFromName<Text>("@Top");

        var modelCN = rankingInfo.model_cn;

        ///アイコン
        if(iconObj!=null){
            var modelData = new ModelData(modelCN, 1);
            if(modelData!=null){
                // The icon is hidden until the asynchronous load succeeds, so a failed load leaves
                // it hidden rather than showing an old texture.
                iconObj.gameObject.SetActive (false);
                AssetBundleManager.GetAssetAsync(modelData.IconAssetPath,(asset,error)=>{
                    Debug.Log(string.Format("RankingTableInfo.SetRankingInfo : {0} load assetBundle. [{1}][{2}], [{3}]\n{4}", error ? "Failed" : "Success", modelData.IconAssetPath, asset, this, AppUtil.GetFullPathInHierarchy(iconObj.transform)));
                    // MonoBehaviourがなくなることがある。UIBase, UILoader等は注意
                    if(this == null)
                        return;
                    if(error)
                        return;
                    iconObj.gameObject.SetActive (true);
                    iconObj.texture = asset as Texture;
                }, true);
            }
        }

        if(rankingNam!=null){
            rankingNam.text = ranking;
        }

        if(name!=null){
            name.text = rankingInfo.name;
        }

        if(point!=null){
            // The #,0 format groups thousands with no decimals, so 1234567 prints as 1,234,567
            // under a culture using commas.
            point.text = string.Format("{0:#,0}",rankingInfo.ranking_pt);
        }

        if(unit!=null)
        {
            // The unit text keeps its previous value when either the ex battle entry for rankingCN
            // or its point item is not found.
            var exData = MasterDataManager.Master.m_ex_battle.GetDataFromRankingCN(rankingCN);
            MstItem.Item itemData = null;
            if (exData != null)
            {
                itemData = MasterDataManager.Master.m_item.GetDataFromCN(exData.ranking_pt_item_cn);
            }

            if (itemData != null) {
                unit.text = itemData.unit;
            }
        }

        if(top!=null)
        {
            float percetage =RankingManager.RoundRankingPercentage(_percentage);
            var strP = percetage.ToString("0.00");
            // The label's current text is the format template, so its {0} receives the percentage
            // with two decimals, e.g. a rounded 3.5 prints as 3.50; the template is replaced by
            // the result.
            top.text = string.Format(top.text, strP);
        }

        Transform rankingIcon = GetComponentFromName<Transform> ("RankIcon_set");
        if(rankingIcon!=null){
            switch(rankingInfo.ranking){
                case 1:
                case 2:
                case 3:
                    rankingIcon.gameObject.SetActive (true);

                    // Medal children are named 01, 02 and 03, and only the one equal to the rank
                    // stays active.
                    for(int i=1;i<=3;i++){
                        Transform icons=AppUtil.FindObjectFromName<Transform> (rankingIcon.gameObject,string.Format ("{0:D2}",i));
                        if(icons!=null){
                            if(i==rankingInfo.ranking){
                                icons.gameObject.SetActive(true);
                            }else{
                                icons.gameObject.SetActive(false);
                            }
                        }
                    }

                    break;

                default:
                    rankingIcon.gameObject.SetActive (false);
                    break;
            }
        }

        //自分かどうか判定 trueなら色付け 色はmanagerが渡す
        Image bg = GetComponent<Image> ();
        Transform id = GetComponentFromName<Transform> ("@YouIcon");
        // Nothing changes if the marker or the background is missing; for other players only the
        // marker is hidden and the background color is left as it was.
        if(id != null && bg!=null){
            if(mySelf==true){
                id.gameObject.SetActive (true);
                bg.color = color;
            }else{
                id.gameObject.SetActive (false);
            }
        }
    }

}
