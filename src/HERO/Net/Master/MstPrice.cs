/*
 * Holds price master rows parsed from JSON, each row naming a content type, content cn and amount
 * under a price_cn that several rows may share. The lookups scan data in order and return the
 * first row that fits, or null. GetAllDataFromPriceCN returns every row of one price_cn, or an
 * empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstPrice : MasterDataMember
    {
        // 支払いの content_type
        public static class ContentType
        {
            /// <summary>
            /// The constants reuse MstPresent.MstPresentSetContentType values, so they compare
            /// directly with Price.content_type.
            /// </summary>
            public const int Gem = (int)MstPresent.MstPresentSetContentType.Material;      // 英雄魂
            public const int Koin = (int)MstPresent.MstPresentSetContentType.Item;         // アイテム
            public const int Hero = (int)MstPresent.MstPresentSetContentType.ItemWithOverflowDestination;
        }

        public class Price
        {
            public int id { get; set; }
            public int price_cn { get; set; }
            public int approach { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
        }

        public string ver { get; set; }

        public List<Price> data { get; set; }

        public MstPrice()
        {
        }

        public Price GetDataFromCN(int cn)
        {
            return data.Find(i => i.price_cn == cn);
        }

        /// <summary>
        /// Uses the same predicate as GetDataFromCN, so both return the same row.
        /// </summary>
        public Price GetDataFromPriceCN(int price_cn)
        {
            return data.Find(i => i.price_cn == price_cn);
        }

        public Price GetDataFromPriceCNAndContentType(int price_cn, int content_type)
        {
            return data.Find(i => i.price_cn == price_cn && i.content_type == content_type);
        }

        public List<Price> GetAllDataFromPriceCN(int price_cn)
        {
            return data.FindAll(i => i.price_cn == price_cn);
        }

        /// <summary>
        /// Ignores price_cn, so a content used in several prices yields whichever row comes first.
        /// </summary>
        public Price GetDataFromContentTypeAndContentCN(int content_type, int content_cn)
        {
            return data.Find(i => i.content_type == content_type && i.content_cn == content_cn);
        }

        public Price GetDataFromPriceCNAndContentCN(int price_cn, int content_cn)
        {
            return data.Find(i => i.price_cn == price_cn && i.content_cn == content_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstPrice>(json);
        }
    }
}
