/*
 * Defines shop kinds and the verb label shown for buying in each kind; SHOP and EXCHANGE are
 * aliases with the numbers of Shop and Exchange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HERO.Net.ServerDefine
{
    class MstShopDefine
    {
        public enum ShopType
        {
            None = 0,
            Shop = 1,
            Exchange = 2,
            Limited = 3,
            SHOP = Shop,
            EXCHANGE = Exchange,
        }

        private static readonly Dictionary<ShopType, string> s_buyStrByType = new Dictionary<ShopType, string>()
        {
            {ShopType.Shop, "購入"},
            {ShopType.Exchange, "交換"},
            {ShopType.Limited, "交換"}
        };

        /// <summary>
        /// Returns String.Empty for None or any unmapped value instead of throwing; Limited shares
        /// the Exchange label.
        /// </summary>
        public static string BuyStrByType(ShopType type)
        {
            if (!s_buyStrByType.ContainsKey(type))
            {
                return String.Empty;
            }
            return s_buyStrByType[type];
        }
    }
}
