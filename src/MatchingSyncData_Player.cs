/*
 * Wraps one player's matching-room data as two keyed values, a sync ID and a name, which are read
 * through the PhotonSyncData base's typed getters and written through SetData, either one by one
 * or all at once from a received dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// マッチングルーム (PhotonPlayerProperty) 同期データ
/// </summary>
public class MatchingSyncData_Player : PhotonSyncData
{
//======================================================================
// プロパティ

public int SyncID
{
    get { return GetInt("a0"); }
    set{ SetData("a0", value); }
}

public string Name
{
    get { return GetString("a1"); }
    set{ SetData("a1", value); }
}

//======================================================================
// コンストラクタ
	
public MatchingSyncData_Player(Dictionary<string, object> obj)
{
	UpdateFromDictionary(obj);
}

public MatchingSyncData_Player()
{
}

}
