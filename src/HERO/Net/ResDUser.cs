/*
 * Holds the player profile: ID, name, rank, experience, the AP and BP values with their update
 * times, energy box size and raid points. Applying it first passes the object to
 * HERONetwork.UpdateFrom and then stores a non-empty user ID in the local account.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDUser : ResponseBase
	{
		public ResDUser()
		{
		}

        public string user_id { get; set; }                //ユーザーID

        public string name { get; set; }                    //ユーザー名

        public int rank { get; set; }                            //リミット開放

        public int season { get; set; }                        //所属し始めたシーズン

        public int exp { get; set; }                            //経験値

        public int stamina_now { get; set; }              //AP現在値

        public string stamina_upd { get; set; }      //AP更新時刻

        public int exbattle_now { get; set; }            //BP現在値

        [NetworkUtil.ArrowNull]
        public string exbattle_upd { get; set; }    //BP更新時刻
        public int boxmax_energy { get; set; }    //エナジーボックス最大数
        public int raid_now { get; set; }            //対レイド戦ポイント

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);

            // An empty or missing user_id leaves the stored account ID as it was.
            if (!string.IsNullOrEmpty(user_id))
            {
                HERONetwork.UserAccount.ApplyUserID(user_id);
            }
            
        }

		/// <summary>
		/// Wraps the serialized profile under a "USER" key, so a profile with name "A" gives
		/// {"USER":{..."name":"A"...}}.
		/// </summary>
		public override string GetDebugJson()
		{
			string debugJson = "{\"USER\":";
		    debugJson += JsonMapper.ToJson(this);
			debugJson += "}";
        	return debugJson;
		}
		
		public override ResponseBase Parse(JsonReader json)
        {
            // Returns a new object built by JsonMapper, not this instance, so callers must keep
            // the return value.
            return JsonMapper.ToObject<ResDUser>(json);
        }
	}
}
