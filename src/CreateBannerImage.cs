/*
 * Builds one banner per gasha from a flat list of gasha entries. It sorts a copy of the list by
 * display_order, then groups entries by gasha_cn in the order each number first appears. For each
 * group it creates a BannerImageBase under Contents and passes the group to
 * BannerImageManager.Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using static HERO.Net.HERONetwork;
using HERO.Net.Master;

/// <summary>
/// バナーを作成
/// </summary>
public class CreateBannerImage : UIBase
{
    /// <summary>
    /// バナーイメージを初期化
    /// </summary>
    /// <param name="gashaList">ガシャリスト</param>
    public void Init(List<MstGasha.Gasha> gashaList)
    {
        //表示順のリストを作成
        List<MstGasha.Gasha> dispOrderList = new List<MstGasha.Gasha>(gashaList);

        // The comparison sorts by display_order, lowest first; List.Sort is not stable, so entries
        // with equal display_order may change places.
        dispOrderList.Sort((a, b) =>
        {
            return a.display_order - b.display_order;
        });

        //ガシャを管理している番号を保存しておくハッシュ番号
        HashSet<int> gashaCnSet = new HashSet<int>();
        List<List<MstGasha.Gasha>> gashaDatas = new List<List<MstGasha.Gasha>>();

        foreach (var gasha in dispOrderList)
        {
            if (!gashaCnSet.Contains(gasha.gasha_cn))
            {
                // Each group is taken from the sorted list, so its entries keep display_order
                // order. For example, entries with cn 5 (order 1), cn 7 (order 2) and cn 5 (order
                // 3) give the groups [5, 5] and [7].
                gashaDatas.Add(dispOrderList.FindAll(x => x.gasha_cn == gasha.gasha_cn));
                gashaCnSet.Add(gasha.gasha_cn);
            }
        }

        foreach (var item in gashaDatas)
        {
            if (item.Count <= 0)
                continue;

            var obj = InstantiatePrefab(this.GetComponentFromName<RectTransform>("@Contents", true).gameObject, "@BannerImageBase");
            // Each banner object is named after its group's gasha_cn.
            obj.name = item[0].gasha_cn.ToString();


            obj.GetComponent<BannerImageManager>().Init(item);
        }
    }
}
