/*
 * Holds the player's step position for each stepped gasha, with its step number and reset time,
 * read from a JSON array; applying it passes the object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDGashaStep : ResponseBase
	{
		public ResDGashaStep()
		{
		}

        public class GashaStep
        {
            public GashaStep()
            {}
            public int gasha_cn { get; set; }        //ガシャ番号

            public int step_no { get; set; }        //段階番号

            [NetworkUtil.ArrowNull]
            public string reset_time { get; set; }        //リセット時刻
        }

        public GashaStep[] GashaStepList { get; set; }

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }

		public override ResponseBase Parse(JsonReader json)
        {
            // Fills GashaStepList on this instance and returns it.
            GashaStepList = JsonMapper.ToObject<GashaStep[]>(json);
            return this;
        }
	}
}
