/*
 * Holds one shared stage state object and keeps it matched across clients over a PhotonView. It
 * uses the same static-instance pattern as the character roster: Awake stores the instance, Init
 * resets the state, Send_AllData pushes all of it, and SyncData pushes only when the state reports
 * a change. It also relays character entry events through the server to StageEventManager on every
 * client.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// ステージ共通情報
/// </summary>
public class PhotonView_Stage : Photon.MonoBehaviour
{
    //参照元
    public static PhotonView_Stage m_instance = null;

    //PhotonView
    PhotonView m_photonView = null;
    static PhotonView PhotonView
    {
        get
        {
            if (m_instance == null)
            {
                return null;
            }
            return m_instance.m_photonView;
        }
    }

    //----------------

    void Awake()
    {
        m_instance = this;
        m_photonView = gameObject.GetComponent<PhotonView>();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        if (m_instance == null)
        {
            return;
        }
        // Discards any earlier state; ignored before Awake.
        m_instance.m_stage = new SyncData_Stage();
    }

    //----------------

    //ステージ状態
    SyncData_Stage m_stage = null;
    public static SyncData_Stage StageData
    {
        get
        {
            if (m_instance == null)
            {
                return null;
            }
            if (m_instance.m_stage == null)
            {
                m_instance.m_stage = new SyncData_Stage();
            }
            return m_instance.m_stage;
        }
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_stage = value;
        }
    }

    //全データの送信
    public static void Send_AllData()
    {
        Send_StageData(StageData.ToDictionary());
    }

    //ステージ情報
    public static void Send_StageData(Dictionary<string, object> obj)
    {
        PhotonView.RPC("Recv_StageData", PhotonTargets.Others, obj);
    }

    [PunRPC]
    public void Recv_StageData(Dictionary<string, object> obj)
    {
        // Works on the field directly instead of the lazy StageData getter. With no state yet it
        // builds one from the dictionary; otherwise it updates the existing object in place.
        if (m_stage == null)
        {
            m_stage = new SyncData_Stage(obj);
        }
        else
        {
            m_stage.UpdateFromDictionary(obj);
        }
    }

    //ステージイベント　キャラクター登場
    public static void Send_StageEventCharacterEntry(int syncID, Vector3 position, Quaternion rotation)
    {
        // AllViaServer makes the sender run StageEventManager.CharacterEntry as well, after the
        // server relay.
        PhotonView.RPC("Recv_StageEventCharacterEntry", PhotonTargets.AllViaServer, syncID, position, rotation);
    }

    [PunRPC]
    public void Recv_StageEventCharacterEntry(int syncID, Vector3 position, Quaternion rotation)
    {
		StageEventManager.CharacterEntry(syncID, position, rotation);
    }

	//ステージ管理データの同期送信
	public static void SyncData()
    {
        // Sends nothing unless the state reports a change, and then uses the ToDictionary(true)
        // form.
        if (StageData.IsUpdateSyncData())
        {
            Send_StageData(StageData.ToDictionary(true));
        }
    }
}
