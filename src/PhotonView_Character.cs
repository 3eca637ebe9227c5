/*
 * Keeps the networked roster of a stage's characters, keyed by sync ID, and carries their state
 * and combat events between clients over one PhotonView. A single scene instance, stored
 * statically in Awake, backs every static accessor, so each one returns null or 0, or does
 * nothing, until that Awake has run. Characters are built locally, players from team data and
 * enemies from a CN and level, and are held in CharacterList. They reach other clients whole
 * through Send_AllData, or through SyncData only when flagged as changed, and receivers add or
 * update their entries. Event RPCs look up the entry by key and pass the call to its
 * StageCharacter, dropping it when the key or the stage object is absent.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// キャラクター共有
/// </summary>
public class PhotonView_Character : Photon.MonoBehaviour
{
    //参照元
    static PhotonView_Character m_instance = null;

    //PhotonView
    PhotonView m_photonView = null;
    /// <summary>
    /// Resolves through the static instance so the static Send_ methods can reach the view; it is
    /// null until Awake has run, so every Send_ call requires Awake first.
    /// </summary>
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
        // The last instance to wake becomes the one all static members use. The PhotonView must
        // sit on the same GameObject, otherwise m_photonView stays null.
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
        // Replaces the roster with an empty dictionary, dropping every entry from before; a call
        // before Awake is ignored.
        m_instance.m_characterList = new Dictionary<int, SyncData_Character>();
    }

	//---------------------------------------------------------------------------------

	//プレイヤーのキャラクター情報
	SyncData_Character m_playerCharacter = null;
	/// <summary>
	/// Holds a reference kept apart from CharacterList and read and written only through this
	/// property; the setter is ignored before Awake.
	/// </summary>
	public static SyncData_Character PlayerCharacter
	{
		get
		{
			if (m_instance == null)
			{
				return null;
			}
			return m_instance.m_playerCharacter;
		}
		set
		{
			if (m_instance == null)
			{
				return;
			}
			m_instance.m_playerCharacter = value;
		}
	}

    //先頭キャラクター
    public static SyncData_Character LeaderCharacter
    {
        // Looks up the entry under this client's own leader ID, so it yields this client's leader
        // and never another player's; null when that entry is absent.
        get
        {
            if (CharacterList == null)
            {
                return null;
            }
            if (!CharacterList.ContainsKey(CharacterSyncID_Leader))
            {
                return null;
            }
            return CharacterList[CharacterSyncID_Leader];
        }
    }

    //サイドキック1キャラクター
    public static SyncData_Character SideKick01Character
    {
        // Same lookup under PlayerID + 0x10000000; null when the first sidekick was never
        // registered.
        get
        {
            if (CharacterList == null)
            {
                return null;
            }
            if (!CharacterList.ContainsKey(CharacterSyncID_SideKick01))
            {
                return null;
            }
            return CharacterList[CharacterSyncID_SideKick01];
        }
    }

    //サイドキック2キャラクター
    public static SyncData_Character SideKick02Character
    {
        // Same lookup under PlayerID + 0x20000000 for the second sidekick.
        get
        {
            if (CharacterList == null)
            {
                return null;
            }
            if (!CharacterList.ContainsKey(CharacterSyncID_SideKick02))
            {
                return null;
            }
            return CharacterList[CharacterSyncID_SideKick02];
        }
    }
    /// <summary>
    /// 同期IDEnemy
    /// </summary>
    static public int CharacterSyncID_Enemy
    {
        // Returns 0 before Awake instead of an enemy ID.
        get
        {
            if (m_instance == null)
            {
                return 0;
            }
            return m_instance.m_enemySyncID;
        }
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_enemySyncID = value;
        }
    }
    /// <summary>
    /// Starts at c_enemyStartID; nothing in this class advances it, so the next enemy ID is
    /// whatever a caller last set.
    /// </summary>
    int m_enemySyncID = c_enemyStartID;

    /// <summary>
    /// 同期IDLeaderのキャラクター
    /// </summary>
    public static int CharacterSyncID_Leader
    {
        get
        {
            // The leader uses the bare player ID; for PlayerID 5 the three team IDs are 5,
            // 0x10000005 and 0x20000005.
            return PhotonView_Player.PlayerID;
        }
    }

    /// <summary>
    /// 同期IDSideKick01のキャラクター
    /// </summary>
    public static int CharacterSyncID_SideKick01
    {
        get
        {
            // The offsets keep the team slots apart only while PlayerID stays below 0x10000000; a
            // larger player ID would run into the next slot's range.
            return PhotonView_Player.PlayerID + c_sideKick01SyncId;
        }
    }

    /// <summary>
    /// 同期IDSideKick02のキャラクター
    /// </summary>
    public static int CharacterSyncID_SideKick02
    {
        get
        {
            return PhotonView_Player.PlayerID + c_sideKick02SyncId;
        }
    }

    /// <summary>
    /// 同期IDリーダーから取得
    /// </summary>
    public static int GetCharacterSyncIDFromTeamIndex(int teamIndex)
    {
        // Maps the index through the TeamPosition enum; any index that is not one of the three
        // listed positions returns 0.
        switch ((TeamPosition)teamIndex)
        {
            case TeamPosition.PositionStart:
                return CharacterSyncID_Leader;

            case TeamPosition.SideKick1:
                return CharacterSyncID_SideKick01;

            case TeamPosition.SideKick2:
                return CharacterSyncID_SideKick02;
        }
        return 0;
    }

    /// <summary>
    /// 同期IDNpc01
    /// </summary>
    public static int CharacterSyncID_Npc01
    {
        get
        {
            // A fixed ID, the same on every client, unlike the player-relative team IDs.
            return c_npc01SyncId;
        }
    }

    /// <summary>
    /// サイドキック1キャラクター　相対ID
    /// </summary>
    const int c_sideKick01SyncId = 0x10000000;

    /// <summary>
    /// サイドキック2キャラクター　相対ID
    /// </summary>
    const int c_sideKick02SyncId = 0x20000000;

    /// <summary>
    /// Npc
    /// </summary>
    const int c_npc01SyncId = 0x30000000;

    /// <summary>
    /// エネミー1キャラクター
    /// </summary>
    const int c_enemyStartID = 0x40000000;


    //----------------

    //キャラクターリスト
    Dictionary<int, SyncData_Character> m_characterList = null;
    /// <summary>
    /// The getter creates an empty dictionary on first use, so after Awake it does not return null;
    /// before Awake it returns null.
    /// </summary>
    public static Dictionary<int, SyncData_Character> CharacterList
    {
        get
        {
            if (m_instance == null)
            {
                return null;
            }

            if (m_instance.m_characterList == null)
            {
                m_instance.m_characterList = new Dictionary<int, SyncData_Character>();
            }
            return m_instance.m_characterList;
        }
        set
        {
            if (m_instance == null)
            {
                return;
            }
            m_instance.m_characterList = value;
        }
    }

    //キャラクターからCNを元に取得する
    public static SyncData_Character GetCharacterDataFromSyncID(int syncID)
    {
        // ContainsKey is checked before indexing because the Dictionary indexer throws
        // KeyNotFoundException for a missing key.
        if (CharacterList == null)
        {
            return null;
        }
        if (!CharacterList.ContainsKey(syncID))
        {
            return null;
        }
        return CharacterList[syncID];
    }

    //キャラクターからCNを元に取得する
    public static SyncData_Character GetCharacterDataFromCN(int cn)
    {
        // Returns the first enabled entry whose CN matches. Dictionary order is unspecified, so
        // when several characters share a CN, which one comes back is not fixed.
        foreach (var value in CharacterList.Values)
        {
            if (!value.IsEnabled)
            {
                continue;
            }
            if ((int)value.CN != cn)
            {
                continue;
            }

            return value;
        }

        return null;
    }

    //キャラクターから編成位置を元に取得する
    public static SyncData_Character GetCharacterDataFromTeamPosition(int teamPosition)
    {
        // Positions 1, 2 and 3 give this client's leader, first sidekick and second sidekick; any
        // other value gives null.
        switch (teamPosition)
        {
            case 1:
                return LeaderCharacter;

            case 2:
                return SideKick01Character;

            case 3:
                return SideKick02Character;
        }

        return null;
    }

    //キャラクターからボスを取得する
    public static SyncData_Character GetCharacterDataFromBoss()
    {
        // Returns the first enabled boss found in enumeration order; a disabled entry is skipped
        // even when it is flagged as boss.
        foreach (var value in CharacterList.Values)
        {
            if (!value.IsEnabled)
            {
                continue;
            }
            if (!value.IsBoss)
            {
                continue;
            }

            return value;
        }

        return null;
    }

    //キャラクター生成（プレイヤー）
    public static SyncData_Character CreateCharacter_Player(int teamNo, int teamIndex, int teamType = 1)
    {
        //編成に対象キャラクターがいなければ、初期化しない
        TeamData teamData = HERO.Net.HERONetwork.TeamInfo.GetDataFromTeamNo(teamNo, teamType);
        // Returns null when the team number or the slot has no data, so no sync entry is built for
        // an empty slot.
        if (teamData == null)
        {
            return null;
        }
        CharacterData characterData = teamData.GetCharacterDataFromPosition(teamIndex);
        if (characterData == null)
        {
            return null;
        }

        //同期IDを取得
        int syncID = PhotonView_Character.CharacterSyncID_Leader;
        // teamIndex 2 and 3 pick the sidekick IDs; 1 and every other value fall through to the
        // leader ID.
        if (teamIndex == 2)
        {
            syncID = PhotonView_Character.CharacterSyncID_SideKick01;
        }
        else if (teamIndex == 3)
        {
            syncID = PhotonView_Character.CharacterSyncID_SideKick02;
        }

        //同期データ生成
        SyncData_Character characterSync = new SyncData_Character(syncID, characterData);
        // Player characters get Mode 2 and Team 1, where enemies get Mode 1 and Team 30000;
        // GetTargetList compares Team to tell allies from foes. Unlike CreateCharacter_Enemy, this
        // does not put the result into CharacterList.
        characterSync.Mode = 2;
        characterSync.Team = 1;

        //生成したキャラ同期データは更新する
        return characterSync;
    }

    //キャラクター生成（エネミー）
    public static SyncData_Character CreateCharacter_Enemy(int syncID, int cn, int lv, string pointName)
    {
        // The sync ID is used as given. Nothing checks it against IDs already in CharacterList,
        // and the store below replaces any entry that has the same key.
        CharacterData characterData = new CharacterData(cn, lv);
        SyncData_Character characterSync = new SyncData_Character(syncID, characterData);


        // An unknown point name leaves Position and Rotation as the constructor set them.
        var point = FieldManager.GetPoint(pointName);
        if (point != null)
        {
            characterSync.Position = point.Position;
            characterSync.Rotation = point.Rotation;
        }

        //モードをエネミーに変更
        characterSync.Mode = 1;
        //チームをエネミーに変更
        characterSync.Team = 30000;
        //SPを設定
        characterSync.SP -= characterSync.SPMax / 2.0f;

        //生成したキャラ同期データは更新する
        CharacterList[characterSync.SyncID] = characterSync;

        // By now SP has been cut by half of SPMax (SP 100 of 100 becomes 50) and the entry is
        // stored under its sync ID. Nothing here sends it; other clients receive it only through
        // Send_AllData or SyncData.
        return characterSync;
    }

    //全キャラクターの準備待ち
    public static Coroutine AllCharacterPreparationPending()
    {
        // Returns null before Awake; otherwise a caller can yield on the returned Coroutine to
        // wait for every stage object.
        if (m_instance == null)
        {
            return null;
        }
        // Unity starts the coroutine by method name, so renaming IEAllCharacterPreparationPending
        // breaks this call without a compile error.
        return m_instance.StartCoroutine("IEAllCharacterPreparationPending");
    }
    IEnumerator IEAllCharacterPreparationPending()
    {
        // Rescans the roster from scratch once per frame and ends on the first pass where every
        // enabled entry has a StageCharacter. Disabled entries never hold it up, and an empty
        // roster ends it at once.
        while (true)
        {
            bool bWait = false;
            foreach (var characterSync in CharacterList.Values)
            {
                if (!characterSync.IsEnabled)
                {
                    continue;
                }

                if (characterSync.StageCharacter == null)
                {
                    bWait = true;
                    break;
                }
            }
            if (!bWait)
            {
                break;
            }

            yield return null;
        }
    }

    //ログイン開始時などの登場待ち状態かどうか
    public static bool IsEntryWait()
    {
        // True when any enabled character owned by this client is still waiting to enter; other
        // clients' characters are not checked.
        foreach (var value in CharacterList.Values)
        {
            if (!value.IsEnabled)
            {
                continue;
            }
            if (!value.IsOwner)
            {
                continue;
            }
            if (value.IsEntryWait)
            {
                return true;
            }
        }

        return false;
    }

    //全データの送信
    public static void Send_AllData()
    {
        // Sends every entry, enabled or not, in full dictionary form to the other clients.
        foreach (KeyValuePair<int, SyncData_Character> values in CharacterList)
        {
            Send_CharacterData(values.Key, values.Value.ToDictionary());
        }
    }
    //キャラクター登場情報
    public static void Send_CharacterEntry(int key, Dictionary<string, object> obj)
    {
        // AllViaServer relays the call through the server to every client, the sender included, so
        // all clients replace the entry in the same order.
        PhotonView.RPC("Recv_CharacterEntry", PhotonTargets.AllViaServer, key, obj);
    }

    [PunRPC]
    public void Recv_CharacterEntry(int key, Dictionary<string, object> obj)
    {
        // Always builds a new object from the dictionary, replacing any existing object under that
        // key.
        CharacterList[key] = new SyncData_Character(obj);
    }

    //キャラクターデータ
    public static void Send_CharacterData(int key, Dictionary<string, object> obj)
    {
        // Others leaves out the sender, whose own list already holds this data.
        PhotonView.RPC("Recv_CharacterData", PhotonTargets.Others, key, obj);
    }

    [PunRPC]
    public void Recv_CharacterData(int key, Dictionary<string, object> obj)
    {
        // Unknown keys are created from the dictionary. Known ones are updated in place, so
        // references held elsewhere to that object stay current.
        if (!CharacterList.ContainsKey(key))
        {
            //リストになかった場合は、オブジェクトから初期化
            CharacterList[key] = new SyncData_Character(obj);
        }
        else
        {
            //リストにあった場合は、オブジェクトから更新のみ
            CharacterList[key].UpdateFromDictionary(obj);
        }
    }

    //キャラクター攻撃開始
    public static void Send_CharacterAttack(int key, string sync_key)
    {
        // All runs the RPC on the sender at once, as well as on every other client.
        PhotonView.RPC("Recv_CharacterAttack", PhotonTargets.All, key, sync_key);
    }

    [PunRPC]
    public void Recv_CharacterAttack(int key, string sync_key)
    {
        // Dropped when the character is unknown here or its stage object is not spawned yet;
        // nothing queues the event for later.
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        if (CharacterList[key].StageCharacter == null)
        {
            return;
        }

        CharacterList[key].StageCharacter.AttackRecv(sync_key);
    }

    //キャラクターシーケンス再生開始
    public static void Send_CharacterPlayable(int key, string name, int tag)
    {
        // The sequence name and tag reach the stage object's Recv_Playable unchanged, on the
        // sender too.
        PhotonView.RPC("Recv_CharacterPlayable", PhotonTargets.All, key, name, tag);
    }

    [PunRPC]
    public void Recv_CharacterPlayable(int key, string name, int tag)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        if (CharacterList[key].StageCharacter == null)
        {
            return;
        }

        CharacterList[key].StageCharacter.Recv_Playable(name, tag);
    }

    //ギミックシーケンス再生開始
    public static void Send_CharacterGimmickPlayable(int key, int gimmickIndex)
    {
        // Same delivery and drop rules as the attack event, passing a gimmick index.
        PhotonView.RPC("Recv_CharacterGimmickPlayable", PhotonTargets.All, key, gimmickIndex);
    }

    [PunRPC]
    public void Recv_CharacterGimmickPlayable(int key, int gimmickIndex)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        if (CharacterList[key].StageCharacter == null)
        {
            return;
        }

        CharacterList[key].StageCharacter.Recv_GimmickPlayable(gimmickIndex);
    }

    //ダメージ
    public static void Send_Damage(
        int key,
        int numberVal,
        int numberType,
        int damageEffect,
        bool bCritical,
        int damageBonus = 0,
        int attr = 0,
        int attrRelated = 0)
    {
        // The trailing arguments go out in the order attr, attrRelated, damageBonus. That order
        // differs from this method's parameters but matches Recv_Damage, and when omitted they are
        // all 0.
        PhotonView.RPC("Recv_Damage", PhotonTargets.All, key, numberVal, numberType, damageEffect, bCritical, attr, attrRelated, damageBonus);
    }

    [PunRPC]
    public void Recv_Damage(
        int key,
        int numberVal,
        int numberType,
        int damageEffect,
        bool bCritical,
        int attr,
        int attrRelated,
        int damageBonus)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        if (CharacterList[key].StageCharacter == null)
        {
            return;
        }

        // The stage object receives the values in the same order Send_Damage put them on the wire.
        CharacterList[key].StageCharacter.Recv_Damage(numberVal, numberType, damageEffect, bCritical, attr, attrRelated, damageBonus);
    }

    //スキルエフェクト
    public static void Send_SkillEffect(int key, int effectType, float effectValue)
    {
        // StageSkillManager.Activate sends effect types 3101 and 3102 this way instead of as
        // passive skill data.
        PhotonView.RPC("Recv_SkillEffect", PhotonTargets.All, key, effectType, effectValue);
    }

    [PunRPC]
    public void Recv_SkillEffect(int key, int effectType, float effectValue)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        if (CharacterList[key].StageCharacter == null)
        {
            return;
        }

        CharacterList[key].StageCharacter.Recv_SkillEffect(effectType, effectValue);
    }

    //パッシブスキル追加
    public static void Send_AddPassiveSkillData(int key, Dictionary<string, object> obj)
    {
        // Goes to every client, but only the client that owns the character applies it.
        PhotonView.RPC("Recv_AddPassiveSkillData", PhotonTargets.All, key, obj);
    }

    [PunRPC]
    public void Recv_AddPassiveSkillData(int key, Dictionary<string, object> obj)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        //自身の持ち物なら同期
        if (CharacterList[key].IsOwner)
        {
            // The skill is rebuilt from the dictionary on the owner only, so a character's passive
            // list changes only on its owning client.
            CharacterList[key].AddPassiveSkillData(new SyncData_PassiveSkill(obj));
        }
    }

    //PlusUltra
    public static void Send_PlusUltra(int key)
    {
        // AllViaServer, so the sender also runs Recv_PlusUltra after the server round trip, in the
        // same order as everyone else.
        PhotonView.RPC("Recv_PlusUltra", PhotonTargets.AllViaServer, key);
    }

    [PunRPC]
    public void Recv_PlusUltra(int key)
    {
        if (!CharacterList.ContainsKey(key))
        {
            return;
        }

        // Relies on IsReady meaning StageCharacter is set, since the call below is made without a
        // further check.
        if (!CharacterList[key].IsReady)
        {
            //セットアップ完了していない
            return;
        }

        CharacterList[key].StageCharacter.Recv_PlusUltra();
    }

    //キャラクター管理データの同期送信
    public static void SyncData()
    {
        // Only entries whose IsUpdateSyncData is true are sent, using ToDictionary(true) instead
        // of the plain form Send_AllData uses; receivers that know the key update in place.
        foreach (KeyValuePair<int, SyncData_Character> values in CharacterList)
        {
            if (!values.Value.IsUpdateSyncData())
            {
                continue;
            }
            Send_CharacterData(values.Key, values.Value.ToDictionary(true));
        }
    }
}
