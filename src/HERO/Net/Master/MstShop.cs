/*
 * Holds the shop master: shop entries with type, pickup flag, optional sales window, purchase
 * limit, platform and store product id, plus the goods each shop grants keyed by shop_cn. Lookups
 * join the two lists through shop_cn. IsSaleTime combines both lists with the current platform and
 * NetworkManager.ServerTime. It decides whether any matching pickup shop that is open right now
 * sells hero soul with content number 1. Parse builds a new instance from JSON with LitJson.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace HERO.Net.Master
{
    public class MstShop : MasterDataMember
    {
        #region クラス定義
        public class Data
        {
            public List<Shop> shop { get; set; }
            public List<ShopGoods> shop_goods { get; set; }
        }

        /// <summary>
        /// ショップマスター情報.
        /// </summary>
        public class Shop
        {
            public int id { get; set; }
            public int shop_cn { get; set; }        //!< ショップを一意に特定するためのコンテンツナンバー
            public int type { get; set; }           //!< ショップの種類　真クエストチケットやアイテム等
            public int pickup { get; set; }         //!< ショップのピックアップ商品
            public string name { get; set; }        //!< ショップ名
            public string detail { get; set; }      //!< ショップの商品説明
            public int display_order { get; set; }  //! < ショップの表示順
            [NetworkUtil.ArrowNullAttribute]
            public string start_time { get; set; }  //!< ショップ開店時刻　なければ常時開店する
            [NetworkUtil.ArrowNullAttribute]
            public string end_time { get; set; }    //!< ショップ閉店時刻　なければ常時開店する
            public int? limit_buy { get; set; }      //!< １プレイヤーの１商品の購入可能数　0なら無制限
            public string product_id { get; set; }  //!< GooglePlayに登録した製品ID
            public int platform { get; set; }       //!< プラットフォーム
            public int price_cn { get; set; }       //!< 真クエストチケットを２枚購入したとき課金プレミアムを２０分追加などのキャンペーン
            public int ranking_pt_item_cn { get; set; } //!< 対象月の交換済状態取得用cn
        }

        /// <summary>
        /// ショップ商品マスター情報.
        /// </summary>
        public class ShopGoods
        {
            public int id { get; set; }
            public int shop_cn { get; set; }        //!< ショップを一意に特定するためのコンテンツナンバー
            public int content_type { get; set; }   //!< 商品のコンテンツタイプ
            public int content_cn { get; set; }     //!< 商品のコンテンツナンバー
            public int num { get; set; }            //!< 商品の量
        }
        #endregion クラス定義


        #region 関数
        /// <summary>
        /// Builds the icon path from the shop number alone; shop 12 gives UI/icon/shop/12.png.
        /// </summary>
        public static string GetIconAssetPath(int shopCN)
        {
            return string.Format("UI/icon/shop/{0}.png", shopCN);
        }

        public MstShop.Shop GetShopDataFromCN(int cn)
        {
            return this.data.shop.Find(i => i.shop_cn == cn);
        }

        public MstShop.ShopGoods GetShopGoodsDataFromCN(int cn)
        {
            // Returns only the first goods row of the shop; shops granting several items need
            // GetShopGoodsDataListFromCN.
            return this.data.shop_goods.Find(i => i.shop_cn == cn);
        }

        public List<ShopGoods> GetShopGoodsDataListFromCN(int cn)
        {
            return this.data.shop_goods.FindAll(i => i.shop_cn == cn);
        }

        /// <summary>
        /// セール中商品があるかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSaleTime()
        {
            List<Shop> list = null;
            // Only Android and iOS build a candidate list. Any other platform id leaves list null,
            // and the method returns false. The two filters are identical apart from the platform
            // they compare.
            if (NetworkDefine.PlatformID == (int)Platform.AndroidID)
            {
                // The null checks come before DateTime.Parse in the && chain, so rows without a
                // start or end time are skipped rather than parsed. The window is inclusive at
                // both ends, and a null limit_buy also excludes the row.
                list = this.data.shop.FindAll(i => i.pickup == 1 &&
                                                    i.type == 1 &&
                                                    i.start_time != null &&
                                                    i.end_time != null &&
                                                    System.DateTime.Parse(i.start_time) <= NetworkManager.ServerTime &&
                                                    NetworkManager.ServerTime <= System.DateTime.Parse(i.end_time) &&
                                                    i.limit_buy != null &&
                                                    i.platform == (int)Platform.AndroidID);
            }
            else if (NetworkDefine.PlatformID == (int)Platform.iOSID)
            {
                list = this.data.shop.FindAll(i => i.pickup == 1 &&
                                                    i.type == 1 &&
                                                    i.start_time != null &&
                                                    i.end_time != null &&
                                                    System.DateTime.Parse(i.start_time) <= NetworkManager.ServerTime &&
                                                    NetworkManager.ServerTime <= System.DateTime.Parse(i.end_time) &&
                                                    i.limit_buy != null &&
                                                    i.platform == (int)Platform.iOSID);
            }

            if (list == null)       // 商品データがない場合は、セールを出さない
            {
                return false;
            }

            foreach (var shop in list)
            {
                // A shop counts only if one of its goods rows is hero soul with content number 1.
                // The first such shop ends the search with true, and an empty list falls through
                // to false.
                ShopGoods goods = this.data.shop_goods.Find(i => i.shop_cn == shop.shop_cn && i.content_type == (int)ContentType.HeroSoul && i.content_cn == 1);
                if (goods != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstShop>(json);
        }
        #endregion 関数

        #region プロパティ
        public string ver { get; set; }
        public MstShop.Data data { get; set; }
        #endregion プロパティ
    }
}
