/*
 * Holds sales campaign rows, each granting a content type, content number and amount under a
 * sales_cn, and returns every row of one campaign. Parse builds a new instance from JSON with
 * LitJson.
 */
using System.Collections.Generic;
using LitJson;

namespace HERO.Net.Master
{
    /// <summary>
    /// セールスマスター
    /// </summary>
    public class MstSales : MasterDataMember
    {
        #region クラス定義
        /// <summary>
        /// セールスデータ定義
        /// </summary>
        public class Sales
        {
            public int id { get; set; }
            public int sales_cn { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
        }
        #endregion クラス定義

        public string ver { get; set; }

        /// <summary>
        /// セールスデータのリスト
        /// </summary>
        public List<Sales> data { get; set; }

        /// <summary>
        /// セールスカンペーンデータを取得する.
        /// </summary>
        /// <param name="cn">ｾｰﾙｽﾞｶﾝﾍﾟｰﾝのCN</param>
        /// <returns></returns>
        public List<Sales> GetDataFromCN(int cn)
        {
            // Collects all matching rows in list order; an unknown campaign number gives an empty
            // list, not null.
            return this.data.FindAll(i => i.sales_cn == cn);
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstSales>(json);
        }
    }
}
