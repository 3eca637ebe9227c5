/*
 * Holds one passive skill effect as keyed entries in PhotonSyncData. It can be built from received
 * JSON or a dictionary, from bare effect values, or from a SkillData. Each constructor ends by
 * adding to StateAbnormalValue from StageCharacter.TacticsStateAbnormalScore for each
 * activate/effect pair whose activate type is nonzero. IsEnabled decides whether the owning
 * character's stat sums include the effect. EffectPlay and EffectStop keep at most one spawned
 * effect object per instance.
 */
using System.Collections.Generic;
using HERO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SyncData_PassiveSkill : PhotonSyncData
{
	/// <summary>
	/// A plain field, not a keyed entry, filled only by InitAbnormalValue. From a SkillData it sums
	/// the skill's own score plus those of its SkillList children.
	/// </summary>
	public int StateAbnormalValue = 0;

	public SyncData_PassiveSkill( string json )
	{
		UpdateFromJson( json );
		InitAbnormalValue(ActivateType,EffectType);
	}

	public SyncData_PassiveSkill( Dictionary<string, object> obj )
	{
		UpdateFromDictionary( obj );
		InitAbnormalValue(ActivateType,EffectType);
	}

	public SyncData_PassiveSkill( int effect_type, float effect_value, float effect_time = 0f, float effect_interval = 0f, string icon_path = null, string effect_path = null, string motion_path = null )
	{
		// ActivateType is not assigned by this constructor.
		TargetType		= 1;
		EffectType		= effect_type;
		EffectValue		= effect_value;
		EffectTime		= effect_time;
		EffectInterval	= effect_interval;

		if( icon_path != null )
		{
			IconPath	= icon_path;
		}

		if( effect_path != null )
		{
			EffectPath	= effect_path;
		}

		if( motion_path != null )
		{
			MotionPath	= motion_path;
		}

		InitAbnormalValue( ActivateType, EffectType );
	}

	public SyncData_PassiveSkill( SkillData skillData )
	{
		TargetType				= skillData.TargetType;
		TargetQuestType			= skillData.TargetQuestType;
		TargetQuestNo			= skillData.TargetQuestNo;

		ActivateType			= skillData.ActivateType;
		ActivateValue			= skillData.ActivateValue;
		EffectType				= skillData.EffectType;
		EffectValue				= skillData.EffectValue;
		EffectTime				= skillData.EffectTime;
		EffectInterval			= skillData.EffectInterval;

		// A path of "0" is treated like null and left unset.
		if( skillData.IconPath != null && skillData.IconPath != "0" )
		{
			IconPath			= skillData.IconPath;
		}

		if( skillData.EffectPath != null && skillData.EffectPath != "0" )
		{
			EffectPath			= skillData.EffectPath;
		}

		// Copied even when null or "0", unlike the two paths above.
		MotionPath				= skillData.MotionPath;

		InitAbnormalValue( ActivateType, EffectType );
		if(skillData.SkillList!=null)
		{
			foreach( var item in skillData.SkillList )
			{
				InitAbnormalValue( item.ActivateType, item.EffectType );
			}
		}
	}

	/// <summary>
	/// 効果の発動条件のタイプ
	/// </summary>
	/// <value>The type.</value>
	public int ActivateType
	{
		set { SetData( "1", (int)value ); }
		get { return (int)GetInt( "1" ); }
	}

	/// <summary>
	/// 効果の発動条件値
	/// </summary>
	/// <value>The value.</value>
	public float ActivateValue
	{
		set { SetData( "2", (float)value ); }
		get { return (float)GetFloat( "2" ); }
	}

	/// <summary>
	/// 効果タイプ
	/// </summary>
	/// <value>The type.</value>
	public int EffectType
	{
		set { SetData( "3", (int)value ); }
		get { return (int)GetInt( "3" ); }
	}

	/// <summary>
	/// 効果値
	/// </summary>
	/// <value>The value.</value>
	public float EffectValue
	{
		set { SetData( "4", (float)value ); }
		get { return (float)GetFloat( "4" ); }
	}

	/// <summary>
	/// 効果時間
	/// </summary>
	/// <value>The time.</value>
	public float EffectTime
	{
		set { SetData( "5", (float)value ); }
		get { return (float)GetFloat( "5" ); }
	}

	/// <summary>
	/// 効果間隔
	/// </summary>
	/// <value>The interval.</value>
	public float EffectInterval
	{
		set { SetData( "6", (float)value ); }
		get { return (float)GetFloat( "6" ); }
	}

	/// <summary>
	/// カウント用
	/// </summary>
	/// <value>The time.</value>
	public float CountTime
	{
		set { SetData( "7", (float)value ); }
		get { return (float)GetFloat( "7" ); }
	}

	/// <summary>
	/// カウント用
	/// </summary>
	/// <value>The interval.</value>
	public float CountInterval
	{
		set { SetData( "8", (float)value ); }
		get { return (float)GetFloat( "8" ); }
	}

	/// <summary>
	/// 対象
	/// </summary>
	/// <value>The type.</value>
	public int TargetType
	{
		set { SetData( "9", (int)value ); }
		get { return (int)GetInt( "9" ); }
	}

	/// <summary>
	/// 受注クエストのタイプ
	/// </summary>
	/// <value>The type of the target quest.</value>
	public int TargetQuestType
	{
		set { SetData( "11", (int)value ); }
		get { return (int)GetInt( "11" ); }
	}

	/// <summary>
	/// 受注クエストの指定頭数
	/// </summary>
	/// <value>The target quest no.</value>
	public int TargetQuestNo
	{
		set { SetData( "10", (int)value ); }
		get { return (int)GetInt( "10" ); }
	}

	/// <summary>
	/// 発動中かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsActivate
	{
		set { SetData( "a", (bool)value ); }
		get { return (bool)GetBool( "a" ); }
	}

	/// <summary>
	/// アイコンパス
	/// </summary>
	/// <value>The icon path.</value>
	public string IconPath
	{
		set { SetData( "b", value ); }
		get { return GetString( "b" ); }
	}

	/// <summary>
	/// エフェクトパス
	/// </summary>
	/// <value>The effect path.</value>
	public string EffectPath
	{
		set { SetData( "c", value ); }
		get { return GetString( "c" ); }
	}

	/// <summary>
	/// モーション変更パス
	/// </summary>
	/// <value>The motion path.</value>
	public string MotionPath
	{
		set { SetData( "d", value ); }
		get { return GetString( "d" ); }
	}

	/// <summary>
	/// 特性パッシブか
	/// </summary>
	/// <value><c>true</c> if this instance is relation; otherwise, <c>false</c>.</value>
	public bool IsRelation
	{
		set { SetData( "e", (bool)value ); }
		get { return (bool)GetBool( "e" ); }
	}

	/// <summary>
	/// 固有キー
	/// </summary>
	/// <value>The key.</value>
	public string Key
	{
		set { SetData( "k", value ); }
		get { return GetString( "k" ); }
	}

	/// <summary>
	/// 名前
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get
		{
			// The effect type is zero-padded to four digits for the localization key, so 5 becomes
			// SkillDetail_EffectType_0005.
			return "効果タイプ:" + Localization.Get("SkillDetail_EffectType_" + EffectType.ToString("d4"));
		}
	}

	/// <summary>
	/// 詳細
	/// </summary>
	/// <value>The detail.</value>
	public string Detail
	{
		get
		{
			string str = string.Empty;

			// Activate and target types are padded to two digits and the effect type to four.
			// Numbers use the fixed-point "F" format.
			str += "・発動条件値:" + Localization.Get( "SkillDetail_ActivateType_" + ActivateType.ToString( "d2" ) ); str += "\n";
			str += "　発動条件値:" + ActivateValue.ToString( "F" ); str += "\n";

			str += "　対象:" + Localization.Get( "SkillDetail_TargetType_" + TargetType.ToString( "d2" ) ); str += "\n";

			str += "　効果タイプ:" + Localization.Get( "SkillDetail_EffectType_" + EffectType.ToString( "d4" ) ); str += "\n";

			str += "　効果値:" + EffectValue.ToString( "F" ); str += "\n";

			str += "　効果時間:" + EffectTime.ToString( "F" ); str += "\n";

			return str;
		}
	}

	public bool IsEnabled
	{
		get
		{
			// IsActivate or an EffectType of 0 disables the entry, and any nonzero ActivateType
			// otherwise enables it. Entries with an EffectTime of 0 never expire; others stay on
			// while CountTime is below EffectTime. With EffectTime 10, CountTime 9.5 is on and 10
			// is off.
			if( IsActivate ){ return false; }

			if( EffectType == 0 ){ return false; }

			if( ActivateType != 0 ){ return true; }

			if( EffectTime == 0 ){ return true; }

			return CountTime < EffectTime;
		}
	}

	//Effect
	private GameObject m_effect;

	public void EffectPlay( GameObject root )
	{
		// Plays only for ActivateType 0, at most once until EffectStop clears m_effect, and does
		// nothing for an empty path.
		if( ActivateType != 0 ){ return; }

		if( m_effect != null ){ return; }

		if( string.IsNullOrEmpty( EffectPath ) ){ return; }

		m_effect = EffectManager.Play( EffectPath, root );
	}

	public void EffectStop()
	{
		if( m_effect == null ){ return; }

		// Clearing the reference afterward lets EffectPlay spawn a new effect later.
		GameObject.Destroy( m_effect );

		m_effect = null;
	}

	private void InitAbnormalValue( int activate_type, int effect_type )
	{
		// Adds only when activate_type is nonzero and the table lists the type. It never resets,
		// so repeated calls accumulate.
		if( activate_type != 0 && StageCharacter.TacticsStateAbnormalScore.ContainsKey( ( SkillEffectType )effect_type ) )
		{
			StateAbnormalValue += StageCharacter.TacticsStateAbnormalScore[ ( SkillEffectType )effect_type ];
		}
	}
}
