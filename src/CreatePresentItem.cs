/*
 * Builds up to ten present rows under the content container, each initialized from its present
 * entry, then reports how many rows were built to the present scene.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using HERO.UI;
using System.Collections.Generic;
using UnityEngine;

public class CreatePresentItem : UIBase
{
    public void Init(List<ResDPresent.Present> Presents)
    {
        int cost = Presents.Count;
        if(cost > 10)
        {
            cost = 10;
        }
        int no;
        for (no = 0; no < cost; no++)
        {
            var obj = InstantiatePrefab(GetComponentFromName<RectTransform>("@PresentContent").gameObject, "@BasePresentItem");
            obj.name = no.ToString();
            obj.GetComponent<PresentItemManager>().Init(Presents[no]);
        }
        // After the loop no equals the capped count: 14 presents give 10 and 3 presents give 3.
        PresentScene.sInstance.CreateEndListCount = no;
    }
}
