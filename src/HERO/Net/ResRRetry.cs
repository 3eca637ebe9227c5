/*
 * Holds how many retries were made and how many remain; Parse returns a new mapped object.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRRetry : ResponseBase
	{
		public ResRRetry()
		{}

		//リトライ回数を返す
		
        //・リトライした回数: now_count
        //・残りリトライ回数: rest_count

        public int now_count { get; set; }

        /// <summary>
        /// Nullable, so a missing or null value stays null rather than reading as 0.
        /// </summary>
        public int? rest_count { get; set; }

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRRetry>(json);
        }
	}
}
