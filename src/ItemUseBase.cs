/*
 * Abstract base for item-use confirmation popups. A subclass calls Init with the use count and
 * callbacks, and optionally SetQuestCN, then routes Yes and No taps here. DidTapYes plays a sound,
 * chooses a message by item kind and starts IERecovery. IERecovery blocks taps, shows loading,
 * sends a consume request with the count and quest number, and waits for the network. On success
 * it lowers the item count and shows an OK popup that carries m_didTapYes, then destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using System;

public abstract class ItemUseBase : UIBase
{
    #region プロパティ・フィールド ////////////////////////////////
    private int m_useCount;

    /// <summary>
    /// Zero unless SetQuestCN is called; it is sent with every consume request and is used to find
    /// the dispatched quest for PoliceRadio.
    /// </summary>
    protected int m_questCN = 0;

    // dieUseが最後にコールされる関数
    protected Action m_didTapYes;
    private Action m_didTapNo;
    #endregion /////////////////////////////////////////////////////

    protected void Init(int useCount, Action didTapYes = null, Action didTapNo = null)
    {
        m_useCount = useCount;
        
        m_didTapYes = didTapYes;
        m_didTapNo  = didTapNo;
    }

    protected void SetQuestCN(int questCN)
    {
        m_questCN = questCN;
    }

    protected virtual void DidTapYes(ItemData itemData)
    {
        SEManager.Play("se101");

        // Item kinds not listed here play the sound but start no request.
        switch (itemData.ItemCN)
        {
            // スタミナ回復
            case (int)ItemData.Kind.AP_Level1:
            case (int)ItemData.Kind.AP_Full:
            case (int)ItemData.Kind.AP_Level2:
                StartCoroutine(IERecovery(itemData, "スタミナを回復しました。"));
                break;
            // Xエナジー回復
            case (int)ItemData.Kind.XCrisisItemLimitOne:
                StartCoroutine(IERecovery(itemData, "Xエナジーを回復しました。"));
                break;
            case (int)ItemData.Kind.PoliceRadioLimited:
                StartCoroutine(IERecovery(itemData, "警察無線を使用しました。"));
                break;
            // 派遣を終了
            case (int)ItemData.Kind.PoliceRadio:

                List<ResRQuestList.QuestEx> agentQuestDataList = QuestData.GetRuntimeFreeAgentQuestDataList();
                // Only a running quest of type 21 with the stored quest number counts. When none
                // is found the dispatch has already ended, so no item is consumed.
                ResRQuestList.QuestEx agentQuestData = agentQuestDataList.Find(
                    x => (21 == x.quest_type && x.quest_cn == m_questCN));

                if (agentQuestData != null)
                {
                    StartCoroutine(IERecovery(itemData, "派遣が終了しました。"));
                }
                else
                {
                    // 既に派遣が終了していた場合
                    Destroy(gameObject);
                    // The object is destroyed before the popup is created, and m_didTapYes is
                    // handed to that popup.
                    PopupManager.Create<PopupClose>("PopupClose").Init("終了しています。", m_didTapYes);
                }
                break;
        }
    }

    protected void DidTapNo()
    {
        SEManager.Play("se102");

        //didTapNoを優先させる前提
        //派遣ページでアイテムを使うと、YesNoポップアップは表示の時差が起きる
        //それが同期で返ってくるように、無理矢理呼び出し元を先に評価させる。
        //実施に行う処理例：ポップアップ削除
        if(m_didTapNo != null)
        {
            m_didTapNo();
        }

        Destroy(gameObject);
    }

    protected IEnumerator IERecovery(ItemData itemData, string useMessage)
    {
        // インスタンス状態で動実行されているのであれば処理しない
		if(TapBlockManager.IsEnabled)
		{
			// Returns at once when taps are already blocked, so a second tap while a request is
			// pending sends nothing.
			yield break;
		}

        int itemCN = itemData.ItemCN;

        TapBlockManager.IsEnabled = true;
        // NowLoadingManager.IsEnabled is a counter: this raises it by one and the line after the
        // request lowers it by one.
        NowLoadingManager.IsEnabled = true;

        bool isError = false;
        ReqItemConsume api = new ReqItemConsume(){
            item_cn = itemCN,
            item_params = new ReqItemConsume.ItemParams(){
                num = m_useCount,
                quest_cn = m_questCN,
            },
        };

        // APIコールバック
        api.OnFinishEvent += (bool bError) => {
            isError = bError;
        };

        // The callback above only records the error flag; the loop below polls
        // NetworkManager.IsExec once per frame until the request finishes.
        NetworkManager.ConnectBy(api);

        // ロード中
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        yield return !isError;

        // ロード終了
        TapBlockManager.IsEnabled = false;
        NowLoadingManager.IsEnabled = false;
        
        if (!isError)
        {
            // Changed only after the server reports success. Example: Count 5 with m_useCount 2
            // stores 3.
            itemData.UpdateCount = itemData.Count - m_useCount;

            ItemUseMessege(itemCN, useMessage);
        }

        // Runs whether or not the request failed; a failure shows no popup.
        Destroy(gameObject);
    }

    /// <summary>
    /// Overridable. The base shows one OK popup carrying m_didTapYes for every handled kind and
    /// shows nothing for other kinds.
    /// </summary>
    protected virtual void ItemUseMessege(int itemCN, string useMessage)
    {
        switch (itemCN)
        {
            // スタミナ回復
            case (int)ItemData.Kind.AP_Level1:
            case (int)ItemData.Kind.AP_Full:
            case (int)ItemData.Kind.AP_Level2:
            // Xエナジー回復
            case (int)ItemData.Kind.XCrisisItemLimitOne:
            case (int)ItemData.Kind.PoliceRadioLimited:
            // 派遣を終了
            case (int)ItemData.Kind.PoliceRadio:
                PopupManager.Create<PopupOK>("PopupOK").Init(useMessage, m_didTapYes);
                break;
        }
    }
}
