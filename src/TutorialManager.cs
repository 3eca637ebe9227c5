/*
 * Runs tutorials as coroutines on one instance reached through static methods. Play runs the
 * coroutine method named "Tutorial_" plus the Tutorial enum name, then runs ReqTutorialSave.
 * ReqTutorialSave reports the clear when it is not already cleared and shows a reward popup when
 * the master data lists one. didEnd fires only after both have finished. Most steps open a tips
 * scene through Tips, while the battle step waits on a flag that other code sets with SetFlag; the
 * static entry points do nothing before Awake has set the instance.
 */
using HERO;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアル管理
/// 簡易チュートリアル（各ダイアログの説明）、一連のイベントが必要なチュートリアルを管理する
/// </summary>
public class TutorialManager : MonoBehaviour {
    static TutorialManager m_instance;
    /// <summary>
    /// Named flags that FlagWait polls; a key that was never set reads as false.
    /// </summary>
    Dictionary<string, bool> m_flagList;

    #region クリアしてなくても呼ばれなくても良いチュートリアル

    IEnumerator Tutorial_AgentQuest() { yield return StartCoroutine( Tips( "AgentQuest")); }
    IEnumerator Tutorial_AttributeChange() { yield return StartCoroutine(Tips("AttributeChange")); }
    IEnumerator Tutorial_Battle() {
        // Waits until something calls SetFlag("StageFinish"); FlagWait clears the flag first, so a
        // true left from an earlier battle cannot end the wait at once.
        SceneLoader_Stage.TutorialLoad();

        // バトルが終わるまで待つ
        yield return StartCoroutine(FlagWait("StageFinish"));
    }
    IEnumerator Tutorial_CharacterExchange() { yield return StartCoroutine(Tips("CharacterExchange")); }
    IEnumerator Tutorial_CharacterGet() { yield return StartCoroutine(Tips("CharacterGet")); }
    IEnumerator Tutorial_CharacterList() { yield return StartCoroutine(Tips("CharacterList")); }
    IEnumerator Tutorial_Deck() { yield return StartCoroutine(Tips("Deck")); }
    IEnumerator Tutorial_EnergyEquip() { yield return StartCoroutine(Tips("EnergyEquip")); }
    IEnumerator Tutorial_EnergyEvolution() { yield return StartCoroutine(Tips("EnergyEvolution")); }
    IEnumerator Tutorial_EnergyList() { yield return StartCoroutine(Tips("EnergyList")); }
    IEnumerator Tutorial_EnergyPowerUp() { yield return StartCoroutine(Tips("EnergyPowerUp")); }
    IEnumerator Tutorial_EnergySell() { yield return StartCoroutine(Tips("EnergySell")); }
    IEnumerator Tutorial_EXBattle() { yield return StartCoroutine(Tips("EXBattle")); }
    IEnumerator Tutorial_First() { yield return StartCoroutine(Tips("First")); }
    IEnumerator Tutorial_FreeQuest() { yield return StartCoroutine(Tips("FreeQuest")); }
    IEnumerator Tutorial_GameOver() { yield return StartCoroutine(Tips("GameOver")); }
    IEnumerator Tutorial_Gasha1() { yield return StartCoroutine(Tips("Gasha1")); }
    IEnumerator Tutorial_Gasha2() { yield return StartCoroutine(Tips("Gasha2")); }
    IEnumerator Tutorial_Home() { yield return StartCoroutine(Tips("Home")); }
    IEnumerator Tutorial_LevelMax() { yield return StartCoroutine(Tips("LevelMax")); }
    IEnumerator Tutorial_Mission() { yield return StartCoroutine(Tips("Mission")); }
    IEnumerator Tutorial_Present() { yield return StartCoroutine(Tips("Present")); }
    IEnumerator Tutorial_Ranking() { yield return StartCoroutine(Tips("Ranking")); }
    IEnumerator Tutorial_Relation() { yield return StartCoroutine(Tips("Relation")); }
    IEnumerator Tutorial_Shop() { yield return StartCoroutine(Tips("Shop")); }
    IEnumerator Tutorial_TeamEdit() { yield return StartCoroutine(Tips("TeamEdit")); }
    IEnumerator Tutorial_TeamEditMulti() { yield return StartCoroutine(Tips("TeamEditMulti")); }
    IEnumerator Tutorial_Town() { yield return StartCoroutine(Tips("Town")); }
    /// <summary>
    /// Ends at once, so Play goes straight to saving the clear.
    /// </summary>
    IEnumerator Tutorial_UserName() { yield break; }
    IEnumerator Tutorial_WeeklyQuest() { yield return StartCoroutine(Tips("WeeklyQuest")); }
    IEnumerator Tutorial_XcrisisQuest() { yield return StartCoroutine(Tips("XcrisisQuest")); }
    #endregion

    /// <summary>
    /// チュートリアルをクリア済みかチェックする
    /// </summary>
    /// <param name="tutorial"></param>
    /// <returns></returns>
    static public bool IsClear(Tutorial tutorial) {
        // Cleared state comes from HERONetwork.TutorialInfo; this class keeps no record of its
        // own.
        return HERO.Net.HERONetwork.TutorialInfo.IsClear(tutorial);
    }

    /// <summary>
    /// チュートリアル実行
    /// </summary>
    /// <param name="tutorial">Tutorial</param>
    static public void Play(Tutorial tutorial, Action didEnd = null) {
        if (m_instance == null) { return; }

        // Returns before the tutorial finishes; pass didEnd to learn when the tutorial, the save
        // and any reward popup are done.
        var enumerator = m_instance.IEPlay(tutorial, didEnd);
        m_instance.StartCoroutine(enumerator);
    }

