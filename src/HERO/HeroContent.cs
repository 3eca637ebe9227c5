/*
 * Common base for displayable contents, with shared count, name, detail, type and CN properties,
 * plus static factories that turn a content type and CN into a concrete instance. GetContentInfo
 * returns the owned instances from network info where the type has them, CreateContentInfo builds
 * fresh objects, and Create builds from a present record. Any type with no matching case yields
 * null.
 */
namespace HERO
{
	/// <summary>
	/// 以下に示すコンテンツが実装しているプロパティをまとめたこのクラスを継承する
	/// ・ユニット限定解放アイテム　ModelData.cs
	/// ・欠片	HeroSoulData.cs
	/// ・ストーン	ItemData.cs
	/// ・精霊	EnergyData.cs
	/// </summary>
	public abstract class HeroContent
	{
		/// <summary>
		/// 個数
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// 名前
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// 説明
		/// </summary>
		public abstract string Detail { get; }

		/// <summary>
		/// コンテンツ種別
		/// </summary>
		public abstract int ContentType { get; }

		/// <summary>
		/// コンテンツCN
		/// </summary>
		public abstract int ContentCN { get; }

		/// <summary>
		/// コンテンツ取得
		/// プレゼントデータではなく、所持数情報として取得したいときはこちら
		/// </summary>
		public static HeroContent GetContentInfo(int content_type, int content_cn)
		{
			// Only the hero soul case creates a new object; the item, model and energy cases
			// return shared instances from the owned lists, and the energy case returns null when
			// no owned energy has that CN.
			switch ((ContentType)content_type)
			{
				case HERO.ContentType.HeroSoul: return new HeroSoulData(content_cn);
				case HERO.ContentType.Item: return Net.HERONetwork.ItemInfo.GetDataFromCN(content_cn);
				case HERO.ContentType.Model: return Net.HERONetwork.ModelInfo.GetDataFromCN(content_cn);
				case HERO.ContentType.Energy: return Net.HERONetwork.EnergyInfo.GetDataFromCN(content_cn);
				default: return null;
			}
		}

		/// <summary>
		/// コンテンツ取得
		/// データ情報として取得したいときはこちら
		/// //　Net.HERONetwork.EnergyInfo.GetDataFromCNで取得するとIDが変わるためこちらは消さない
		/// </summary>
		public static HeroContent CreateContentInfo(int content_type, int content_cn)
		{
			switch ((ContentType)content_type)
			{
				case HERO.ContentType.HeroSoul: return new HeroSoulData(content_cn);
				case HERO.ContentType.Item: return new ItemData(content_cn);
				case HERO.ContentType.Model: return new ModelData(content_cn);
				// Builds an unowned energy at level 1 and skill level 1 with a newly generated ID,
				// separate from any owned copy.
				case HERO.ContentType.Energy: return new EnergyData(content_cn);
				default: return null;
			}
		}

		/// <summary>
		/// 一覧表示プレゼントデータからコンテンツ取得
		/// </summary>
		public static HeroContent Create(Net.ResDPresent.Present dPresent)
		{
			// A null present, or a type with no case, returns null.
			HeroContent content = null;
			if (dPresent != null)
			{
				switch ((ContentType)dPresent.content_type)
				{
					case HERO.ContentType.HeroSoul:
						content = new HeroSoulData(dPresent.content_cn);
						break;
					case HERO.ContentType.Item:
						content = new ItemData(dPresent.content_cn);
						break;
					case HERO.ContentType.Energy:
						// Unlike CreateContentInfo, the present's level and skill level are kept.
						content = new EnergyData(dPresent.content_cn, dPresent.Level, dPresent.SkillLv);
						break;
					case HERO.ContentType.Model:// 今のところはガシャ表示・獲得なしのためModelに遷移することはないが保険で
						content = new ModelData(dPresent.content_cn);
						break;
				}
			}
			return content;
		}
	}
} // end namespace
