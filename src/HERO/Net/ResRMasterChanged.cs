/*
 * Takes the list of master tables the server reports as changed and turns each name into a
 * MasterData.ID value. Parse fills Datas from a JSON array, and ChangedMasterIDList builds a new
 * list from it on every read.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using HERO.Net.Master;

namespace HERO.Net
{
	/// <summary>
	/// 特殊処理のあるAPIクラスを置くファイル
	/// ※APIクラス（データ仕様書作成時に作られる"Res"で始まるクラス）の修正は無効なので注意
	/// </summary>
	#region マスタのデータ
	/// <summary>マスタのチェック</summary>
	public class ResRMasterChanged : ResponseBase
	{
		public ResRMasterChanged()
		{
		}

		/// <summary>更新のあったマスタIDリスト</summary>
		public List<MasterData.ID> ChangedMasterIDList
		{
			get
			{
				if ( this.Datas == null )
					return new List<MasterData.ID>();
				if ( this.Datas.Count == 0 ) 
					return new List<MasterData.ID>();

				var _retList = new List<MasterData.ID>();
				foreach (var item in this.Datas)
				{
					var _type = item.name;
					try
					{
						// Finds the nested enum type by name and parses the name case-sensitively.
						// A name with no matching member throws, is logged and is skipped, so the
						// result can be shorter than Datas.
						MasterData.ID _result = (MasterData.ID)Enum.Parse(Type.GetType("HERO.Net.Master.MasterData+ID"), _type);
					    _retList.Add(_result);
					}
					catch
					{
						UnityEngine.Debug.Log(string.Format("illegal master data name :{0}", _type));
					}
				}
				return _retList;			
			}
		}

		/// <summary>update対象マスタリスト				</summary>
		public List<MasterChanged> Datas { get; set; }

        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            Datas = JsonMapper.ToObject<List<MasterChanged>>(json);
            return this;            
        }

		/// <summary>MasterChangedクラス </summary>
        public class MasterChanged{
            public MasterChanged() { }

            /// <summary>MasterDataManager.SharedInstance.SetMasterDataから使用			                </summary>
			public string name { get; set; }       
        }
	}
	#endregion
}
