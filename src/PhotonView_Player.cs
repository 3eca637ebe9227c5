/*
 * Keeps the shared per-player sync records for a multiplayer room, keyed by an int ID, behind
 * static members that route through the instance set in Awake. Records are matched to Photon
 * players by NickName, which holds the user ID. Joining runs through Send_JoinPlayer: every client
 * rebroadcasts the data it owns, and the master client registers the newcomer and sends its record
 * to the others, after which Recv_PlayerData keeps the copies in step. The Is… checks and the two
 * coroutines poll these records to hold all players at a common point. The master client also
 * assigns each new player a free P slot in the room properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotonView_Player : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Awake. PlayerID, PhotonView, PlayerList and the coroutine starters return a default
    /// or do nothing while it is null.
    /// </summary>
    public static PhotonView_Player m_instance = null;

    /// <summary>
    /// This client's own key in the record dictionary; OwnerPlayerData looks it up.
    /// </summary>
    int m_playerID;

    PhotonView m_photonView;

    Dictionary<int, SyncData_Player> m_playerList;

    public static int PlayerID
    {
        get
        {
            if (m_instance == null)
            {
                return 0;
            }
            return m_instance.m_playerID;
        }
        set
        {
            if ( m_instance == null)
            {
                return;
            }
            m_instance.m_playerID = value;
        }
    }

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

    public static SyncData_Player OwnerPlayerData
    {
        get
        {
            return GetPlayerDataFromID(PlayerID);
        }
    }

    public static SyncData_Player GetPlayerDataFromID(int key)
    {
        if (!PlayerList.ContainsKey(key))
        {
            return null;
        }
        return PlayerList[key];
    }
    /// <summary>
    /// Linear scan over all records; returns null when no UserID matches.
    /// </summary>
    public static SyncData_Player GetPlayerDataFromUserID(string key)
    {
        foreach (var data in PlayerList.Values)
        {
            if (data.UserID != key)
                continue;
            return data;
        }
        return null;
    }
    public static SyncData_Player GetPlayerDataFromRoomIndex(int roomIndex)
    {
        foreach (var data in PlayerList.Values)
        {
            if (data.RoomIndex != roomIndex)
                continue;
            return data;
        }
        return null;
    }
    public static Coroutine WaitForSyncFlag(string syncKey)
    {
        if (m_instance == null)
        {
            return null;
        }
        return m_instance.StartCoroutine("IEWaitForSyncFlag", syncKey);
    }

    /// <summary>
    /// Waits while any connected player that has a record and is not leaving still has syncKey set,
    /// and ends once none does. Players without a record are not waited for.
    /// </summary>
    IEnumerator IEWaitForSyncFlag(string syncKey)
    {
        while (true)
        {
            bool bWait = false;
            foreach (var player in PhotonNetwork.playerList)
            {
                SyncData_Player playerData = GetPlayerDataFromUserID(player.NickName);
                if (playerData == null)
                    continue;
                if (playerData.IsLeaving)
                    continue;
                if (!playerData.GetSyncFlag(syncKey))
                    continue;
                bWait = true;
            }

            if (!bWait)
                break;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// True once every Photon player in the room has a record, found by NickName.
    /// </summary>
    public static bool IsAllPlayerSetReady()
    {
        foreach (var obj in PhotonNetwork.playerList)
        {
            SyncData_Player data = GetPlayerDataFromUserID(obj.NickName);
            if (data == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Leaving players are skipped. Any other player without a record, or not yet entering the
    /// room, gives false.
    /// </summary>
    public static bool IsSyncEnteringRoom()
    {
        foreach (var obj in PhotonNetwork.playerList)
        {
            SyncData_Player data = GetPlayerDataFromUserID(obj.NickName);
            if (data == null)
                return false;
            if (data.IsLeaving)
                continue;
            if (!data.IsEnteringRoom)
                return false;
        }
        return true;
    }
    public static bool IsSyncComandLine(int line)
    {
        foreach (var obj in PhotonNetwork.playerList)
        {
            Debug.Log("***NickName:" + obj.NickName);
            SyncData_Player data = GetPlayerDataFromUserID(obj.NickName);
            if (data == null)
            {
                Debug.Log("***PlayerData Null");
                return false;
            }
            if (data.IsLeaving)
                continue;
            if (data.CommandLine < line)
            {
                Debug.Log(string.Format("***CommandLine{0}/{1}", data.CommandLine , line));
                return false;
            }
        }
        Debug.Log("***IsSyncComandLine OK");
        return true;
    }
    /// <summary>
    /// Sets this client's own SyncState locally first, then requires every player's record to carry
    /// the same value, using the first player's value as the reference. Leaving players are still
    /// counted.
    /// </summary>
    public static bool IsAllPlayerSyncState(int state)
    {
        if (OwnerPlayerData == null)
            return false;
        OwnerPlayerData.SyncState = state;

        int syncState = -1;
        foreach (var obj in PhotonNetwork.playerList)
        {
            SyncData_Player data = GetPlayerDataFromUserID(obj.NickName);
            if (data == null)
                return false;
            if (syncState == -1)
            {
                syncState = data.SyncState;
            }
            else if (syncState != data.SyncState)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same check without changing the local state.
    /// </summary>
    public static bool IsAllPlayerSyncState()
    {
        int syncState = -1;
        foreach (var obj in PhotonNetwork.playerList)
        {
            SyncData_Player data = GetPlayerDataFromUserID(obj.NickName);
            if (data == null)
                return false;
            if (syncState == -1)
            {
                syncState = data.SyncState;
            }
            else if (syncState != data.SyncState)
            {
                return false;
            }
        }
        return true;
    }


    public static Coroutine AllPlayerSyncPoint()
    {
        if (m_instance == null)
        {
            return null;
        }
        return m_instance.StartCoroutine("IEAllPlayerSyncPoint");
    }

    /// <summary>
    /// Waits for this client's record, broadcasts SyncPoint + 1 with a buffered RPC, then waits
    /// until every player has a record at or past that value. With the own SyncPoint at 2, the
    /// target is 3, and the coroutine ends once each player's SyncPoint is 3 or more.
    /// </summary>
    IEnumerator IEAllPlayerSyncPoint()
    {
        while (OwnerPlayerData == null)
        {
            yield return null;
        }

        int syncPoint = OwnerPlayerData.SyncPoint+1;
        Send_SyncPoint(OwnerPlayerData.SyncID, syncPoint);
        while (true)
        {
            bool bWait = false;
            foreach (var player in PhotonNetwork.playerList)
            {
                SyncData_Player playerData = GetPlayerDataFromUserID(player.NickName);
                if (playerData == null)
                {
                    bWait = true;
                    break;
                }
                if (syncPoint > playerData.SyncPoint)
                {
                    bWait = true;
                    break;
                }
            }

            if (!bWait)
                break;
            yield return null;
        }
        yield break;
    }

    void Awake()
    {
        m_instance = this;
        m_photonView = this.gameObject.GetComponent<PhotonView>();
    }

    /// <summary>
    /// Replaces the record dictionary, dropping all entries.
    /// </summary>
    public static void Init()
    {
        if (m_instance == null)
        {
            return;
        }

        m_instance.m_playerList = new Dictionary<int, SyncData_Player>();
    }

    /// <summary>
    /// Created lazily on first read; null only when there is no instance.
    /// </summary>
    public static Dictionary<int, SyncData_Player> PlayerList
    {
        get
        {
            if (m_instance == null)
            {
                return null;
            }

            if(m_instance.m_playerList == null)
            {
                m_instance.m_playerList = new Dictionary<int, SyncData_Player>();
            }
            return m_instance.m_playerList;
        }
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_playerList = value;
        }
    }

    /// <summary>
    /// Sent to all clients, including this one, through the server, so the sender also runs
    /// Recv_JoinPlayer.
    /// </summary>
    public static void Send_JoinPlayer(int key, Dictionary<string, object> obj)
    {
        Debug.Log("***Send_JoinPlayer:" + key);
        PhotonView.RPC("Recv_JoinPlayer", PhotonTargets.AllViaServer, key, obj);
    }

    /// <summary>
    /// Every client first resends its owned character and player records so the newcomer receives
    /// them. Only the master client continues. For another player's key, it acts only once its own
    /// record is entering the room. It then sends the stage data, stores or updates the newcomer's
    /// record, marks it as entering, and sends it to the others.
    /// </summary>
    [PunRPC]
    public void Recv_JoinPlayer(int key, Dictionary<string, object> obj)
    {
        Debug.Log("***Recv_JoinPlayer:" + key);
        foreach (var list in PhotonView_Character.CharacterList)
        {
            if (!list.Value.IsOwner)
                continue;
            PhotonView_Character.Send_CharacterData(list.Key, list.Value.ToDictionary(false));
        }

        foreach (var list in PlayerList)
        {
            if (!list.Value.IsOwner)
                continue;
            Send_PlayerData(list.Key, list.Value.ToDictionary(false));
        }

        if (!PhotonNetwork.isMasterClient)
            return;

        if (key != PlayerID)
        {
            if (OwnerPlayerData == null)
                return;
            if (!OwnerPlayerData.IsEnteringRoom)
                return;
        }
        PhotonView_Stage.Send_AllData();
        if (!PlayerList.ContainsKey(key))
        {
            PlayerList[key] = new SyncData_Player(obj);
        }
        else
        {
            PlayerList[key].UpdateFromDictionary(obj);
        }
        PlayerList[key].IsEnteringRoom = true;
        Send_PlayerData(PlayerList[key].SyncID, PlayerList[key].ToDictionary(false));
    }

    /// <summary>
    /// Goes to the other clients only; the caller keeps its own copy locally.
    /// </summary>
    public static void Send_PlayerData(int key, Dictionary<string, object> obj)
    {
        PhotonView.RPC("Recv_PlayerData", PhotonTargets.Others, key, obj);
    }

    [PunRPC]
    public void Recv_PlayerData(int key, Dictionary<string, object> obj)
    {
        if (!PlayerList.ContainsKey(key))
        {
            PlayerList[key] = new SyncData_Player(obj);
        }
        else
        {
            PlayerList[key].UpdateFromDictionary(obj);
        }
    }

    /// <summary>
    /// Buffered on the server, so players who join later also receive it; Recv_SyncPoint ignores
    /// keys that have no record.
    /// </summary>
    public static void Send_SyncPoint(int key, int syncPoint)
    {
        PhotonView.RPC("Recv_SyncPoint", PhotonTargets.AllBufferedViaServer, key, syncPoint);
    }

    [PunRPC]
    public void Recv_SyncPoint(int key, int syncPoint)
    {
        if (!PlayerList.ContainsKey(key))
        {
            return;
        }
        PlayerList[key].SyncPoint = syncPoint;
    }

    void Update_Player()
    {
    }

    /// <summary>
    /// Sends only the changed fields (ToDictionary(true)) for records that report pending updates.
    /// </summary>
    public static void SyncData()
    {
        foreach (var player in PlayerList)
        {
            if (!player.Value.IsUpdateSyncData())
                continue;
            Send_PlayerData(player.Key, player.Value.ToDictionary(true));
        }
    }

    /// <summary>
    /// The record is kept and flagged, so the checks that skip leaving players stop waiting for it.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        SyncData_Player data = GetPlayerDataFromUserID(player.NickName);
        if (data == null)
            return;
        data.IsLeaving = true;
    }

    /// <summary>
    /// The master client writes the new player's NickName into the first P slot that is missing or
    /// empty, which lets MatchingScene's JoinRoomWait on that client move on. With all five slots
    /// taken, the player is disconnected.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        for (int i = 1; i <= 5; ++i)
        {
            string key = "P"+i;
            if (!PhotonNetwork.room.CustomProperties.ContainsKey(key))
            {
            }
            else if(!string.IsNullOrEmpty((string)PhotonNetwork.room.CustomProperties[key]))
            {
                continue;
            }
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add(key, player.NickName);
            PhotonNetwork.room.SetCustomProperties(hash, null, false);
            return;
        }
        PhotonNetwork.CloseConnection(player);
    }
}
