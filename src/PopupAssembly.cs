/*
 * Popup listing ACall help entries, each of which can be closed on its own. Init plays a sound,
 * scrolls to the top and starts a coroutine. The coroutine waits for the opening animation, then
 * wires the close button and creates one list item per entry. Each item reports its closing
 * through CloseItem. The finish callback runs and the popup destroys itself when the close button
 * is tapped or the last item closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using HERO.Net;

public class PopupAssembly : UIBase
{
    #region フィールド・プロパティ /////////////////////////////////
    private string LISTITEM_GRID_NAME = "Grid";

    private int m_helpUserCount = 0;
    #endregion /////////////////////////////////////////////////////

    private System.Action m_didFinishCallBack;

    public void Init(List<ResDAcallHelp.AcallHelp> helpUserDataLists, System.Action didFinishCallBack = null)
    {
        SEManager.Play("se122");
        m_didFinishCallBack = didFinishCallBack;

        this.GetComponentFromName<ScrollRect>("@ScrollView").verticalNormalizedPosition = 1;

        StartCoroutine(AnimEndClose(helpUserDataLists));
    }

    IEnumerator AnimEndClose(List<ResDAcallHelp.AcallHelp> helpUserDataLists)
    {
        // アニメーション終了まで待つ
        Animation animation = this.GetComponentFromName<Animation>("PopupAssembly");
        // The close button gets no listener and no items exist until the start animation stops.
        while (animation.IsPlaying("PopupAssemble_start"))
        {
            yield return null;
        }

        // タップで終了イベント登録
        this.GetComponentFromName<Button>("@BtnClose").onClick.AddListener(
            () =>
            {
                SEManager.Play("se102");
                if (m_didFinishCallBack != null)
                {
                    m_didFinishCallBack();
                }
                GameObject.Destroy(gameObject);
            }
        );

        CreateHelpUserGameObjectList(helpUserDataLists);
    }

    // ACall未通知リスト作成
    private void CreateHelpUserGameObjectList(List<ResDAcallHelp.AcallHelp> helpUserDataLists)
    {
        m_helpUserCount = helpUserDataLists.Count;

        GameObject l_itemGrid = this.GetComponentFromName<RectTransform>(LISTITEM_GRID_NAME).gameObject;
        // Items are created from the last entry to the first. With an empty list no item is made,
        // so only the close button ends the popup.
        for (int i = m_helpUserCount - 1; i >= 0; i--)
        {
            GameObject l_itemObject = this.InstantiatePrefab(l_itemGrid, "listitem_Assembly");

            ListitemAssembly l_itemAssembly = l_itemObject.GetComponent<ListitemAssembly>();
            l_itemAssembly.Init(helpUserDataLists[i], CloseItem);
        }
    }

    // リスト削除
    private void CloseItem()
    {
        // Example: three entries set the count to 3. The third CloseItem brings it to 0, runs the
        // callback and destroys the popup.
        m_helpUserCount--;
        if (m_helpUserCount <= 0)
        {
            if (m_didFinishCallBack != null)
            {
                m_didFinishCallBack();
            }
            GameObject.Destroy(gameObject);
        }
    }
}
