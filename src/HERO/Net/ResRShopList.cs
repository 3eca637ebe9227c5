/*
 * Holds how many times each shop entry was bought, read from a JSON array of shop number and count
 * pairs.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResRShopList : ResponseBase
    {
        public ResRShopList()
        {}
        
        public class ShopList
        {
            public ShopList()
            {}

            public int shop_cn { get; set; }            //ショップ番号

            public int buy_count { get; set; }            //購入回数
        }


        public ShopList[] ShopLists { get; set; }//ショップリスト

        public override ResponseBase Parse(JsonReader json)
        {
            ShopLists = JsonMapper.ToObject<ShopList[]>(json);
            return this;
        }
    }
}
