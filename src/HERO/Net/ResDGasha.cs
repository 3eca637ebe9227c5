/*
 * Holds the player's per-gasha draw records (ID, draw time, draw count) read from a JSON array;
 * applying them passes the whole object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDGasha : ResponseBase
	{
		public ResDGasha()
		{
		}

        public class Gasha
        {
            public Gasha()
            {}
            public int gasha_id { get; set; }        //ガシャID

            [NetworkUtil.ArrowNull]
            public string draw_time { get; set; }        //抽選時刻

            public int draw_cnt { get; set; }        //抽選回数
        }

        public Gasha[] GashaList { get; set; }

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }

		public override ResponseBase Parse(JsonReader json)
        {
            // Fills GashaList on this instance and returns it.
            GashaList = JsonMapper.ToObject<Gasha[]>(json);
            return this;
        }
	}
}
