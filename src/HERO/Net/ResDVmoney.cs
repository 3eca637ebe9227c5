/*
 * Holds the player's free and purchased soul counts; Parse returns a new mapped object and
 * applying it passes the object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
    // プレイヤーが所持しているVアイテム（マナ）の数量
    public class ResDVmoney : ResponseBase
	{
		public ResDVmoney()
		{
		}

        public int free { get; set; }                //無償英雄魂の所持数

        public int purchased { get; set; }        //有償英雄魂の所持数

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }

		public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResDVmoney>(json);
        }
	}
}
