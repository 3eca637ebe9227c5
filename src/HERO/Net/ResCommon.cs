/*
 * Holds the server time from the common response block; applying it hands that time string to
 * NetworkManager.UpdateTime.
 */
using LitJson;

namespace HERO.Net
{
	public class ResCommon : ResponseBase
	{
		public ResCommon()
		{}

		public string time { get; set; }                    //サーバー時間

		public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResCommon>(json);
        }

        public override void ApplyToLocal()
        {
			NetworkManager.SharedInstance.UpdateTime(time);
        }
	}
}
