/*
 * Holds the player's login bonus records, each with a bonus number, login time, pattern and day
 * number.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRLoginBonus : ResponseBase
	{
		public ResRLoginBonus()
		{}
        
        public class LoginBonus
        {
            public LoginBonus()
            {}
            public int login_bonus_cn { get; set; }                        //ログインボーナス番号

            public string login_time { get; set; }                            //ログイン時刻

            public int pattern { get; set; }

            public int no { get; set; }
        }

        public LoginBonus[] LoginBonuses { get; set; }        //ログインボーナス情報

        public override ResponseBase Parse(JsonReader json)
        {
            // Fills LoginBonuses on this instance and returns it.
            LoginBonuses = JsonMapper.ToObject<LoginBonus[]>(json);
            return this;
        }
	}
}
