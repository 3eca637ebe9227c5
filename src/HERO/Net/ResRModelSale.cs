/*
 * Reads the rewards from selling models. Each array element is itself a ResRModelSale that only
 * uses its three reward fields; the parsing instance keeps them in ModelSaleList and its own
 * fields stay 0.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResRModelSale : ResponseBase
    {
        // モデル売却
        public ResRModelSale[] ModelSaleList;

        public ResRModelSale()
        {}
        
        public int content_type { get; set; }      //アイテムの種類
        
        public int content_cn { get; set; }      //該当アイテム番号
        
        public int num { get; set; }      //アイテム数

        public override ResponseBase Parse(JsonReader json)
        {
            ModelSaleList = JsonMapper.ToObject<ResRModelSale[]>(json);
            return this;
        }
    }
}
