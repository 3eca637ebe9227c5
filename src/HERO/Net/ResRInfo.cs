/*
 * Holds one notice entry: its kind, last change time and URL; Parse returns a new mapped object.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResRInfo : ResponseBase
    {
        // お知らせ情報
        public ResRInfo()
        {
        }

        public int info_cn { get; set; }//お知らせの種類

        public string last_modified_time { get; set; }//更新日時

        public string url { get; set; }

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRInfo>(json);
        }
    }
}
