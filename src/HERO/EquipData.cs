using UnityEngine;
using System.Collections.Generic;

namespace HERO
{
	/// <summary>
	/// 装着データクラス
	/// </summary>
    public class EquipData
    {
		// 保持変数
		private Net.ResDTeam.Equip m_resEquipData;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="res"></param>
		public EquipData(Net.ResDTeam.Equip res)
		{
			UpdateFrom (res);
		}

		/// <summary>
		/// 装着位置取得
		/// </summary>
		public int Position { get; private set; }

		/// <summary>
		/// 機体ID項目
		/// </summary>
		private int _modelId;

		/// <summary>
		/// 機体IDのプロパティ
		/// </summary>
		public int ModelID
		{
			get { return this._modelId; }
			set { this._modelId = value; }
		}

		/// <summary>
		/// Key=装着インデックス,Value=エネルギーIDのDictionary
		/// </summary>
		public Dictionary<int, int> EnergyIDList { get; private set; }

		/// <summary>
		/// 機体データ取得
		/// </summary>
		public ModelData ModelData { get; private set; }

		/// <summary>
		/// Key=装着インデックス,Value=エネルギーデータのDictionary
		/// </summary>
		public Dictionary<int, EnergyData> EnergyList { get; private set; }

		/// <summary>
		/// 属性取得
		/// </summary>
		public int Attr { get; private set; }

		/// <summary>
		/// ゲットエネルギーID・フロム・インデックス
		/// </summary>
		/// <returns>The energy I d from index.</returns>
		/// <param name="index">Index.</param>
		public int GetEnergyIDFromIndex(int index)
		{
			// Slots 1 to 10 are always filled by UpdateFrom, so 0 comes back for an index outside
			// that range or for an empty slot.
			if(EnergyIDList.ContainsKey(index) == false)
			{
				return 0;
			}

			return EnergyIDList[index];
		}

		/// <summary>
		/// エネルギーデータを取得
		/// </summary>
		/// <param name="index">エネルギーセットインデックス</param>
		/// <returns>エネルギーデータ</returns>
		public EnergyData GetEnergyDataFromIndex( int index )
		{
			// 指定インデックスのエネルギーデータが存在しない場合
			if(EnergyList.ContainsKey(index) == false)
			{
				return null;
			}

			return EnergyList[index];
		}
			
		/// <summary>
		/// データ更新
		/// </summary>
		/// <param name="res"></param>
		public void UpdateFrom(Net.ResDTeam.Equip res)
		{
			// レスポンスデータ保持
			this.m_resEquipData = res;
			// Every field is rebuilt from the response, so calling again replaces the whole state
			// instead of merging.
			Position = this.m_resEquipData.position;
			ModelID = this.m_resEquipData.model_id;

			// 機体データ初期化
			this.ModelData = Net.HERONetwork.ModelInfo.GetDataFromID(ModelID);

			Attr = this.m_resEquipData.attr;

			// 装着エネルギーIDの格納
			EnergyIDList = new Dictionary<int, int> ();
			// Slots 1 to 3 take the skill energy IDs and slots 4 to 10 the equip energy IDs; the
			// same numbering is used for EnergyList.
			EnergyIDList [1] = this.m_resEquipData.skill_energy_id1;
			EnergyIDList [2] = this.m_resEquipData.skill_energy_id2;
			EnergyIDList [3] = this.m_resEquipData.skill_energy_id3;
			EnergyIDList [4] = this.m_resEquipData.equip_energy_id1;
			EnergyIDList [5] = this.m_resEquipData.equip_energy_id2;
			EnergyIDList [6] = this.m_resEquipData.equip_energy_id3;
			EnergyIDList [7] = this.m_resEquipData.equip_energy_id4;
			EnergyIDList [8] = this.m_resEquipData.equip_energy_id5;
			EnergyIDList [9] = this.m_resEquipData.equip_energy_id6;
			EnergyIDList [10] = this.m_resEquipData.equip_energy_id7;

			// エネルギー格納用Dictionary作成
			this.EnergyList = new Dictionary<int, EnergyData>();

			// エネルギー格納処理 
			foreach(KeyValuePair<int,int> pair in EnergyIDList)
			{
				// エネルギーがセットされていない場合
				if (pair.Value == 0)
				{
					// ID 0 marks an empty slot, and it is left out of EnergyList.
					continue;
				}

				// エネルギーデータが取得できない場合
				EnergyData energyData = Net.HERONetwork.EnergyInfo.GetDataFromID (pair.Value);
				if (energyData == null)
				{
					// An ID with no loaded energy data is skipped too, so EnergyList may have gaps
					// where EnergyIDList does not.
					continue;
				}

				this.EnergyList[ pair.Key ] = energyData;
			}
		}
    }
}
