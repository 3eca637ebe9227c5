/*
 * Holds the rewards granted for a login bonus, one row per item with its content type, item number
 * and count, read from a JSON array.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRLoginBonusReward : ResponseBase
	{
		public ResRLoginBonusReward()
		{}

        public class LoginBonusReward
        {
            public LoginBonusReward()
            {}
        	
            public int content_type { get; set; }        //アイテムの種類

            public int content_cn { get; set; }        //該当アイテム番号

            public int num { get; set; }        //アイテム数
        }

        public LoginBonusReward[] LoginBonusRewards { get; set; }//指定したログイン番号の情報、報酬付与

        public override ResponseBase Parse(JsonReader json)
        {
            LoginBonusRewards = JsonMapper.ToObject<LoginBonusReward[]>(json);
            return this;
        }
	}
}
