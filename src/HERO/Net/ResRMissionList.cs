/*
 * Holds the player's missions read from a JSON array, each with code, status, progress and limit
 * time. Its fields are public fields rather than properties; LitJson fills both.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRMissionList : ResponseBase
	{
		public ResRMissionList()
		{}

        public class MissionList
        {
            public MissionList()
            {}
            public int mission_cn;    //ミッションコード過去に行った分だけ送る

            public int status;            //未達成＝1続行中＝2達成＝3報酬受取＝4（もう直し）

            public int progress;        //ミッションの進捗状況

            public string limit_time;    //期限切れ（アカウント付与（期限なしは”0000-00-00“）)
        }


        public MissionList[] MissionLists { get; set; }//ミッションリスト

        public override ResponseBase Parse(JsonReader json)
        {
            MissionLists = JsonMapper.ToObject<MissionList[]>(json);
            return this;
        }
	}
}
