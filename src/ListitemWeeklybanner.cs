/*
 * Turns a list of quests into one tappable weekly banner whose image comes from the first quest's
 * number; a tap hands this item, and with it the whole list, to the callback from Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;

public class ListitemWeeklybanner : UIBase
{
    private System.Action<ListitemWeeklybanner> m_onTapThis;
    private List<ResRQuestList.QuestEx> m_questList;

    public List<ResRQuestList.QuestEx> QuestList{ get { return m_questList; } }

    public void Init(List<ResRQuestList.QuestEx> questList, System.Action<ListitemWeeklybanner> onTapThis)
    {
        // A null or empty list returns before anything is stored or wired.
        if (questList == null || questList.Count <= 0) return;
        m_questList = questList;
        m_onTapThis = onTapThis;

        GetComponent<Button>().onClick.AddListener(OnTapThis);

        // The banner stays hidden until its texture is applied; a destroyed row, a load error or a
        // null asset each log an error and leave it hidden.
        gameObject.SetActive(false);
        // Quest number 12, for example, gives "UI/banner/12.png".
        string path = string.Format("UI/banner/{0}.png", questList[0].quest_no);
        // 画像: バナー
        AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
        {
            if (this == null)
            {
                Debug.LogError("this class is null:" + path);
                return;
            }

            if (error)
            {
                Debug.LogError("asset error is true:" + path);
                return;
            }

            if (asset == null)
            {
                Debug.LogError("asset is null:" + path);
                return;
            }

            GetComponent<RawImage>().texture = asset as Texture2D;
            gameObject.SetActive(true);
        }, false);
    }

    private void OnTapThis()
    {
        if (m_onTapThis != null)
        {
            m_onTapThis(this);
        }
    }
}