    /// <summary>
    /// チュートリアル実行
    /// </summary>
    /// <param name="tutorial">Tutorial</param>
    IEnumerator IEPlay(Tutorial tutorial, Action didEnd = null) {
        // チュートリアル実行中にゲーム側から『ReqTutorialSave』を投げてしまうと
        // チュートリアルが飛んでしまったりSQL周りの不具合が発生するので対処を入れるまでは、チュートリアルした後に保存を行う
        yield return StartCoroutine("Tutorial_" + tutorial.ToString());
        // String-based StartCoroutine finds a method by name on this component and passes one
        // argument. The call above needs a Tutorial_ method matching each enum member's name
        // exactly, and this one passes the tutorial as that argument.
        yield return StartCoroutine("ReqTutorialSave", tutorial);

        if(didEnd != null) { didEnd(); }
    }

    /// <summary>
    /// チュートリアル説明実行
    /// </summary>
    /// <param name="path">チュートリアル説明ファイル名</param>
    static public Coroutine TipsPlay(string path) {
        if (m_instance == null) { return null; }

        // Returns the Coroutine so a caller can yield on it until the tips scene ends; returns
        // null when there is no instance.
        return m_instance.StartCoroutine( m_instance.Tips(path));
    }

    /// <summary>
    /// チュートリアルデバッグ実行
    /// </summary>
    /// <param name="tutorial">Tutorial</param>
    static public void DebugTutorialPlay(Tutorial tutorial, Action didEnd = null) {
    }

    /// <summary>
    /// チュートリアル実行
    /// </summary>
    /// <param name="tutorial">Tutorial</param>
    IEnumerator _DebugTutorialPlay(Tutorial tutorial, Action didEnd = null) {
        // Runs the tutorial without ReqTutorialSave, so no clear is sent and no reward popup
        // appears.
        yield return StartCoroutine("Tutorial_" + tutorial.ToString());

        if(didEnd != null) { didEnd(); }
    }

    void Awake() {
        // On a duplicate, this new object is destroyed and the existing instance is kept.
        if (m_instance != null) {
            Destroy(gameObject);
            return;
        }
        m_instance = this;

        // Only the first instance creates the table; flags set before Awake are dropped, because
        // SetFlag returns while m_instance is null.
        m_flagList = new Dictionary<string, bool>();
    }

    static public void SetFlag( string key, bool flag = true) {
        if( m_instance == null) { return; }

        m_instance.m_flagList[key] = flag;
    }

    static public bool GetFlag(string key) {
        if( m_instance == null) { return false; }

        if( m_instance.m_flagList.ContainsKey( key) == false) { return false; }

        return m_instance.m_flagList[key];
    }

    /// <summary>
    /// チュートリアル完了したことを通知
    /// </summary>
    /// <param name="tutorial"></param>
    /// <returns></returns>
    IEnumerator ReqTutorialSave(Tutorial tutorial) {
        // クリア済なら完了済みは送らない
        if ( IsClear( tutorial)) {
            yield break;
        }

        var req = new HERO.Net.ReqTutorialSave();
        req.tutorial_no = (int)tutorial;
        req.OnFinishEvent += (bool error) => {
            if (error) { return; }	// エラーは無視する
        };
        // The request is not awaited: the coroutine waits one frame and continues whether or not
        // it succeeded.
        HERO.Net.NetworkManager.ConnectBy(req);

        yield return null;

        // マスター未取得なら以下はスキップする
        if( MasterDataManager.Master.m_tutorial == null) {
            yield break;
        }

        var data = MasterDataManager.Master.m_tutorial.GetDataFromTutorialNo( tutorial);
        // A reward count of zero or less means no popup is shown.
        if( data.num <= 0) { yield break; }

        var SendPopup = Instantiate(Resources.Load(string.Format( "Popup/{0}", "@Received_OnePopUp"))) as GameObject;
        bool IsOK = false;

        var receiveOnePopUp = SendPopup.GetComponent<ReceiveOnePopUp>();
        // The callback sets IsOK, which the loop below checks once per frame.
        receiveOnePopUp.Tutorial_Reward( data, () => { IsOK = true; });

        // 報酬の受取ダイアログを閉じるまでは待機する
        while ( IsOK == false) { yield return null;}
    }

    /// <summary>
    /// フラグを立てるまで待機する
    /// </summary>
    /// <param name="key">キー</param>
    /// <returns></returns>
    IEnumerator FlagWait(string key) {
        SetFlag( key, false);

        // Polls once per frame until SetFlag stores true for this key.
        while ( GetFlag( key) == false) { yield return null; }
    }

    /// <summary>
    /// チュートリアル説明実行
    /// </summary>
    /// <param name="path">チュートリアル説明ファイル名</param>
    IEnumerator Tips( string path) {
        SceneLoader_Tutorial loader = SceneLoader_Tutorial.Load( path);
        // Polls once per frame while loader is not null; if Load returns null, the wait ends at
        // once.
        while( loader != null) { yield return null; }
    }

    IEnumerator WaitTime(float wait_time) {
        // Holds TapBlockManager.IsEnabled true for wait_time seconds, then sets it back to false.
        TapBlockManager.IsEnabled = true;

        yield return new WaitForSeconds( wait_time);

        TapBlockManager.IsEnabled = false;
    }
}
