/*
 * Runs the battle HUD for wave count, enemy count, Plus Ultra chain gauge, Plus Ultra cut-in and
 * allied player status items. The first instance registers itself as a static singleton, and the
 * static setters do nothing when no instance exists. Cut-ins run as coroutines that take turns
 * through m_plusUltraCutinLock, so only one plays at a time. Update polls the synced character
 * list every frame and creates one status item per qualifying ally, keyed by SyncID in
 * m_stageMultiPlayerList.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ウェーブ数、敵の数を表示するクラス.
/// </summary>
public class StageInfo : UIBase
{
	/// <summary>
	/// This is set only by the first instance; later instances remove their own component in Awake.
	/// </summary>
	private static StageInfo m_instance;

    /// <summary>
    /// プラスウルトラの吹き出し演出.
    /// </summary>
    private UIBase m_plusUltraCutin;

    /// <summary>
    /// プラルトラカットインのロック.
    /// </summary>
    private bool m_plusUltraCutinLock;

    /// <summary>
    /// ステージ情報表示（マルチプレイヤーのステータス情報）
    /// </summary>
    private Dictionary<int, StageMultiPlayerStatus> m_stageMultiPlayerList = new Dictionary<int, StageMultiPlayerStatus>();

    /// <summary>
    /// Disabling the object stops its coroutines, so a cut-in cut short here would leave the lock
    /// set and block every later cut-in; clearing it here prevents that.
    /// </summary>
    private void OnDisable()
    {
        GetComponentFromName<Animation>("PlusUltraCatin").gameObject.SetActive(false);
        m_plusUltraCutinLock = false;
    }

    /// <summary>
    /// Waveを設定する.
    /// </summary>
    /// <param name="now"></param>
	/// <param name="max"></param>
	public static void SetWaveInfo(int now, int max)
	{
		if (m_instance == null)
		{
			return;
		}
		// For now=2 and max=5, the text reads "2 /5", with "/5" smaller and light grey through
		// rich-text tags.
		m_instance.GetComponentFromName<Text>("@WAVE").text = string.Format("{0} <color=#E5E5E5FF><size=20>/{1}</size> </color>", now, max);
	}

    /// <summary>
    /// 敵の情報を設定する.
    /// </summary>
    /// <param name="count">敵の数.</param>
    public static void SetEnemyInfo(int count)
	{
		if (m_instance == null)
		{
			return;
		}
		// The enemy count is shown as a plain integer; Start shows "－" until the first call.
		m_instance.GetComponentFromName<Text>("@Enemy").text = count.ToString();
	}

    /// <summary>
    /// プレイヤーのステータスを設定する.
    /// </summary>
    /// <param name="characterSync"></param>
    public static void AddPlayerStatus(SyncData_Character characterSync)
    {
        // This requires m_instance to be set, since there is no null check. The created item is
        // not entered in m_stageMultiPlayerList.
        GameObject listItem = m_instance.InstantiatePrefab(m_instance.GetComponentFromName<GridLayoutGroup>("MultiPlayerGrid").gameObject, "listitemStageCharaMulti_New");
        StageMultiPlayerStatus stageMultiPlayerStatus = listItem.GetComponent<StageMultiPlayerStatus>();
        stageMultiPlayerStatus.Init(characterSync);
    }

    /// <summary>
    /// プラスウルトラチェインの更新.
    /// </summary>
    public static void UpdatePlusUltra()
    {
        if (m_instance == null)
        {
            return;
        }

        // The gauge is shown only while the room's Plus Ultra flag is on; otherwise the whole
        // chain object is hidden.
        if ((bool)PhotonView_Room.RoomData.IsPlusUltra == false)
        {
            m_instance.GetComponentFromName<Animation>("PlusUltraChain").gameObject.SetActive(false);
        }
        else
        {
            m_instance.GetComponentFromName<Animation>("PlusUltraChain").gameObject.SetActive(true);
            // PlusUltraChainTime is used directly as the fill fraction.
            m_instance.GetComponentFromName<Image>("@PlusUltraGauge").fillAmount = PhotonView_Room.RoomData.PlusUltraChainTime;
            m_instance.GetComponentFromName<Text>("@ChainNumber").text = PhotonView_Room.RoomData.PlusUltraChainCount.ToString();
            // The bonus is shown with one decimal place; for example, 2 shows as "2.0" and 1.5 as
            // "1.5".
            m_instance.GetComponentFromName<Text>("@ChainBonus").text = string.Format("{0:0.0}", PhotonView_Room.RoomData.PlusUltraChainBonus);
        }
    }

    /// <summary>
    /// プラスウルトラチェインを実行する.
    /// </summary>
    public static void PlusUltraChain()
    {
        if (m_instance == null)
        {
            return;
        }

        // Stopping first makes the "up" clip restart from the beginning even if it is already
        // playing.
        m_instance.GetComponentFromName<Animation>("PlusUltraChain").Stop();
        m_instance.GetComponentFromName<Animation>("PlusUltraChain").Play("Stage_PlusUltraChain_up");
    }

    /// <summary>
    /// プラスウルトラの吹き出し演出を実行する.
    /// </summary>
    public static void PlusUltraCutin(SyncData_Character characterSync)
    {
        if (m_instance == null)
        {
            return;
        }

        // Unity cannot start a coroutine on an inactive GameObject, so requests made while the HUD
        // is hidden are dropped.
        if (m_instance.gameObject.activeInHierarchy == false)
        {
            return;
        }

        m_instance.StartCoroutine(m_instance.IEPlusUltraCutin(characterSync));
    }

    /// <summary>
    /// プラスウルトラの吹き出し演出を実行する.
    /// </summary>
    /// <param name="characterSync"></param>
    /// <returns></returns>
    private IEnumerator IEPlusUltraCutin(SyncData_Character characterSync)
    {
        //	順番待ち
        while (m_plusUltraCutinLock == true)
        {
            // Each waiting coroutine polls once per frame. The first one to resume after the lock
            // clears takes it, and the others keep waiting.
            yield return null;
        }

        //	ロック開始
        m_plusUltraCutinLock = true;

        //	プラスウルトラ演出のコントローラ
        if (m_plusUltraCutin == null)
        {
            // The controller is added once and reused, so the UserName lookup is made from the
            // cut-in object.
            m_plusUltraCutin = GetComponentFromName<Animation>("PlusUltraCatin").gameObject.AddComponent<UIBase>();
        }

        //	自分の時の画像表示
        if (characterSync.IsOwner == true)
        {
            // For the local owner the character's Name is shown; for others, the PlayerName.
            m_plusUltraCutin.GetComponentFromName<Text>("@UserName").text = characterSync.Name;

        }
        //	相手の時
        else
        {
            m_plusUltraCutin.GetComponentFromName<Text>("@UserName").text = characterSync.PlayerName;
        }

        //	アイコン表示
        GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(false);
        // The icon is hidden before loading so an earlier cut-in's icon does not show, and it
        // stays hidden if the load fails.
        yield return AssetBundleManager.GetAssetAsync(characterSync.IconAssetPath,
            (UnityEngine.Object asset, bool error) =>
            {
                //	表示されず帰ってきた時のケア
                if (this == null)
                {
                    return;
                }

                //	リソースの読み込みに失敗
                if (error == true)
                {
                    return;
                }

                //	表示
                GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(true);
                GetComponentFromName<RawImage>("@CharaIcon").texture = asset as Texture;
            }
        , false);

        //	表示
        GetComponentFromName<Animation>("PlusUltraCatin").gameObject.SetActive(true);
        // The cut-in object is activated before Play, since an inactive Animation does not play.
        GetComponentFromName<Animation>("PlusUltraCatin").Play("StageUPCutin");

        //	モーションが終了するまで待機
        while (GetComponentFromName<Animation>("PlusUltraCatin").isPlaying)
        {
            // Waits frame by frame until the "StageUPCutin" clip finishes before hiding the cut-in
            // and releasing the lock.
            yield return null;
        }

        //	非表示
        GetComponentFromName<Animation>("PlusUltraCatin").gameObject.SetActive(false);

        //	ロック解除
        m_plusUltraCutinLock = false;

        yield break;
    }

    private void Awake()
	{
		if (m_instance != null)
		{
			// Only this component is destroyed, not its GameObject.
			Destroy(this);
			return;
		}
		m_instance = this;
        // The chain gauge starts hidden until UpdatePlusUltra finds the flag on.
        GetComponentFromName<Animation>("PlusUltraChain").gameObject.SetActive(false);
    }

	// Use this for initialization
	private void Start()
	{
		GetComponentFromName<Text>("@WAVE").text = "－";
		GetComponentFromName<Text>("@Enemy").text = "－";
	}

	// Update is called once per frame
	private void Update()
	{
        //	ステージ上にいるキャラを検索
        foreach(var characterSync in PhotonView_Character.CharacterList.Values)
        {
            // A SyncID that already has an item is skipped, so each qualifying ally gets one item
            // for the life of the HUD; items are never removed here.
            if (m_stageMultiPlayerList.ContainsKey(characterSync.SyncID) == true)
            {
                continue;
            }

            // Only PLAYER_01 team characters that have finished entry are listed.
            if (characterSync.Team != STAGE.TEAM.PLAYER_01)
            {
                continue;
            }

            if (characterSync.IsEntryWait == true)
            {
                continue;
            }

            // The leader and both sidekicks are excluded.
            if (characterSync.SyncID == PhotonView_Character.CharacterSyncID_Leader)
            {
                continue;
            }

            if (characterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick01)
            {
                continue;
            }

            if (characterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick02)
            {
                continue;
            }

            // A character without a StageCharacter is not recorded, so it is checked again on
            // later frames until one exists.
            if (characterSync.StageCharacter == null)
            {
                continue;
            }

            
            GameObject listItem = m_instance.InstantiatePrefab(m_instance.GetComponentFromName<GridLayoutGroup>("MultiPlayerGrid").gameObject, "listitemStageCharaMulti_New");
            StageMultiPlayerStatus stageMultiPlayerStatus = listItem.GetComponent<StageMultiPlayerStatus>();
            stageMultiPlayerStatus.Init(characterSync);
            m_stageMultiPlayerList[characterSync.SyncID] = stageMultiPlayerStatus ;
        }
    }
}
