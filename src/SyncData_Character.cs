/*
 * Holds one battle character's state for network exchange. Most properties read or write a short
 * string key in the PhotonSyncData base, and the active and passive skill tables are serialized
 * alongside under "AS" and "PS". A character is built either from a received dictionary or locally
 * from a CharacterData. The local path copies stats, fills the combo, special-move and passive
 * skill entries, then sets HP and SP to their maxima. Effective stats such as HPMax, Atk and Def
 * are recomputed on every read from a base value plus the summed percentages of enabled passive
 * skills, so adding or disabling a passive changes them at once.
 */
using System.Collections.Generic;
using UnityEngine;
using HERO;
using HERO.Net;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// キャラクターの同期データ
/// </summary>
public partial class SyncData_Character : PhotonSyncData
{
	public float				SPSec	= 1f;
	public float				FieldEffectTime		= 0f;		//展開オブジェクト効果タイムカウント
	public bool					IsLineHelp			= false;	//上級兵補正
	public bool					IsEntry				= false;	//入場演出
	public bool					IsLoading			= false;	//ロード演出開始

	/// <summary>
	/// Set by UpdateCharacterCtrl. While it is null, IsReady is false and CharacterController
	/// returns null.
	/// </summary>
	public StageCharacter	StageCharacter;



	/// <summary>
	/// Local construction uses keys of the form "C" plus a combo slot number and "M" plus a
	/// special-move slot number. Received tables are merged by whatever keys they carry.
	/// </summary>
	public Dictionary<string, SyncData_ActiveSkill> ActiveSkillList = new Dictionary<string, SyncData_ActiveSkill>();
	/// <summary>
	/// Locally added entries are keyed by the list count at insertion as two digits ("00", "01",
	/// …). GetPassiveSkillEffectValue and IsPassiveSkill scan every value here.
	/// </summary>
	public Dictionary<string, SyncData_PassiveSkill> PassiveSkillList = new Dictionary<string, SyncData_PassiveSkill>();



	/// <summary>
	/// Assigned only in the dictionary constructor, from the CN and LV just read back.
	/// </summary>
	private CharacterData m_characterData;



	/// <summary>
	/// Created lazily by GetSkillDataFromID and holds one SkillData per skill id.
	/// </summary>
	private Dictionary<int, SkillData> m_skillDataCache;
	private Dictionary<int, SkillData> m_comboSkillDataCache;
	private Dictionary<int, SkillData> m_specialMoveSkillDataCache;

	



	public SyncData_Character( Dictionary<string, object> obj )
	{
		// Must run first, because the CharacterData below is built from the CN and LV this call
		// stores.
		UpdateFromDictionary( obj );

		m_characterData = new CharacterData( CN, LV );

		Init();
	}

	public SyncData_Character( int syncID, CharacterData characterData )
	{
		// Local path: the owner is the local Photon player and the name comes from the network
		// user data, before UpdateFrom copies stats and skills.
		SyncID		= syncID;
		OwnerID		= PhotonView_Player.PlayerID;

		PlayerName	= HERONetwork.UserData.Name;

		UpdateFrom( characterData );

		Init();
	}

	/// <summary>
	/// Checks in order and stops at the first change: base entries, then active skills, then
	/// passive skills.
	/// </summary>
	public override bool IsUpdateSyncData()
	{
		if( base.IsUpdateSyncData() )
		{
			return true;
		}

		if( IsUpdateActiveSkillList() )
		{
			return true;
		}

		if( IsUpdatePassiveSkillList() )
		{
			return true;
		}

		return false;
	}

	public override Dictionary<string, object> ToDictionary( bool isUpdate = false )
	{
		Dictionary<string, object> json = base.ToDictionary( isUpdate );

		// For a full dump (isUpdate false), both skill tables are always written in full. For an
		// update, each table is added only when one of its entries changed, and it then holds only
		// the changed entries.
		if( !isUpdate )
		{
			json[ "AS" ] = ToDictionaryActiveSkillList( isUpdate );
		}
		else if( IsUpdateActiveSkillList() )
		{
			json[ "AS" ] = ToDictionaryActiveSkillList( isUpdate );
		}

		if( !isUpdate )
		{
			json[ "PS" ] = ToDictionaryPassiveSkillList( isUpdate );
		}
		else if( IsUpdatePassiveSkillList() )
		{
			json[ "PS" ] = ToDictionaryPassiveSkillList( isUpdate );
		}

		return json;
	}

