/*
 * Holds a warning's code and message; Parse returns a new mapped object.
 */
using LitJson;

namespace HERO.Net
{
	public class ResWarning : ResponseBase
	{
		public ResWarning()
		{}

		public string code { get; set; }        //エラーコード

		public string message { get; set; }    //警告メッセージ

		public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResWarning>(json);
        }
	}
}
