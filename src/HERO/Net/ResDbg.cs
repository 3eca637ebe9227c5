/*
 * Holds the TRACE and MESSAGE strings of a debug reply; Parse returns a new mapped object, not
 * this instance.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    //デバッグ用レスポンス
    public class ResDbg : ResponseBase
    {
        public ResDbg()
        { }

        public string TRACE { set; get; }
        public string MESSAGE { set; get; }

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResDbg>(json);
        }
    }
}
