/*
 * Maps the client settings record from JSON: an optional client version plus the API and asset
 * base URLs. Parse returns a new instance read by LitJson rather than filling this one.
 */
using LitJson;


namespace HERO.Net.Master
{
    public class MstClient : MasterDataMember
    {
        public int? client_version
        {
            get;
            set;
        }

        public string api_url
        {
            get;
            set;
        }

        public string assets_url { get; set; }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstClient>(json);
        }
    }
}
