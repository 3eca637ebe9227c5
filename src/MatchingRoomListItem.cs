using Photon;

/// <summary>
/// マッチングルームリストアイテム.
/// </summary>
public class MatchingRoomListItem : UIBase
{
    /// <summary>
    /// 存在フラグ.
    /// </summary>
    public bool IsExists = false;

    /// <summary>
    /// ルーム情報.
    /// </summary>
    private RoomInfo m_roomInfo;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(RoomInfo roomInfo)
    {
        // Only keeps the Photon room info; IsExists is set from outside.
        m_roomInfo = roomInfo;
    }
}
