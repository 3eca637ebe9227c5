/*
 * Holds the receive status of each present the player chose, one row per present ID.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRPresentReceive : ResponseBase
	{
		public ResRPresentReceive()
		{}

        public class PresentReceive
        {
            public PresentReceive()
            {}
            public int present_id { get; set; }

            public int status { get; set; }
        }

        public PresentReceive[] PresentReceives { get; set; }//複数選択に対応（複数あれば複数返す）

        public override ResponseBase Parse(JsonReader json)
        {
            // Fills PresentReceives on this instance and returns it.
            PresentReceives = JsonMapper.ToObject<PresentReceive[]>(json);
            return this;
        }
	}
}