	public override void UpdateFromDictionary( Dictionary<string, object> obj )
	{
		base.UpdateFromDictionary( obj );

		// "AS" and "PS" are optional, so an update without skill changes leaves both tables
		// untouched.
		if( obj.ContainsKey( "AS" ) )
		{
			UpdateFromDictionaryActiveSkillList( obj["AS"] as Dictionary<string, string> );
		}

		if( obj.ContainsKey( "PS" ) )
		{
			UpdateFromDictionaryPassiveSkillList( obj["PS"] as Dictionary<string, string> );
		}
	}
}

public partial class SyncData_Character
{
	/// <summary>
	/// 同期ID
	/// </summary>
	public ObscuredInt SyncID
	{
		set { SetData( "a0", (int)value ); }
		get { return (int)GetInt( "a0" ); }
	}

	/// <summary>
	/// モード
	/// </summary>
	/// <value>The mode.</value>
	public ObscuredInt Mode
	{
		set { SetData( "a1", (int)value ); }
		get { return (int)GetInt( "a1" ); }
	}

	/// <summary>
	/// チーム
	/// </summary>
	/// <value>The team.</value>
	public ObscuredInt Team
	{
		set { SetData( "a2", (int)value ); }
		get { return (int)GetInt( "a2" ); }
	}

	/// <summary>
	/// チーム内のインデックス
	/// </summary>
	/// <value>The index of the team.</value>
	public ObscuredInt TeamIndex
	{
		set { SetData( "a6", (int)value ); }
		get { return (int)GetInt( "a6" ); }
	}

	/// <summary>
	/// 所有者ID
	/// </summary>
	/// <value>The owner I.</value>
	public ObscuredInt OwnerID
	{
		set { SetData( "a7", (int)value ); }
		get { return (int)GetInt( "a7" ); }
	}

	/// <summary>
	/// 座標
	/// </summary>
	/// <value>The position.</value>
	public Vector3 Position
	{
		set { SetData( "a3", value ); }
		get { return (Vector3)GetVector3( "a3" ); }
	}

	/// <summary>
	/// 方向
	/// </summary>
	/// <value>The rotation.</value>
	public Quaternion Rotation
	{
		set { SetData( "a4", value ); }
		get { return (Quaternion)GetQuaternion( "a4" ); }
	}

	/// <summary>
	/// プレイヤー名
	/// </summary>
	/// <value>The name of the player.</value>
	public string PlayerName
	{
		set { SetData( "a5", value ); }
		get { return GetString( "a5" ); }
	}

	/// <summary>
	/// プレイヤーのユニークユーザーID
	/// </summary>
	/// <value>The user I.</value>
	public string UserID
	{
		set { SetData( "a8", value ); }
		get { return GetString( "a8" ); }
	}

	/// <summary>
	/// 立ち位置
	/// </summary>
	/// <value>The tactics.</value>
	public ObscuredInt Tactics
	{
		set { SetData( "a9", (int)value ); }
		get { return (int)GetInt( "a9" ); }
	}

	/// <summary>
	/// コンフィグID
	/// </summary>
	/// <value>The C.</value>
	public ObscuredInt CN
	{
		set { SetData( "b0", (int)value ); }
		get { return (int)GetInt( "b0" ); }
	}

	/// <summary>
	/// レベル
	/// </summary>
	/// <value>The L.</value>
	public ObscuredInt LV
	{
		set { SetData( "b1", (int)value ); }
		get { return (int)GetInt( "b1" ); }
	}

	/// <summary>
	/// キャラクターコンフィグID
	/// </summary>
	/// <value>The character C.</value>
	public ObscuredInt CharacterCN
	{
		set { SetData( "b2", (int)value ); }
		get { return (int)GetInt( "b2" ); }
	}

	public ObscuredInt Rarity
	{
		get;
		private set;
	}

	/// <summary>
	/// HP
	/// </summary>
	/// <value>The H.</value>
	public ObscuredInt HP
	{
		// The clamp uses the current HPMax, so passives and the base hp should be settled before
		// HP is written. With HPMax 500, writing 620 stores 500 and writing -10 stores 0.
		set { SetData( "b3", Mathf.Clamp( (int )value, 0, (int )HPMax ) ); }
		get { return (int)GetInt( "b3" ); }
	}

