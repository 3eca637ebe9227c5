using UnityEngine;
using System.Collections.Generic;

namespace HERO
{
	/// <summary>
	/// チームインフォクラス
	/// </summary>
	public class TeamInfo
	{
		// クラスの初期化
		public TeamInfo()
		{
			TeamList = new List<TeamData> ();
		}

		/// <summary>
		/// Teamデータのリスト取得
		/// </summary>
		public List<TeamData> TeamList { get; private set; }
        
		/// <summary>
		/// メインチームのデータ取得
		/// （有効なメインチームは一つのみなので、見つかり次第返す）
		/// </summary>
		/// <returns>TeamData</returns>
		public TeamData GetDataFromMain( int type = 1 )
		{
			// Returns the first team that is main and of the given type, or null when none is.
			return TeamList.Find( i=>i.IsMain && i.TeamType == type );
		}

		/// <summary>
		/// チーム番号でデータを検索
		/// </summary>
		/// <param name="team_no">チーム番号</param>
		/// <returns>一致したデータ</returns>
		public TeamData GetDataFromTeamNo(int team_no , int type = 1)
		{
			return TeamList.Find( i=>i.TeamNo == team_no && i.TeamType == type );
		}

		/// <summary>
		/// データ更新(TeamInfo)
		/// </summary>
		/// <param name="res"></param>
		public void UpdateFrom( Net.ResDTeam res )
		{
			// Teamデータ更新
			foreach( Net.ResDTeam.Team resTeam in res.TeamList)
			{
				// A team is matched by number and type together, and is updated in place so
				// references held elsewhere stay valid.
				TeamData teamData = GetDataFromTeamNo( resTeam.team_no, resTeam.type);
				
				// 見つかったので情報を更新
				if(teamData != null)
				{
					teamData.UpdateFrom( resTeam );
				}
				// 該当データが見つからなかったので追加
				else
				{
					// Teams missing from the response are kept; this loop only updates or adds.
					TeamList.Add( new TeamData( resTeam ) );
				}
			}
		}
		
		/// <summary>
		/// エネルギーのチーム装着状況取得
		/// </summary>
		/// <param name="energyID">エネルギーID</param>
		/// <returns>チーム装着中かどうか</returns>
		public bool IsEquip( int energyID )
		{
			// チーム内にエネルギーがセットされているか確認
			foreach( TeamData teamData in TeamList )
			{
				foreach( EquipData equipData in teamData.EquipList )
				{
					// Looks through every slot of every team, including the empty ones.
					if( equipData.EnergyIDList.ContainsValue( energyID ) )
					{
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
