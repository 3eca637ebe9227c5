/*
 * Holds one player's synchronized state as keyed values in the PhotonSyncData base: identity, room
 * slot, level, rank, character and model numbers, a command line and several status flags. Plain
 * public fields beside them are not routed through SetData. The character sync data is looked up
 * by SyncID and cached on first use, while enablement and ownership are derived from the stored
 * UserID and SyncID.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー同期データ
/// </summary>
public class SyncData_Player : PhotonSyncData
{
//======================================================================
// プロパティ

public int SyncID
{
    get { return GetInt("a0"); }
    set{ SetData("a0", value); }
}

public int SyncState
{
    get { return GetInt("a1"); }
    set{ SetData("a1", value); }
}

public int RoomIndex
{
    get { return GetInt("a2"); }
    set{ SetData("a2", value); }
}

public string Name
{
    get { return GetString("a3"); }
    set{ SetData("a3", value); }
}

public int LV
{
    get { return GetInt("a4"); }
    set{ SetData("a4", value); }
}

public int Rank
{
    get { return GetInt("a5"); }
    set{ SetData("a5", value); }
}

public int CharacterCN
{
    get { return GetInt("a6"); }
    set{ SetData("a6", value); }
}

public int ModelCN
{
    get { return GetInt("a7"); }
    set{ SetData("a7", value); }
}

public int CommandLine
{
    get { return GetInt("a8"); }

    set
	{ 
		// Every assignment is logged with the player's SyncID before it is stored, including
		// assignments that do not change the value.
		Debug.Log(string.Format("***UpdateCommandLine_{0}:{1}", SyncID, value));
		SetData("a8", value); 
	}
}

public bool IsSortie
{
    get { return GetBool("b0"); }
    set{ SetData("b0", value); }
}

public bool IsEntryWait
{
    get { return GetBool("b1"); }
    set{ SetData("b1", value); }
}

public bool IsEnteringRoom
{
    get { return GetBool("b2"); }
    set{ SetData("b2", value); }
}

public string UserID
{
    get { return GetString("b3"); }
    set{ SetData("b3", value); }
}


//======================================================================
// public 変数

// 最終更新ポイント
public int SyncPoint;

// 退室かどうか
public bool IsLeaving;

// キャラクターが入場しているかどうか
public bool IsCharacterEntry;

// マッチングプレイヤーリスト項目
public MatchingPlayerListItem PlayerListItem;

//======================================================================
// property
public SyncData_Character CharacterSync
{
	get {
		if(m_characterSync == null){
			// The result is cached only when it is non-null, so a failed lookup is retried on the
			// next access. A later change to SyncID does not refresh a character that is already
			// cached.
			m_characterSync = PhotonView_Character.GetCharacterDataFromSyncID(SyncID);
		}
		return m_characterSync;
	}
}

// 有効フラグ
public bool IsEnabled
{
	get{
		// A null or empty UserID marks the player as disabled.
		if(string.IsNullOrEmpty(UserID)){
			return false;
		}
		return true;
	}
}

// オーナーフラグ
public bool IsOwner
{
	// Compares against the static PhotonView_Player.PlayerID, so this is true for the entry whose
	// SyncID matches the local player.
	get{ return SyncID == PhotonView_Player.PlayerID; }
}

//======================================================================
// メソッド
public void SetSyncFlag(string key, bool flag=true)
{
	// The key is used as given, so it can also overwrite a typed property's value; for example,
	// passing "b0" changes IsSortie.
	SetData(key, flag);
}

public bool GetSyncFlag(string key)
{
	return GetBool(key);
}

//======================================================================
// コンストラクタ
	
public SyncData_Player(Dictionary<string, object> obj)
{
	UpdateFromDictionary(obj);
}

/// <summary>
/// Only SyncID is assigned here; every other value stays unset until it is assigned.
/// </summary>
public SyncData_Player(int syncID)
{
	SyncID = syncID;
}

//======================================================================
// private 変数

// プレイヤーキャラクター同期データ
SyncData_Character m_characterSync;

}