	/// <summary>
	/// 最大HP
	/// </summary>
	/// <value>The H.</value>
	public ObscuredInt HPMax
	{
		get
		{
			// The base hp is scaled by the net percent, type 1101 total minus type 1201 total,
			// then truncated and floored at 1. Example: hp 1000, 1101 sums to 20 and 1201 to 5,
			// giving 15%, so 1000 + 150 = 1150.
			float percent = GetPassiveSkillEffectValue( 1101 ) - GetPassiveSkillEffectValue( 1201 );

			int val = Mathf.Max( (int )hp + (int )( (int )hp * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// SP
	/// </summary>
	/// <value>The S.</value>
	public float SP
	{
		// Clamped to 0..SPMax as a float, so fractional SP survives.
		set { SetData( "b5", Mathf.Clamp( value, 0, SPMax ) ); }
		get { return (float)GetFloat( "b5" ); }
	}

	/// <summary>
	/// 最大SP
	/// </summary>
	/// <value>The S.</value>
	public float SPMax
	{
		get
		{
			// Same rule as HPMax, using types 1102 and 1202 on the base sp. Example: sp 100 and a
			// net 12.5% give 100 + (int)12.5 = 112, returned as a float.
			float percent = GetPassiveSkillEffectValue( 1102 ) - GetPassiveSkillEffectValue( 1202 );

			int val = Mathf.Max( (int )sp + (int )( sp * percent / 100f ), 1 );

			return val;
		}
	}



	/// <summary>
	/// 現在のHP
	/// </summary>
	/// <value>The h.</value>
	public ObscuredInt hp
	{
		// This is the base value that HPMax scales, filled from CharacterData in UpdateFrom. The
		// running value lives in HP.
		set { SetData( "b4", (int)value ); }
		get { return (int)GetInt( "b4" ); }
	}

	/// <summary>
	/// 現在のSP
	/// </summary>
	/// <value>The sp.</value>
	public float sp
	{
		// Base value that SPMax scales; UpdateFrom stores it already truncated to a whole number.
		set { SetData( "b6", (float)value ); }
		get { return (float)GetFloat( "b6" ); }
	}

	/// <summary>
	/// 基礎パラメータ
	/// 攻撃力
	/// </summary>
	public ObscuredInt atk
	{
		// The lowercase atk, def, hit, avo and luk are stored base values copied from
		// CharacterData. The capitalized Atk, Def, Hit, Avo and Luk compute the effective values
		// from them.
		set { SetData( "p0", (int)value ); }
		get { return (int)GetInt( "p0" ); }
	}

	/// <summary>
	/// 基礎パラメータ
	/// 防御力
	/// </summary>
	public ObscuredInt def
	{
		set { SetData( "p1", (int)value ); }
		get { return (int)GetInt( "p1" ); }
	}

	/// <summary>
	/// 基礎パラメータ
	/// 命中力
	/// </summary>
	public ObscuredInt hit
	{
		set { SetData( "p2", (int)value ); }
		get { return (int)GetInt( "p2" ); }
	}

	/// <summary>
	/// 基礎パラメータ
	/// 回避力
	/// </summary>
	public ObscuredInt avo
	{
		set { SetData( "p3", (int)value ); }
		get { return (int)GetInt( "p3" ); }
	}

	/// <summary>
	/// 基礎パラメータ
	/// 運
	/// </summary>
	public ObscuredInt luk
	{
		set { SetData( "p4", (int)value ); }
		get { return (int)GetInt( "p4" ); }
	}



	/// <summary>
	/// パラメータ
	/// 攻撃力
	/// </summary>
	public ObscuredInt Atk
	{
		get
		{
			// Net percent from type 1103 minus 1203. The result stays at least 1 even when the net
			// percent is -100 or lower.
			float percent = GetPassiveSkillEffectValue( 1103 ) - GetPassiveSkillEffectValue( 1203 );

			int val = Mathf.Max( (int )atk + (int )( (int )atk * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// パラメータ
	/// 防御力
	/// </summary>
	public ObscuredInt Def
	{
		get
		{
			// Tactics 4 adds a flat 50 to the net percent of 1104 minus 1204. Example: def 80, net
			// 10 and Tactics 4 give 60%, so 80 + 48 = 128.
			float percent = GetPassiveSkillEffectValue( 1104 ) - GetPassiveSkillEffectValue( 1204 );

			if( (int )Tactics == 4 )
			{
				percent += 50f;
			}

			int val = Mathf.Max( (int )def + (int )( (int )def * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// パラメータ
	/// 命中力
	/// </summary>
	public ObscuredInt Hit
	{
		get
		{
			float percent = GetPassiveSkillEffectValue( 1105 ) - GetPassiveSkillEffectValue( 1205 );

			int val = Mathf.Max( (int )hit + (int )( (int )hit * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// パラメータ
	/// 回避力
	/// </summary>
	public ObscuredInt Avo
	{
		get
		{
			// Same Tactics 4 bonus as Def, here added to the net percent of 1106 minus 1206.
			float percent = GetPassiveSkillEffectValue( 1106 ) - GetPassiveSkillEffectValue( 1206 );

			if( (int )Tactics == 4 )
			{
				percent += 50f;
			}

			int val = Mathf.Max( (int )avo + (int )( (int )avo * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// パラメータ
	/// 運
	/// </summary>
	public ObscuredInt Luk
	{
		get
		{
			float percent = GetPassiveSkillEffectValue( 1107 ) - GetPassiveSkillEffectValue( 1207 );

			int val = Mathf.Max( (int )luk + (int )( (int )luk * percent / 100f ), 1 );

			return val;
		}
	}

	/// <summary>
	/// SPコスト
	/// </summary>
	/// <param name="cost">Cost.</param>
	public int GetSPCost( int cost )
	{
		// Type 8101 totals act as a percent discount. Cost 40 with a total of 25 gives (int)(40 *
		// 75 / 100) = 30. The result is floored at 0, so totals of 100 or more make the cost 0.
		float percent = 100f - GetPassiveSkillEffectValue( 8101 );

		int val = Mathf.Max( (int )( cost * percent / 100f ), 0 );

		return val;
	}

	/// <summary>
	/// 属性
	/// </summary>
	/// <value>The attr.</value>
	public ObscuredInt Attr
	{
		set { SetData( "b7", (int)value ); }
		get { return (int)GetInt( "b7" ); }
	}

	/// <summary>
	/// 移動速度
	/// </summary>
	/// <value>The move speed.</value>
	public float MoveSpeed
	{
		set { SetData( "c0", (float)value ); }
		get
		{
			// The doubling happens only on read, so the stored "c0" entry keeps the undoubled
			// speed.
			float val = GetFloat( "c0" );

			if( IsDuringPlusUltra )
			{
				val *= 2f;
			}

			return val;
		}
	}

	/// <summary>
	/// 死亡しているか
	/// </summary>
	/// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
	public bool IsDead
	{
		set { SetData( "c3", (bool)value ); }
		get { return (bool)GetBool( "c3" ); }
	}

	/// <summary>
	/// 非戦士の力発動中か
	/// </summary>
	/// <value><c>true</c> if this instance is during plus ultra; otherwise, <c>false</c>.</value>
	public bool IsDuringPlusUltra
	{
		set { SetData( "c4", (bool)value ); }
		get { return (bool)GetBool( "c4" ); }
	}

	/// <summary>
	/// SPアーマー
	/// </summary>
	/// <value>The sp armor.</value>
	public float SpArmorTime
	{
		set { SetData( "c5", (float)value ); }
		get { return (float)GetFloat( "c5" ); }
	}

	/// <summary>
	/// キャラクターコンフィグに BOSFlgがTrueになってるか
	/// </summary>
	/// <value><c>true</c> if this instance is boss; otherwise, <c>false</c>.</value>
	public bool IsBoss
	{
		set { SetData( "c6", (bool)value ); }
		get { return (bool)GetBool( "c6" ); }
	}

	/// <summary>
	/// 入場待機中か
	/// </summary>
	/// <value><c>true</c> if this instance is entry wait; otherwise, <c>false</c>.</value>
	public bool IsEntryWait
	{
		set { SetData( "c7", (bool)value ); }
		get { return (bool)GetBool( "c7" ); }
	}

	/// <summary>
	/// 超過ゲージ
	/// </summary>
	/// <value>The plus ultra.</value>
	public float PlusUltra
	{
		// Clamped to 0..1; IsPlusUltraMax turns true once the value reaches 1.
		set { SetData( "d6", Mathf.Clamp( value, 0f, 1f ) ); }
		get { return (float)GetFloat( "d6" ); }
	}



	/// <summary>
	/// 名前
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		set { SetData( "n0", value ); }
		get { return GetString( "n0" ); }
	}

	/// <summary>
	/// アイコンアセットパス
	/// </summary>
	/// <value>The icon asset path.</value>
	public string IconAssetPath
	{
		set { SetData( "n1", value ); }
		get { return GetString( "n1" ); }
	}

	/// <summary>
	/// 大アイコンアセットパス
	/// </summary>
	/// <value>The big icon asset path.</value>
	public string BigIconAssetPath
	{
		set { SetData( "n2", value ); }
		get { return GetString( "n2" ); }
	}

	/// <summary>
	/// モデルアセットパス
	/// </summary>
	/// <value>The model asset path.</value>
	public string ModelAssetPath
	{
		set { SetData( "n3", value ); }
		get { return GetString( "n3" ); }
	}
}

public partial class SyncData_Character
{
	public bool IsUpdateActiveSkillList()
	{
		// An empty list returns false; otherwise the loop stops at the first changed entry.
		foreach( SyncData_ActiveSkill skillSync in ActiveSkillList.Values )
		{
			if( skillSync.IsUpdateSyncData() )
			{
				return true;
			}
		}

		return false;
	}

	public Dictionary<string, string> ToDictionaryActiveSkillList( bool isUpdate = false )
	{
		Dictionary<string, string> narr = new Dictionary<string, string>();


		// Each entry becomes a JSON string under its own key. In update mode, unchanged entries
		// are left out and changed ones are written as deltas, so the result can be empty.
		foreach( KeyValuePair<string, SyncData_ActiveSkill> obj in ActiveSkillList )
		{
			// 更新時処理
			if( isUpdate )
			{
				// 更新されていなければ処理しない(省略)
				if( !obj.Value.IsUpdateSyncData() )
				{
					continue;
				}
			}

			narr[ obj.Key ] = obj.Value.ToJson( isUpdate );
		}

		return narr;
	}

	public void UpdateFromDictionaryActiveSkillList( Dictionary<string, string> obj )
	{
		// An unknown key creates a new entry from its JSON, while a known key is updated in place
		// so that entry's other state is kept. Keys absent from obj are never removed.
		foreach( KeyValuePair<string, string> sld in obj )
		{
			if( !ActiveSkillList.ContainsKey( sld.Key ) )
			{
				ActiveSkillList[ sld.Key ] = new SyncData_ActiveSkill( sld.Value );
			}
			else
			{
				ActiveSkillList[ sld.Key ].UpdateFromJson( sld.Value );
			}

		}
	}

	/// <summary>
	/// アクティブスキルデータを取得する
	/// </summary>
	/// <returns>The skill data.</returns>
	/// <param name="key">Key.</param>
	public SkillData GetActiveSkillData( string key )
	{
		// Returns null for a missing key, so empty combo or special-move slots also read as null.
		if( !ActiveSkillList.ContainsKey( key ) )
		{
			return null;
		}

		return ActiveSkillList[ key ].SkillData;
	}

	public SyncData_ActiveSkill GetActiveSkillSync( string key )
	{
		if( !ActiveSkillList.ContainsKey( key ) )
		{
			return null;
		}

		return ActiveSkillList[ key ];
	}
}

public partial class SyncData_Character
{
	public bool IsUpdatePassiveSkillList()
	{
		// Same early-exit scan as IsUpdateActiveSkillList, over the passive entries.
		foreach( SyncData_PassiveSkill skillSync in PassiveSkillList.Values )
		{
			if( skillSync.IsUpdateSyncData() )
			{
				return true;
			}
		}

		return false;
	}

	public Dictionary<string, string> ToDictionaryPassiveSkillList( bool isUpdate = false )
	{
		Dictionary<string, string> narr = new Dictionary<string, string>();


		foreach( KeyValuePair<string, SyncData_PassiveSkill> obj in PassiveSkillList )
		{
			// 更新時処理
			if( isUpdate )
			{
				// 更新されていなければ処理しない(省略)
				if( !obj.Value.IsUpdateSyncData() )
				{
					continue;
				}
			}

			narr[ obj.Key ] = obj.Value.ToJson( isUpdate );
		}

		return narr;
	}

	public void UpdateFromDictionaryPassiveSkillList( Dictionary<string, string> obj )
	{
		// Same merge rule as the active list: new keys are created, existing keys are updated in
		// place, and nothing is removed.
		foreach( KeyValuePair<string, string> sld in obj )
		{
			if( !PassiveSkillList.ContainsKey( sld.Key ) )
			{
				PassiveSkillList[ sld.Key ] = new SyncData_PassiveSkill( sld.Value );
			}
			else
			{
				PassiveSkillList[ sld.Key ].UpdateFromJson( sld.Value );
			}

		}
	}

	/// <summary>
	/// パッシブスキルデータを追加する
	/// </summary>
	/// <param name="skillData">Skill data.</param>
	public void SetPassiveSkillData( SkillData skillData )
	{
		SyncData_PassiveSkill syncData = new SyncData_PassiveSkill( skillData );

		// The key comes from the count before insertion, so entries added in order get "00", "01"
		// and so on. From 100 entries on, the key has three digits.
		syncData.Key = PassiveSkillList.Count.ToString( "d2" );

		PassiveSkillList[ syncData.Key ] = syncData;
	}

	/// <summary>
	/// パッシブスキルデータを追加する
	/// </summary>
	/// <param name="skillData">Skill data.</param>
	public void SetPassiveSkillData( SyncData_PassiveSkill syncData )
	{
		// Stores the caller's object itself and overwrites its Key, rather than copying it.
		syncData.Key = PassiveSkillList.Count.ToString( "d2" );

		PassiveSkillList[ syncData.Key ] = syncData;
	}

	/// <summary>
	/// パッシブスキルデータを追加する
	/// </summary>
	/// <param name="skillData">Skill data.</param>
	public void AddPassiveSkillData( SyncData_PassiveSkill skillData )
	{
		// Copies only the effect fields, paths and IsRelation. ActivateType, ActivateValue, target
		// fields and counters of skillData are not carried over, and TargetType becomes the
		// constructor's 1.
		SyncData_PassiveSkill syncData = new SyncData_PassiveSkill(
			  skillData.EffectType
			, skillData.EffectValue
			, skillData.EffectTime
			, skillData.EffectInterval
			, skillData.IconPath
			, skillData.EffectPath
			, skillData.MotionPath
			);

		syncData.IsRelation	= skillData.IsRelation;
		syncData.Key		= PassiveSkillList.Count.ToString( "d2" );

		PassiveSkillList[ syncData.Key ] = syncData;
	}

	/// <summary>
	/// パッシブスキルがセットされていればtrueを返す
	/// </summary>
	/// <returns><c>true</c>, if skill was passived, <c>false</c> otherwise.</returns>
	/// <param name="effectType">Effect type.</param>
	public bool IsPassiveSkill( int effectType )
	{
		// Uses the same filter as GetPassiveSkillEffectValue, so entries with a nonzero
		// ActivateType never count here.
		foreach( SyncData_PassiveSkill skillSync in PassiveSkillList.Values )
		{
			if( !skillSync.IsEnabled ){ continue; }

			if( skillSync.ActivateType != 0 ){ continue; }

			if( skillSync.EffectType != effectType ){ continue; }

			return true;
		}

		return false;
	}

	/// <summary>
	/// パッシブスキルの効果(トータル)を獲得する
	/// </summary>
	/// <returns>The passive skill effect value.</returns>
	/// <param name="effectType">Effect type.</param>
	public float GetPassiveSkillEffectValue( int effectType )
	{
		// Sums EffectValue over enabled entries of the given type whose ActivateType is 0, and
		// returns 0 when none match. Two type-1103 entries worth 10 and 15 give 25.
		float effectValue = 0;

		foreach( SyncData_PassiveSkill skillSync in PassiveSkillList.Values )
		{
			if( !skillSync.IsEnabled ){ continue; }

			if( skillSync.ActivateType != 0 ){ continue; }

			if( skillSync.EffectType != effectType ){ continue; }

			effectValue += skillSync.EffectValue;
		}

		return effectValue;
	}
}

public partial class SyncData_Character
{
	public bool IsOwner
	{
		get
		{
			// If the owning player is found and not leaving, ownership is whether that player is
			// the local one. If the owner is missing or leaving, the master client claims
			// ownership.
			SyncData_Player player = PhotonView_Player.GetPlayerDataFromID( (int)OwnerID );

			if( player != null && !player.IsLeaving )
			{
				return (int)OwnerID == PhotonView_Player.PlayerID;
			}

			return PhotonNetwork.isMasterClient;
		}
	}

	public bool IsEnabled
	{
		get
		{
			// A SyncID of 0 counts as no character, and a dead character is also not enabled.
			if( (int)SyncID == 0 ){ return false; }

			if( IsDead ){ return false; }

			return true;
		}
	}

	public bool IsReady
	{
		get
		{
			// Ready also requires that entry waiting has ended and a StageCharacter is attached.
			if( !IsEnabled ){ return false; }

			if( IsEntryWait ){ return false; }

			if( StageCharacter == null ){ return false; }

			return true;
		}
	}

	public bool IsSpArmor
	{
		get { return SpArmorTime > 0 ? true : false; }
	}

	public bool IsPlusUltraMax
	{
		get { return PlusUltra >= 1f ? true : false; }
	}

	public bool IsPlayer
	{
		// Compares references, not IDs.
		get { return PhotonView_Character.PlayerCharacter == this; }
	}

	public bool IsOur
	{
		get
		{
			// True only for the three slot IDs held by PhotonView_Character.
			if( (int)SyncID == PhotonView_Character.CharacterSyncID_Leader )		{ return true; }

			if( (int)SyncID == PhotonView_Character.CharacterSyncID_SideKick01 )	{ return true; }

			if( (int)SyncID == PhotonView_Character.CharacterSyncID_SideKick02 )	{ return true; }

			return false;
		}
	}

	public bool IsEnemy
	{
		// Any team other than 1, including 0, counts as enemy.
		get { return (int)Team != 1 ? true : false; }
	}

	public bool IsNpc
	{
		get
		{
			// Only the top four bits of SyncID are tested, and they must equal 3. For example,
			// 0x30000012 is an NPC and 0x20000012 is not.
			if( ( (int)SyncID & 0xF0000000L ) == 0x30000000L )
			{
				return true;
			}

			return false;
		}
	}

	public CharacterController CharacterController
	{
		get
		{
			if( StageCharacter == null ){ return null; }

			return StageCharacter.CharacterController;
		}
	}

	public SyncData_Player PlayerSync
	{
		get { return PhotonView_Player.GetPlayerDataFromID( (int)OwnerID ); }
	}

	public float CriticalAttackPower
	{
		get
		{
			// Starts at 2 and adds the type 7001 total divided by 100, so a total of 50 gives 2.5.
			// Large negative totals floor the result at 0.
			float power = 2f;

			power += GetPassiveSkillEffectValue( 7001 ) / 100f;

			return Mathf.Max( 0, power );
		}
	}
}

public partial class SyncData_Character
{
	public SkillData GetSkillDataFromID( int skill_id )
	{
		// Each SkillData is built on the first request for its id and then reused, so later calls
		// return the same instance.
		if( m_skillDataCache == null )
		{
			m_skillDataCache = new Dictionary<int, SkillData>();
		}

		if( !m_skillDataCache.ContainsKey( skill_id ) )
		{
			m_skillDataCache[ skill_id ] = new SkillData( skill_id );
		}

		return m_skillDataCache[ skill_id ];
	}

	public void SetComboSkillData( int index, SkillData skillData )
	{
		string key = "C" + index;

		// Overwrites any entry under that key; combo entries never get EnergyData.
		ActiveSkillList[ key ] = new SyncData_ActiveSkill( key, skillData, null );
	}

	public SkillData GetComboSkillData( int index )
	{
		string key = "C" + index;

		return GetActiveSkillData( key );
	}

	public SyncData_ActiveSkill GetComboSkillSync( int index )
	{
		string key = "C" + index;

		return GetActiveSkillSync( key );
	}

	public void SetSpecialMoveSkillData( int index, SkillData skillData, EnergyData energyData = null )
	{
		string key = "M" + index;

		// Overwrites any entry under "M" plus index; energyData may be null.
		ActiveSkillList[ key ] = new SyncData_ActiveSkill( key, skillData, energyData );
	}

	public SkillData GetSpecialMoveSkillData( int index )
	{
		string key = "M" + index;

		return GetActiveSkillData( key );
	}

	public SyncData_ActiveSkill GetSpecialMoveSkillSync( int index )
	{
		string key = "M" + index;

		return GetActiveSkillSync( key );
	}

	public int GetAttrMatchedCount( int key )
	{
		// Attribute matched counts are keyed entries named "am" plus the number, kept next to the
		// properties. The "sm" pair below stores skill matched counts the same way.
		return GetInt( "am" + key );
	}

	public void SetAttrMatchedCount( int key, int val )
	{
		SetData( "am" + key, val );
	}

	public int GetSkillMatchedCount( int key )
	{
		return GetInt( "sm" + key );
	}

	public void SetSkillMatchedCount( int key, int val )
	{
		SetData( "sm" + key, val );
	}

	#region CharacterController
	public void UpdateCharacterCtrl( CharacterController characterCtrl )
	{
		// Every call adds a new StageCharacter component and binds it to this data. Only the
		// latest one stays referenced here.
		StageCharacter = characterCtrl.gameObject.AddComponent<StageCharacter>();

		StageCharacter.Init( this );
	}
	#endregion

	private void Init()
	{
	}

	/// <summary>
	/// キャラクター情報を反映する
	/// </summary>
	/// <param name="characterData">Character data.</param>
	private void UpdateFrom( CharacterData characterData )
	{
		CN				= characterData.CN;
		LV				= characterData.LV;

		Name			= characterData.Name;

		CharacterCN		= characterData.CharacterCN;

		Rarity			= characterData.Rarity;

		hp				= characterData.HP;
		// CharacterData's SP is truncated to an int before becoming the float base sp.
		sp				= (int)characterData.SP;
		atk				= characterData.Atk;
		def				= characterData.Def;
		hit				= characterData.Hit;
		avo				= characterData.Avo;
		luk				= characterData.Luk;

		Attr			= characterData.Attr; 

		// Fixed at 6 rather than taken from characterData.
		MoveSpeed		= 6;

		IconAssetPath		= characterData.IconAssetPath;
		BigIconAssetPath	= characterData.BigIconAssetPath;
		ModelAssetPath		= characterData.ModelAssetPath;

		//combo list
		for( int i = 1; i <= 6; i++ )
		{
			// Covers combo slots 1 to 6 and skips empty ones. Each present skill takes this
			// character's Attr, which is assigned just above.
			SkillData skillData = characterData.GetComboSkillData( i );

			if( skillData == null ){ continue; }

			skillData.UpdateAttr( Attr );

			SetComboSkillData( i, skillData );
		}

		//specialmove list
		for( int i = 1; i <= 3; i++ )
		{
			// Covers special-move slots 1 to 3, each with its EnergyData; Attr is not applied to
			// these.
			SkillData skillData = characterData.GetSpecialMoveSkillData( i );

			if( skillData == null ){ continue; }

			EnergyData energyData = characterData.GetSpecialMoveEnergyData( i );

			SetSpecialMoveSkillData( i, skillData, energyData );
		}

		// Character skills are added before the passive list, so they take the lower count-based
		// keys.
		if( characterData.SkillCharacter != null )
		{
			foreach( SkillData skillData in characterData.SkillCharacter.SkillList )
			{
				SetPassiveSkillData( skillData );
			}
		}

		//passive list
		foreach( KeyValuePair<string, SkillData> obj in characterData.SkillPassiveList )
		{
			SetPassiveSkillData( obj.Value );
		}

		//attr passive list
		foreach( KeyValuePair<int, int> passive in characterData.AttrMatchedList )
		{
			SetAttrMatchedCount( passive.Key, passive.Value );
		}

		//skill passive list
		foreach( KeyValuePair<int, int> passive in characterData.SkillMatchedList )
		{
			SetSkillMatchedCount( passive.Key, passive.Value );
		}

		//set ready
		HP = HPMax;
		// This line and the HP line above must follow all passive additions, because HPMax and
		// SPMax read PassiveSkillList and the setters clamp to them. The character therefore
		// starts at full effective HP and SP.
		SP = SPMax;

		// Read from the local config by the character's position. Def and Avo read Tactics on
		// every access, so its value takes effect at once.
		Tactics = LocalSaveDataManager.ConfigData.GetStrategy( (int)characterData.Position );
	}
}

public partial class SyncData_Character
{
	// Mode の値: 1 = 敵 (CreateCharacter_Enemy), 2 = プレイヤー側 (CreateCharacter_Player), 3 = 助っ人(ゲスト)。
	// ObscuredInt の Mode とそのまま比べるので int 定数
	public static class BattleMode
	{
		public const int Remote = 1;
		public const int Guest = 3;
	}

	public static class CharacterMode
	{
		public const int Boss = 1;
	}

	public static class ModeType
	{
		public const int Thrown = 1;
	}

	public static class MODE_TYPE
	{
		// どこでも設定されない(控え)
		public const int Reserve = 5;
	}
}
