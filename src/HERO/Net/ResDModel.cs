/*
 * Holds the player's owned models (ID, model number, rarity, time obtained) read from a JSON
 * array; applying them passes the object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDModel : ResponseBase
	{
		public ResDModel()
		{
		}

        public class Model
        {
            public Model()
            {}
            public int model_id { get; set; }

            public int model_cn { get; set; }

            public int rarity { get; set; }

            public string obtain_time { get; set; }
        }

        public Model[] ModelList;

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }

		public override ResponseBase Parse(JsonReader json)
        {
            // Fills ModelList on this instance and returns it.
            ModelList = JsonMapper.ToObject<Model[]>(json);
            return this;
        }
	}
}
