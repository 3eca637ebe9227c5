using UnityEngine;

namespace HERO
{
	/// <summary>
	/// アイテム
	/// </summary>
	public class ItemData : HeroContent
	{
		// 使用時の処理が決まっているアイテムの CN
		public enum Kind
		{
			AP_Level1 = 6,				// スタミナ回復(小)
			AP_Level2 = 7,				// スタミナ回復(中)
			AP_Full = 8,				// スタミナ全回復
			XCrisisItemLimitOne = 9,	// Xエナジー回復
			PoliceRadioLimited = 10,	// 警察無線(ヘルプクエスト更新)
			PoliceRadio = 11,			// 派遣を終了
		}

		// 効果で呼ぶアイテムの CN
		public enum ItemEffectType
		{
			POLICEWIRELESS = (int)Kind.PoliceRadioLimited,
		}

		private Net.ResDItem.Item m_resItemData;
		private Net.Master.MstItem.Item m_mstItemData;
		private int _count;
		public ItemData(Net.ResDItem.Item res)
		{
			UpdateFrom(res);
		}

		/// <summary>
		/// The count defaults to 1, and ItemID and GetTime stay unset.
		/// </summary>
		public ItemData(int cn, int count = 1)
		{
			ItemCN = cn;
			UpdateCount = count;
			Init();
		}

		/// <summary>
		/// アイテム管理ID
		/// </summary>
		public int ItemID { get; private set; }

		/// <summary>
		/// アイテムCN
		/// </summary>
		public int ItemCN { get; private set; }

		/// <summary>
		/// 取得日時
		/// </summary>
		public string GetTime { get; private set; }

		 /// <summary>
		/// アイテム所持数
		/// </summary>
		public override int Count
		{
			get
			{
				return _count;
			}
		}

		// 名前
		public override string Name
		{
			get
			{
				if (m_mstItemData == null)
				{
					return string.Empty;
				}

				return m_mstItemData.name;
			}
		}

		// 説明
		public override string Detail
		{
			get
			{
				if (m_mstItemData == null)
				{
					return string.Empty;
				}

				return m_mstItemData.detail;
			}
		}

		// コンテンツ種別
		public override int ContentType => 30;

		// コンテンツCN
		public override int ContentCN => ItemCN;

		/// <summary>
		/// 単位
		/// </summary>
		public string Unit
		{
			get
			{
				if (m_mstItemData == null)
				{
					return string.Empty;
				}

				return m_mstItemData.unit;
			}
		}

		/// <summary>
		/// フルネーム
		/// </summary>
		public string FullName
		{
			get
			{
				// For example, Name "Stone", Count 3 and Unit "pcs" give "Stone x3pcs", with no
				// space before the unit.
				return string.Format("{0} x{1}{2}", Name, Count, Unit);
			}
		}

		/// <summary>
		/// タイプ(1＝呪術書	2＝グロウ	3＝エクセルグロウ 4=装備・武器用グロウ)
		/// </summary>
		public int ItemType
		{
			get
			{
				if (m_mstItemData == null)
				{
					return 0;
				}
				return m_mstItemData.type;
			}
		}

		/// <summary>
		/// 所持数更新
		/// </summary>
		public int UpdateCount
		{
			set { _count = value; }
		}

		/// <summary>
		/// アイコンへのパス
		/// </summary>
		public string IconAssetPath
		{
			get
			{
				return GetIconAssetPath(ItemCN);
			}
		}

		/// <summary>
		/// アイコンへのパス
		/// </summary>
		public static string GetIconAssetPath(int _itemCN)
		{
			return string.Format("UI/icon/item_icon/{0}.png", _itemCN);
		}

		/// <summary>
		/// 呪術書の属性CN取得(0でなしの扱い)
		/// </summary>
		public int Attr
		{
			// Only type 1 items have an attribute. Every other type, or a missing master row,
			// gives 0.
			get
			{
				if(m_mstItemData == null)
				{
					return 0;
				}
				if(ItemType == 1)
				{
					return m_mstItemData.effect_cn;
				}
				return 0;
			}
		}

		/// <summary>
		/// 最大所持数
		/// </summary>
		public int LimitCount
		{
			get
			{
				if (m_mstItemData == null)
				{
					return 0;
				}
				return m_mstItemData.limit_num;
			}
		}

		/// <summary>
		/// 通信からの情報で更新
		/// </summary>
		public void UpdateFrom(Net.ResDItem.Item res)
		{
			m_resItemData = res;
			ItemID = m_resItemData.item_id;
			ItemCN = m_resItemData.item_cn;
			UpdateCount = m_resItemData.num;
			// The time comes from the cached common response, not from the item record, so every
			// item updated by the same response gets the same time.
			GetTime = HERO.Net.NetworkManager.ResponseCache.common.time;

			Init();
		}

		/// <summary>
		/// 初期化(取得用。引数はCN)
		/// </summary>
		private void Init()
		{
			m_mstItemData = Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(ItemCN);
		}
	}
} // end namespace
