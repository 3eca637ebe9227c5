/*
 * Holds the create code issued when an account is created provisionally; Parse returns a new
 * mapped object.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRPreCreate : ResponseBase
	{
		public ResRPreCreate()
		{}

        public string create_code { get; set; }        //生成コード

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRPreCreate>(json);
        }
	}
}
