/*
 * Drives online matchmaking as a per-frame state machine in Update: it may first drop an existing
 * Photon connection, then connects, waits for the lobby, and either creates a room or scores the
 * lobby's room list and joins the best candidate. Once the room's P1–P5 properties list this user,
 * it loads the stage. Start reads quest type, quest number and team from the matching scene loader
 * and picks the first state. Photon callbacks write into the same m_state, sending failed joins
 * and drops back to the lobby step, and m_waitTime is a shared 15-second countdown that each wait
 * state checks. SceneLoadError and the stage load both set m_bFinish, which stops Update for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using HERO;
using HERO.Net;

public class MatchingScene : UIBase
{
    enum State
    {
        None,
        Init,
        ConnectStart,
        ConnectWait,
        JoinLobbyStart,
        JoinLobbyWait,
        JoinRoomStart,
        JoinRoomWait,
        StageStart,
        StageWait,

        DisConnectStart,
        DisConnectWait,
    }

    static MatchingScene m_instance = null;

    SceneLoader m_loader = null;

    int m_questType;
    int m_questCN;
    int m_teamNo;

    /// <summary>
    /// Once true, Update does nothing and SceneLoadError shows no further popup; set by the first
    /// error and by StageStart.
    /// </summary>
    bool m_bFinish = false;

    /// <summary>
    /// Stays at its default None when no matching loader is found, so Update then idles.
    /// </summary>
    State m_state;

    /// <summary>
    /// Seconds left for the current wait state. DisConnectStart, ConnectStart, JoinLobbyStart and
    /// JoinRoomStart set it to 15, Update counts it down, and the matching wait state tests it for
    /// &lt;= 0.
    /// </summary>
    float m_waitTime = 0;

    /// <summary>
    /// Rooms already picked by the join search, keyed by room name. When a join fails and the
    /// machine returns to JoinRoomStart, these rooms are skipped so the next-best one is tried.
    /// </summary>
    Dictionary<string, RoomInfo> m_room_list = new Dictionary<string, RoomInfo>();

	static System.Action ReSyncMode = null;

    void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
            return;
        }

        ChangeOfflineMode();
    }

    void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            return;
        }

        ChangeOfflineMode();
    }

    void OnApplicationQuit()
    {
        ChangeOfflineMode();
    }

    /// <summary>
    /// Disconnects only when online and connected. It is called on focus loss, pause and quit, and
    /// when any wait state runs out of time. A disconnect raised here outside the DisConnect states
    /// reaches OnDisconnectedFromPhoton and ends matching with an error.
    /// </summary>
    void ChangeOfflineMode()
    {
        //オフラインモードの場合は何もしない
        if (PhotonNetwork.offlineMode) {
            return;
        }

        //接続していなければ抜ける。
        if (!PhotonNetwork.connected) {
            return;
        }

        PhotonNetwork.Disconnect ();
    }

    /// <summary>
    /// The DisConnect states disconnect on purpose, so drops there are ignored. Any other drop ends
    /// matching with the create or the join error message, chosen by the loader's IsCreateRoom
    /// flag.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        if (m_state == State.DisConnectStart || m_state == State.DisConnectWait)
        {
            return;
        }
        if (m_loader.GetBool("IsCreateRoom"))
        {
            SceneLoadError("部屋を作成出来ませんでした。");
        }
        else
        {
            SceneLoadError("部屋に参加出来ませんでした。");
        }
    }
    void Awake()
    {
        // The loading indicator is enabled for this object's lifetime and turned off again in
        // OnDestroy.
        m_instance = this;
        NowLoadingManager.IsEnabled = true;
    }

    void OnDestroy()
    {
        NowLoadingManager.IsEnabled = false;
    }
    
    IEnumerator Start()
    {
        m_loader = SceneLoader.GetLoader<SceneLoader_Matching>();

        if (m_loader != null)
        {
            m_questType = m_loader.GetInt("QuestType");
            m_questCN = m_loader.GetInt("QuestCN");
            m_teamNo = m_loader.GetInt("TeamNo");
            // An existing connection is dropped first, so that Init can apply its settings and
            // reconnect from scratch.
            if (PhotonNetwork.connectionState == ConnectionState.Connected)
            {
                //切断中
                m_state = State.DisConnectStart;
            }
            else
            {
                m_state = State.Init;
            }
        }

        yield break;
    }

    /// <summary>
    /// Accepts a room unless its S1 flag is present and false; a room without S1 is accepted. The
    /// creator fills S1 from IsSendAssemble_Multi.
    /// </summary>
    bool IsEntryRoom(RoomInfo room)
    {
        if(!room.CustomProperties.ContainsKey("S1"))
        {
        }
        else if(!(bool)room.CustomProperties["S1"])
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// S4 and S5 are the creator's lower and upper rank bounds, where 0 means no bound. For
    /// example, with S4 = 35 and S5 = 0, a user of rank 32 is rejected and a user of rank 40 is
    /// accepted.
    /// </summary>
    bool IsEntryRoomRank(RoomInfo room)
    {
        if(!room.CustomProperties.ContainsKey("S4"))
        {
        }
        else if((int)room.CustomProperties["S4"] != 0 && (int)room.CustomProperties["S4"] > HERONetwork.UserData.Rank)
        {
            return false;
        }
        if(!room.CustomProperties.ContainsKey("S5"))
        {
        }
        else if((int)room.CustomProperties["S5"] != 0 && (int)room.CustomProperties["S5"] < HERONetwork.UserData.Rank)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rooms whose S2 is missing or true accept anyone. Otherwise the room's creator, read from P1,
    /// must appear in this user's cached follow list with status 2 or 3.
    /// </summary>
    bool IsEntryRoomFollower(RoomInfo room)
    {
        if(!room.CustomProperties.ContainsKey("S2"))
        {
            return true;
        }
        if((bool)room.CustomProperties["S2"])
        {
            return true;
        }
        if(!room.CustomProperties.ContainsKey("P1"))
        {
            return false;
        }
        string userID = (string)room.CustomProperties["P1"];
        HERO.Net.ResRFollowList.FollowList data = HERO.Net.NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(userID);
        if(data == null)
        {
            return false;
        }
        if(data.status != 2 && data.status != 3)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// S3 is the bit mask built in JoinRoomStart, and 62 accepts anyone. Otherwise bit 1 &lt;&lt;
    /// Attr of the character at position 1 of this user's team must be set. With S3 = 10 (2 | 8), a
    /// character whose Attr is 3 gives 8 and passes. A room without S3 is rejected.
    /// </summary>
    bool IsEntryRoomAttribute(RoomInfo room)
    {
        if(!room.CustomProperties.ContainsKey("S3"))
        {
            return false;
        }
        int sendAttr = (int)room.CustomProperties["S3"];
        if(sendAttr == 62)
        {
            return true;
        }
        TeamData team = HERONetwork.TeamInfo.GetDataFromTeamNo(m_loader.GetInt("TeamNo"), 2);
        if(team == null)
        {
            return false;
        }
        CharacterData charaData = team.GetCharacterDataFromPosition(1);
        if(charaData == null)
        {
            return false;
        }
        if((sendAttr & (1 << (int)charaData.Attr)) == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scores a candidate room. The creator's follow status adds 20 for status 1, 10 for status 2
    /// and 30 for status 3, and each of P1–P5 that is missing or empty adds 1. A room whose creator
    /// has status 3 and whose P1 and P2 are filled scores 30 + 3 = 33.
    /// </summary>
    int GetEntryRoomScore(RoomInfo room)
    {
        int point = 0;
        if(!room.CustomProperties.ContainsKey("P1"))
        {
        }
        else
        {
            string key = (string)room.CustomProperties["P1"];
            HERO.Net.ResRFollowList.FollowList data1 = HERO.Net.NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(key);
            if(data1 != null)
            {
                if(data1.status == 1)
                {
                    point += 20;
                }
                else if(data1.status == 2)
                {
                    point += 10;
                }
                else if(data1.status == 3)
                {
                    point += 30;
                }
            }
        }
        for(int i = 1; i <= 5; ++i)
        {
            string key = "P"+i;
            if(!room.CustomProperties.ContainsKey(key))
            {
            }
            else if(!string.IsNullOrEmpty((string)room.CustomProperties[key]))
            {
                continue;
            }
            ++point;
        }
        return point;
    }

    void CreateRoom(RoomOptions roomOptions)
    {
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }
	/// <summary>
	/// Set by the lobby's room list update and never cleared; the join search stays in
	/// JoinRoomStart until it is set.
	/// </summary>
	bool m_isReceivedRoomList; //一覧Wait
	void OnReceivedRoomListUpdate()
	{
		m_isReceivedRoomList = true;
	}
    #region PhotonCalback
    /// <summary>
    /// Any create failure ends matching; the message shown still follows IsCreateRoom.
    /// </summary>
    void OnPhotonCreateRoomFailed()
	{
		if (m_loader.GetBool ("IsCreateRoom")) 
		{
			SceneLoadError ("部屋を作成出来ませんでした。");
		} 
		else 
		{
			SceneLoadError ("部屋に参加出来ませんでした。");
		}
	}
	/// <summary>
	/// Join failures, connection limits and drops send the machine back to the lobby step.
	/// JoinLobbyWait then waits for the lobby, and JoinRoomStart searches again, skipping the rooms
	/// in m_room_list.
	/// </summary>
	void OnPhotonJoinRoomFailed() { m_state = State.JoinLobbyStart; } //ルームに入れない。
	void OnPhotonRandomJoinFailed() { m_state = State.JoinLobbyStart; } //ルームに入れない？
	void OnPhotonMaxCccuReached() { m_state = State.JoinLobbyStart; } //最大同時接続ユーザ数
    void OnConnectionFail(DisconnectCause cause) { m_state = State.JoinLobbyStart; }

    void OnFailedToConnectToPhoton(DisconnectCause cause) { m_state = State.JoinLobbyStart; }

    /// <summary>
    /// Leaving a room also restarts the lobby and room search.
    /// </summary>
    void OnLeftRoom() { m_state = State.JoinLobbyStart; }
    #endregion

    /// <summary>
    /// Runs once: the first call shows a system-error popup, disconnects if needed and unloads the
    /// matching loader. The OnDisconnectedFromPhoton call caused by that disconnect comes back here
    /// and returns on m_bFinish.
    /// </summary>
    void SceneLoadError(string error)
    {
        if (m_bFinish)
        {
            return;
        }
        m_bFinish = true;

		PopupManager.Create<PopupOK>("PopupSystemErrorOK")
			.Init(error, () =>
				{
				});
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        SceneLoader.Unload<SceneLoader_Matching>();
    }

    void Update()
    {

        if (m_bFinish)
        {
            return;
        }
        // The countdown may go below zero; the wait states only test for <= 0.
        if (m_waitTime > 0)
        {
            m_waitTime -= Time.deltaTime;
        }

		Debug.Log("***State:"+m_state);
        switch (m_state)
        {
		case State.None:
			break;
        // Disconnects and waits up to 15 seconds for the link to drop before starting over at
        // Init.
        case State.DisConnectStart:
            {
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
                m_waitTime = 15.0f;
                m_state = State.DisConnectWait;
            }
            break;
        case State.DisConnectWait:
            {
                // On timeout the state does not change: ChangeOfflineMode disconnects again, and a
                // later frame moves on to Init once the link is down.
                if (m_waitTime <= 0)
                {
                    ChangeOfflineMode();
                    break;
                }
                if (PhotonNetwork.connected)
                {
                    break;
                }
                m_state = State.Init;
            }
            break;
		case State.Init:
            {
                // These settings are applied before connecting. NickName is the user ID because
                // PhotonView_Player and the room's P slots identify players by NickName.
                PhotonNetwork.QuickResends = 3;
                PhotonNetwork.MaxResendsBeforeDisconnect = 7;
                PhotonNetwork.offlineMode = false;

                PhotonNetwork.autoJoinLobby = true;
                PhotonNetwork.player.NickName = HERONetwork.UserData.UserId;
                PhotonNetwork.isMessageQueueRunning = true;

                m_state = State.ConnectStart;
            }
            break;
        case State.ConnectStart:
            {
				// The client version is passed to Photon here and is also stored as CV in created
				// rooms; the search skips rooms whose CV differs.
				PhotonNetwork.ConnectUsingSettings (ClientDefine.ClientVersion.ToString ());
				m_waitTime = 15.0f;
                m_state = State.ConnectWait;
            }
            break;
		case State.ConnectWait:
			{
				// A timeout disconnects, and OnDisconnectedFromPhoton reports that as an error.
				if (m_waitTime <= 0)
				{
					ChangeOfflineMode();
					break;
				}
				if(!PhotonNetwork.connectedAndReady)
				{
					break;
				}
				m_state = State.JoinLobbyStart;
            }
            break;
        case State.JoinLobbyStart:
            {
                // autoJoinLobby was set in Init, so this step only arms the timer and then waits
                // for insideLobby.
                m_waitTime = 15.0f;
                m_state = State.JoinLobbyWait;
            }
            break;
        case State.JoinLobbyWait:
            {
                if (m_waitTime <= 0)
                {
                    ChangeOfflineMode();
                    break;
                }
                if (!PhotonNetwork.insideLobby)
                {
                    break;
                }
                m_state = State.JoinRoomStart;
            }
            break;
        case State.JoinRoomStart:
            {
                // Builds the S3 mask from the five attribute switches. For example, Power and
                // Speed on gives 2 | 8 = 10, and all five on gives 62, which IsEntryRoomAttribute
                // treats as open to any attribute.
                int sendAttr = 0;
                sendAttr |= (!LocalSaveDataManager.ConfigData.IsSendAttributePower_Multi ? 0 : 2);
                sendAttr |= (!LocalSaveDataManager.ConfigData.IsSendAttributeTechnique_Multi ? 0 : 4);
                sendAttr |= (!LocalSaveDataManager.ConfigData.IsSendAttributeSpeed_Multi ? 0 : 8);
                sendAttr |= (!LocalSaveDataManager.ConfigData.IsSendAttributePeace_Multi ? 0 : 16);
                sendAttr |= (!LocalSaveDataManager.ConfigData.IsSendAttributeChaos_Multi ? 0 : 32);

                // Only these keys are visible to clients browsing the lobby, and they are the ones
                // the join search and the IsEntryRoom checks read.
                var propertiesForLobby = new string[]{
                    "CV",
                    "QC",
                    "TM",
                    "P1","P2","P3","P4","P5",
                    "S1","S2","S3","S4","S5"
                };
                // P1 is the creator and TM is the server time in ticks, used to break score ties.
                // S4 and S5 are the creator's rank plus the configured offsets, with 0 kept to
                // mean no bound.
                var properties = new ExitGames.Client.Photon.Hashtable() {
                    { "CV", ClientDefine.ClientVersion },
                    { "QC", m_loader.GetInt("QuestCN") },
                    { "TM", HERO.Net.NetworkManager.ServerTime.Ticks },
                    { "P1", HERONetwork.UserData.UserId },
                    { "S1", LocalSaveDataManager.ConfigData.IsSendAssemble_Multi },
                    { "S2", LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi },
                    { "S3", sendAttr },
                    { "S4", LocalSaveDataManager.ConfigData.SendRankMin_Multi == 0 ? 0 : HERONetwork.UserData.Rank + LocalSaveDataManager.ConfigData.SendRankMin_Multi },
                    { "S5", LocalSaveDataManager.ConfigData.SendRankMax_Multi == 0 ? 0 : HERONetwork.UserData.Rank + LocalSaveDataManager.ConfigData.SendRankMax_Multi },
                };

                var roomOptions = new RoomOptions();
                // Up to five players, matching the P1–P5 slots. The room starts with IsOpen false,
                // and the search below only considers open rooms.
                roomOptions.MaxPlayers = 5;
                roomOptions.IsOpen = false;
                roomOptions.CustomRoomPropertiesForLobby = propertiesForLobby;
                roomOptions.CustomRoomProperties = properties;

                //部屋作成の場合は
                if (m_loader.GetBool("IsCreateRoom"))
                {
                    CreateRoom(roomOptions);
                }
                else
                {
                    // Without a room list the state is left unchanged and retried next frame. No
                    // timeout applies here, since m_waitTime is only checked in the wait states.
                    if (!m_isReceivedRoomList) // ルームリストが届いたら探しに行く
                    {
                        break;
                    }

                    int point = 0;
                    RoomInfo selectedRoom = null;
                    // Filters each room in turn: it must be open, not tried before, and match CV
                    // and QC (a missing QC passes). It must also pass the IsEntryRoom checks, have
                    // a free P slot, and not already list this user. The highest score wins.
                    foreach (RoomInfo info in PhotonNetwork.GetRoomList())
                    {
                        if (!info.IsOpen)
                        {
                            continue;
                        }
                        if (m_room_list.ContainsKey(info.Name))
                        {
                            continue;
                        }
                        if (!info.CustomProperties.ContainsKey("CV"))
                            continue;
                        if ((int)info.CustomProperties["CV"] != ClientDefine.ClientVersion)
                            continue;
                        if (!info.CustomProperties.ContainsKey("QC"))
                        {
                        }
                        else if ((int)info.CustomProperties["QC"] != m_loader.GetInt("QuestCN"))
                        {
                            continue;
                        }

                        if (!IsEntryRoom(info))
                        {
                            continue;
                        }
                        if (!IsEntryRoomRank(info))
                        {
                            continue;
                        }
                        if (!IsEntryRoomFollower(info))
                        {
                            continue;
                        }
                        if (!IsEntryRoomAttribute(info))
                        {
                            continue;
                        }

                        // bFind marks this user as already in a slot; bFirst marks at least one
                        // missing or empty slot.
                        bool bFind = false;
                        bool bFirst = false;
                        for (int i = 1; i <= 5; ++i)
                        {
                            string key = "P" + i;
                            if (!info.CustomProperties.ContainsKey(key))
                            {
                                bFirst = true;
                                continue;
                            }
                            if (string.IsNullOrEmpty((string)info.CustomProperties[key]))
                            {
                                bFirst = true;
                                continue;
                            }
                            if (string.Compare((string)info.CustomProperties[key], HERONetwork.UserData.UserId) != 0)
                                continue;
                            bFind = true;
                            break;
                        }
                        if (bFind)
                            continue;
                        if (!bFirst)
                            continue;

                        int required = GetEntryRoomScore(info);
                        // A higher score replaces the current pick. On a tie, both rooms need TM,
                        // and the room with the smaller or equal TM, the one created earlier,
                        // wins. For two rooms scoring 33 with TM 500 and 400, the room with 400 is
                        // kept.
                        if (selectedRoom != null)
                        {
                            if (required < point)
                                continue;
                            if (required == point)
                            {
                                if (!info.CustomProperties.ContainsKey("TM"))
                                    continue;
                                if (!selectedRoom.CustomProperties.ContainsKey("TM"))
                                    continue;
                                if ((long)selectedRoom.CustomProperties["TM"] < (long)info.CustomProperties["TM"])
                                    continue;
                            }
                        }

                        selectedRoom = info;
                        point = required;
                    }
                    if (selectedRoom == null)
                    {
                        SceneLoadError("参加可能な部屋が見つかりませんでした。");
                        break;
                    }

                    // Recorded before joining, so that a failed join does not pick this room
                    // again.
                    m_room_list[selectedRoom.Name] = selectedRoom;
                    PhotonNetwork.JoinRoom(selectedRoom.Name);
                }
                // Both branches then wait for room entry.
                m_waitTime = 15.0f;
                m_state = State.JoinRoomWait;
            }
            break;

        // Waits until a P slot in the room's properties holds this user's ID. The creator is in P1
        // from creation, and a joiner is written in by the master client's
        // OnPhotonPlayerConnected.
        case State.JoinRoomWait:
            {
                if (m_waitTime <= 0)
                {
					ChangeOfflineMode();
                    break;
                }
				if(!PhotonNetwork.inRoom)
				{
                    break;
				}
				if (PhotonNetwork.room == null)
				{
                    break;
				}
				if (PhotonNetwork.room.CustomProperties == null)
				{
                    break;
				}

                bool bWait = false;
                for (int i = 1; i <= 5; ++i)
                {
                    string key = "P" + i;
                    if (!PhotonNetwork.room.CustomProperties.ContainsKey(key))
                        continue;
                    if (string.IsNullOrEmpty((string)PhotonNetwork.room.CustomProperties[key]))
                        continue;
                    if (string.Compare((string)PhotonNetwork.room.CustomProperties[key], HERONetwork.UserData.UserId) != 0)
                        continue;
                    bWait = true;
                    break;
                }
                if (!bWait)
                    break;

                m_state = State.StageStart;
            }
            break;
        case State.StageStart:
            {
                // Finishing first stops Update, so StageWait is never processed. entryType is 0
                // for a created room and 1 for a joined one.
                m_bFinish = true;
                int questType = m_questType;
                int questCN = m_questCN;
                int teamNo = m_teamNo;
                int entryType;
                if (m_loader.GetBool("IsCreateRoom"))
                {
                    entryType = 0;
                }
                else
                {
                    entryType = 1;
                }
                SceneLoader_Stage.Load(questType, questCN, teamNo, entryType);
                m_state = State.StageWait;
            }
            break;
        case State.StageWait:
            break;
        }
    }
}
