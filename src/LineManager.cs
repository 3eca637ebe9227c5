/*
 * Picks a random line entry for a character and scene from master data, narrowed by its relation
 * rank toward a target character when one is given.
 */
using System.Collections.Generic;
using HERO;
using HERO.Net.Master;
using HERO.Net;

/// <summary>
/// ライン管理
/// </summary>
public static class LineManager
{
	// ライン定型データを取得
	public static MstLine.Data GetLineData(int scene, int char_cn, int target_char_cn = 0)
	{
		List<MstLine.Data> data_list = new List<MstLine.Data>();
		int rank = 0;

		// Rank is 0 without relation data; lines for this target fall back to those with target 0,
		// and an unknown target leaves the list empty, so null is returned.
		if(target_char_cn != 0)
		{
			CharData char_data = HERONetwork.CharInfo.GetDataFromCN(target_char_cn);
			if(char_data != null)
			{
				var rel_data = char_data.GetRelationDataFromCN(char_cn);
				if(rel_data != null)
				{
					rank = rel_data.Rank;
				}

				data_list.AddRange(MasterDataManager.Master.m_line.GetAllDataFromCN(char_cn, scene, target_char_cn, rank));

				if(data_list.Count <= 0)
				{
					data_list.AddRange(MasterDataManager.Master.m_line.GetAllDataFromCN(char_cn, scene, 0, rank));
				}
			}
		}
		else
		{
			data_list.AddRange(MasterDataManager.Master.m_line.GetAllDataFromCN(char_cn, scene, 0, 10));
		}

		if(data_list.Count <= 0)
		{
			return null;
		}

		// Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
		// picked.
		int rnd = UnityEngine.Random.Range(0, data_list.Count);
		return data_list[rnd];
	}

	// ライン定型データを再取得
	public static MstLine.Data GetLineData(int scene, int char_cn, MstLine.Data line_data)
	{
		if(line_data == null)
		{
			return null;
		}

		CharData char_data = HERONetwork.CharInfo.GetDataFromCN(char_cn);
		if(char_data == null)
		{
			return null;
		}

		// First looks for the entry with the old line's target and rank in this scene; otherwise a
		// random line with no target is picked.
		MstLine.Data new_data = MasterDataManager.Master.m_line.GetDataFromCN(char_cn, scene, line_data.char_cn, line_data.rank);
		if(new_data != null)
		{
			return new_data;
		}

		return GetLineData(scene, char_cn, 0);
	}
}
