/*
 * Lists the gasha discount kinds, with 0 for no discount and 1 for a special discount.
 */
using HERO.Net;

namespace HERO.Net.ServerDefine
{
    class MstGashaDefine
    {
        //ディスカウント情報
        public enum DiscountType
        {
            None = 0,
            Special = 1,//特別割引
        }
        
    }
}
