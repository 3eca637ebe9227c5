/*
 * Turns a content type and content number into a display master that gives limit, name, unit,
 * icon, type and number through one abstract shape. GetContentMst casts the type to
 * HERO.ContentType, then either builds a fixed-value MstHeroSoul or fetches the row from the
 * matching table of MasterDataManager.Master.
 */
using HERO;

namespace HERO.Net.Master
{
    /// <summary>
    /// マスターコンテンツ表記ベースクラス
    /// </summary>
    public abstract class MstContentBase
    {
        public abstract int LimitCount { get; }
        public abstract string Name { get; }
        public abstract string Unit { get; }
        public abstract string IconPath { get; }
        public abstract int ContentType { get; }
        public abstract int ContentCN { get; }

        /// <summary>
        /// Masterデータからコンテンツ表示用マスターを取得する
        /// </summary>
        /// <param name="content_type"></param>
        /// <param name="content_cn"></param>
        /// <returns></returns>
        public static MstContentBase GetContentMst(int content_type, int content_cn)
        {
            // Any value other than HeroSoul, Item, Model and Energy falls to the default branch
            // and yields null, so callers must check the result.
            switch ((HERO.ContentType)content_type)
            {
                case HERO.ContentType.HeroSoul:
                    return new MstHeroSoul(content_cn);
                case HERO.ContentType.Item:
                    {
                        return MasterDataManager.Master.m_item.GetDataFromCN(content_cn);
                    }
                case HERO.ContentType.Model:
                    {
                        return MasterDataManager.Master.m_model.GetDataFromCN(content_cn);
                    }
                case HERO.ContentType.Energy:
                    {
                        return MasterDataManager.Master.m_energy.GetDataFromCN(content_cn);
                    }
                default:
                    break;
            }

            return null;
        }
    }
}
