/*
 * Describes the hero soul currency as a display master whose limit, name, unit, icon path and
 * content type are constants. Only the content number varies per instance, and it is set once in
 * the constructor; MstContentBase.GetContentMst creates a fresh instance for each HeroSoul lookup.
 */
using LitJson;

namespace HERO.Net.Master
{
    /// <summary>
    /// 英雄魂
    /// </summary>
    public class MstHeroSoul : MstContentBase
    {
        /// <summary>
        /// 上限
        /// </summary>
        public static readonly int s_limitNum = 9999;


        public static readonly string s_name = ("英雄魂");

        public static readonly string s_unit = ("個");

        public static readonly string s_detail = ("ガシャ・アイテム購入で使用する\nアプリ専用通貨");

        private int contentCN;

        public MstHeroSoul(int _contentCN)
        {
            this.contentCN = _contentCN;
        }

        /// <summary>
        /// Returns the shared 9999 cap for every instance, whatever content number it holds.
        /// </summary>
        public override int LimitCount
        {
            get
            {
                return s_limitNum;
            }
        }

        public override string Name
        {
            get
            {
                return s_name;
            }
        }

        public override string Unit
        {
            get
            {
                return s_unit;
            }
        }

        public override string IconPath
        {
            get
            {
                return "UI/icon/item_icon/0.png";
            }
        }

        public override int ContentType
        {
            get
            {
                return (int)HERO.ContentType.HeroSoul;
            }
        }

        public override int ContentCN
        {
            get
            {
                return this.contentCN;
            }
        }
    }
}
