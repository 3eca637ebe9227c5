/*
 * Pairs a master shop entry with its goods and the user's purchase count.
 */
using System.Collections.Generic;
using HERO.Net.Master;

/// <summary>
/// ショップと交換所で使用する共通データ
/// </summary>
public class ShopInfoData
{
    //共通の構造体
    public MstShop.Shop shop;
    public List<MstShop.ShopGoods> shop_goods;
    public int buy_count;

    /// <summary>残りの購入可能数量</summary>
    public int LimitBuy {
        get {
            // A null or 0 limit gives 0; a limit of 5 with 2 bought gives 3, and with 7 bought the
            // result is clamped to 0.
            int limit = shop.limit_buy ?? 0;
            if (limit > 0) {
                limit -= buy_count;
            }
            if (limit < 0) {
                limit = 0;
            }

            return limit;
        }
    }
}
