/*
 * Holds the code and message of an info reply; Parse returns a new mapped object, so the caller
 * keeps the returned value.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResInfo : ResponseBase
    {
        public ResInfo()
        {
        }

        public string code { get; set; }

        public string message { get; set; }

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResInfo>(json);
        }
    }
}
