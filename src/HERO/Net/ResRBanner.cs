/*
 * Holds the banner list read from a JSON array, each banner with a location, image and link paths,
 * display order and start and end times kept as strings.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResRBanner : ResponseBase
    {

        public ResRBanner(){}
        
        public class Banner
        {
            public Banner()
            {}
            public int banner_cn { get; set; }        //バナーコード
            public int location { get; set; }        //表示位置
            public string image_path { get; set; }        //画像パス
            public string link_path { get; set; }        //リンクパス
            public int display_order { get; set; }        //表示順
            public string start_time { get; set; }        //開始時間
            public string end_time { get; set; }        //終了時間
        }

        public Banner[] banner { get; set; }

        public override ResponseBase Parse(JsonReader json)
        {
            // Fills banner on this instance and returns it; the order of the array is the server's
            // order, not display_order.
            banner = JsonMapper.ToObject<Banner[]>(json);
            return this;
        }
    }
}
