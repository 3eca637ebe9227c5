/*
 * Holds the login details returned by a transfer, nested in an r_login object.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRTransfer : ResponseBase
	{
		public ResRTransfer()
		{
		}

        public ResRLogin r_login { get; set; }                //ログイン情報

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRTransfer>(json);
        }
	}
}
