/*
 * Connects to Photon with the client version, with automatic lobby joining on, and waits in IEInit
 * until the OnJoinedLobby callback sets m_isJoinedLobby. IEProc then loads the RoomList scene.
 * Photon connection failures before the lobby is joined go through OnLobbyConnectFailed, which
 * reports once through SceneLoadError. Room-join failures fall back to CreateRoom, and a create
 * failure also ends in SceneLoadError. The three flags are shared by these callbacks and IEInit.
 */
using System.Collections;

public class SceneLoader_RoomList : SceneLoader
{
    /// <summary>
    /// 部屋が入ったかどうか
    /// </summary>
    private bool m_isJoinedRoom;

    /// <summary>
    /// ロビーに入ったかどうか
    /// </summary>
    private bool m_isJoinedLobby;

    /// <summary>
    /// ロビーに入る前に接続が失敗したかどうか
    /// </summary>
    private bool m_isConnectFailed;

    /// <summary>
    /// acallHelp is accepted but not stored; only quest type, quest CN and team number go into the
    /// data.
    /// </summary>
    public static void Load(int questType, int questCN, int teamNo, int acallHelp = 0)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();

        data["QuestType"] = questType;
        data["QuestCN"] = questCN;
        data["TeamNo"] = teamNo;

        Load<SceneLoader_RoomList>(data);
    }

    public override IEnumerator IEInit()
    {
        //ロビーに入る
        NowLoadingManager.IsEnabled = true;
        // Offline mode is switched off before connecting so the connection goes to the server.
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.ConnectUsingSettings(ClientDefine.ClientVersion.ToString());
        // Waits for the lobby callback; on a connection failure the error popup's OK ends this
        // load through OnLoadError, which stops IEInit and destroys the loader.
        while (!m_isJoinedLobby)
        {
            yield return null;
        }
        // Reached only after the lobby is joined.
        NowLoadingManager.IsEnabled = false;
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("RoomList", true);
    }

    /// <summary>
    /// Photon callback. Setting this flag releases the wait in IEInit.
    /// </summary>
    private void OnJoinedLobby()
    {
        m_isJoinedLobby = true;
    }

    private void OnJoinedRoom()
    {
        m_isJoinedRoom = true;
    }

    /// <summary>
    /// Both connection-failure callbacks take the same path and ignore the cause.
    /// </summary>
    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        OnLobbyConnectFailed();
    }

    private void OnConnectionFail(DisconnectCause cause)
    {
        OnLobbyConnectFailed();
    }

    private void OnLobbyConnectFailed()
    {
        // Failures after the lobby is joined, or after one failure has been reported, are ignored,
        // so at most one error popup comes from this path.
        if (m_isJoinedLobby || m_isConnectFailed)
        {
            return;
        }
        m_isConnectFailed = true;
        SceneLoadError("接続出来ませんでした");
    }

    private void OnPhotonCreateRoomFailed()
    {
        SceneLoadError("部屋を作成出来ませんでした");
    }

    /// <summary>
    /// A failed join, whether by name or at random, falls back to creating a new room.
    /// </summary>
    private void OnPhotonJoinRoomFailed()
    {
        CreateRoom();
    }

    private void OnPhotonRandomJoinFailed()
    {
        CreateRoom();
    }

    private void CreateRoom()
    {
        // roomID is built in the form Quest_ plus the CN, but CreateRoom is passed null as the
        // room name.
        const string roomIDFormat = "Quest_{0}";
        var roomID = string.Format(roomIDFormat, GetInt("QuestCN").ToString());
        // Up to 5 players. QuestCN is both a room property and listed for the lobby, so lobby room
        // lists carry the quest CN.
        RoomOptions option = new RoomOptions()
        {
            MaxPlayers = 5,
            CustomRoomPropertiesForLobby = new string[] { "QuestCN" },
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable()
            {
                {"QuestCN", GetInt("QuestCN")}
            }
        };
        PhotonNetwork.CreateRoom(null, option, TypedLobby.Default);
    }

    /// <summary>
    /// Disconnects first, then shows a popup whose OK runs OnLoadError. The loading indicator is
    /// hidden at once so the popup can be used.
    /// </summary>
    private void SceneLoadError(string error)
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
        var popup = PopupManager.Create<PopupOK>("PopupOK");
        popup.Init(error, () =>
        {
            OnLoadError();
        });
        NowLoadingManager.IsEnabled = false;
    }
}
