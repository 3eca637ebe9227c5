using UnityEngine;
using System.Collections.Generic;
using HERO.Net;

namespace HERO
{
	/// <summary>
	/// チームデータクラス
	/// </summary>
	public class TeamData
	{
		// 保持変数
		private Net.ResDTeam.Team m_resTeamData;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="res"></param>
		public TeamData( Net.ResDTeam.Team res )
		{
			UpdateFrom (res);
		}

		/// <summary>
		/// チームID取得
		/// </summary>
		public int TeamID { get; private set; }
        
		/// <summary>
		/// チーム管理No取得
		/// </summary>
		public int TeamNo { get; private set; }
        
		/// <summary>
		/// チーム種別取得
		/// </summary>
		public int TeamType { get; private set; }
        
		/// <summary>
		/// チームLv取得
		/// </summary>
		public int TeamLevel { get; private set;}

		/// <summary>
		/// チーム名セット＆ゲット
		/// </summary>
		public string Name { get; set;}
        
		/// <summary>
		/// メインチームフラグ取得
		/// </summary>
		public bool IsMain { get; private set; }
        
		/// <summary>
		/// 装着データリスト取得
		/// </summary>
		public List<EquipData> EquipList { get; private set; }

		/// <summary>
		/// キャラクターリスト取得
		/// </summary>
		public List<CharacterData> CharacterList { get; private set; }

		/// <summary>
		/// 位置から装着データ取得
		/// </summary>
		/// <param name="position">チーム内の位置</param>
		/// <returns>装着データ</returns>
		public EquipData GetEquipDataFromPosition( int position )
		{
			// Returns null when no equip sits at that position.
			return EquipList.Find (i=>i.Position == position);
		}

		/// <summary>
		/// 位置からキャラクターデータ取得
		/// </summary>
		/// <param name="position">位置</param>
		/// <returns>キャラクターデータ</returns>
		public CharacterData GetCharacterDataFromPosition( int position )
		{
			return this.CharacterList.Find(i => (int)i.Position == position);
		}
        
		/// <summary>
		/// データ更新
		/// </summary>
		/// <param name="res"></param>
		public void UpdateFrom( Net.ResDTeam.Team res )
			{
			// レスポンスデータ保持
			this.m_resTeamData = res;
			
			// 保持変数
			TeamID = this.m_resTeamData.team_id;
			TeamNo = this.m_resTeamData.team_no;
			TeamType = this.m_resTeamData.type;
			Name = this.m_resTeamData.name;
			// Any non-zero main value counts as the main team.
			IsMain = (this.m_resTeamData.main == 0)? false : true;

			// 装着データ格納Listを作成
			EquipList = new List<EquipData>();

			this.CharacterList = new List<CharacterData>();

			// 装着データ格納
			foreach( Net.ResDTeam.Equip resEquip in this.m_resTeamData.equip )
			{
				// 空（登録体が存在しなかった場合）の場合は、破棄して次の処理を
				if(resEquip.model_id == 0)
				{
					// Slots with model ID 0 are empty and get neither an EquipData nor a
					// CharacterData.
					continue;
				}

				// 装着データを格納
				EquipData equipData = new EquipData( resEquip );
				EquipList.Add( equipData );

				// キャラクターデータを新規作成
				CharacterData characterData = new CharacterData(equipData);
				// EquipList and CharacterList are filled in step, one character per equip, in
				// response order.
				this.CharacterList.Add(characterData);
			}
            
			// チームLv算出
			TeamLevel = CalcTeamLevel();
		}

		/// <summary>
		/// チームレベル算出
		/// </summary>
		/// <returns>チームレベル</returns>
		private int CalcTeamLevel( )
		{
			// Team level is the sum of each character's total power, each cut to a whole number
			// first; 10.9 plus 20.9 gives 30.
			float teamLevel = 0.0f;
			
			foreach( CharacterData characterData in this.CharacterList )
			{
                teamLevel += (int)characterData.TotalPower;
            }
			
			// With no characters the level is 0.
			return (int)teamLevel;
		}

		/// <summary>
		/// レア度補正値取得
		/// </summary>
		/// <param name="rarity">レア度</param>
		/// <returns>レア度補正値</returns>
		private int GetRarityCorrection( int rarity )
		{
			if( rarity > 5 )
			{
				// The cast cuts off the fraction, so rarity 6 (1.05) and rarity 4 (0.95) both come
				// out as 1 and 0.
				return (int)((rarity - 5) * 0.05 + 1);
			}
			else if( rarity < 5 )
			{
				return (int)(1 - (5 - rarity) * 0.05);
			}
			return 1;
		}
        
		/// <summary>
		/// 指定した位置のイベントボーナスキャラクター取得
		/// </summary>
		/// <param name="position">チーム内の位置</param>
		/// <param name="eventBonusList">イベントボーナスリスト</param>
		/// <returns>イベントボーナスリスト</returns>
		public List<EventBonusData> GetEventBonusEnergyList( int position, List<EventBonusData> eventBonusList )
		{
			CharacterData characterData = GetCharacterDataFromPosition( position );

			if( characterData == null )
			{
				// An empty list is returned for an unused position, so callers never get null.
				return new List<EventBonusData>();
			}

			return characterData.GetEventBonusEnergyList( eventBonusList );
		}

	}
}
