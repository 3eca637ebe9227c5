/*
 * Holds reward-lot rows, each a weighted content entry grouped under a reward_lot_cn, and looks
 * them up by group and content type with List.Find and FindAll. The companion comparer treats two
 * rows as equal when content type and content number match, so hashed collections or LINQ calls
 * given it collapse such rows into one.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace HERO.Net.Master
{
    /// <summary>
    /// 報酬テーブルマスター
    /// </summary>
    public class MstRewardLot : MasterDataMember
    {
        #region 定義
        /// <summary>
        /// 報酬テーブルデータ定義
        /// </summary>
        public class RewardLot
        {
            public int id { get; set; }
            public int reward_lot_cn { get; set; }
            public int weight { get; set; }         //!< 確率指数
            public int content_type { get; set; }   //!< ContentType 値
            public int content_cn { get; set; }
            public int num { get; set; }
        }
        #endregion 定義

        public string ver { get; set; }
        public List<RewardLot> data { get; set; }

        public MstRewardLot.RewardLot GetDataFromRewardLotCN(int reward_lot_cn)
        {
            // Returns only the first row of the group; the All variant gives every weighted
            // candidate.
            return data.Find(i => i.reward_lot_cn == reward_lot_cn);
        }

        public List<RewardLot> GetDataFromRewardLotCNAll(int reward_lot_cn)
        {
            return data.FindAll(i => i.reward_lot_cn == reward_lot_cn);
        }

        public MstRewardLot.RewardLot GetDataFromRewardLotCNAndContentType(int reward_lot_cn, int content_type)
        {
            return data.Find(i => i.reward_lot_cn == reward_lot_cn && i.content_type == content_type);
        }

        /// <summary>
        /// Each access creates a new comparer; it holds no state, so instances are interchangeable.
        /// </summary>
        public static RewardLotEqualityComparerFromContentTypeAndContentCN CompareFromContentTypeAndContentCN
        {
            get { return new RewardLotEqualityComparerFromContentTypeAndContentCN(); }
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstRewardLot>(json);
        }
    }

    /// <summary>
    /// ContentType, ContentCNが同じidであるか判定
    /// </summary>
    public class RewardLotEqualityComparerFromContentTypeAndContentCN : IEqualityComparer<MstRewardLot.RewardLot>
    {
        bool IEqualityComparer<MstRewardLot.RewardLot>.Equals(MstRewardLot.RewardLot x, MstRewardLot.RewardLot y)
        {
            // A null on either side, including both null, counts as unequal.
            if (x == null || y == null)
            {
                return false;
            }
            return x.content_type == y.content_type && x.content_cn == y.content_cn;
        }

        int IEqualityComparer<MstRewardLot.RewardLot>.GetHashCode(MstRewardLot.RewardLot obj)
        {
            // Combines the two keys by XOR of their int hash codes, which are the values
            // themselves, so type 2 and cn 5 hash to 7. Rows equal under Equals always share a
            // hash, as hashed sets require.
            int hash = obj.content_type;
            return hash.GetHashCode() ^ obj.content_cn.GetHashCode();
        }
    }
}
