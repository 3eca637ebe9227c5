/*
 * Holds the player rank table, one row per rank with the experience needed and the stamina and
 * follow caps it grants. Lookups find a row by id or by rank, and GetMaxRank returns the highest
 * rank. GetExpRateFromExp converts total experience into a fractional rank by interpolating
 * between consecutive rows. Parse builds a new instance from JSON with LitJson.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;

namespace HERO.Net.Master
{
    /// <summary>
    /// ユーザーマスタークラス
    /// </summary>
    public class MstUser : MasterDataMember
    {
        #region クラス定義
        /// <summary>
        /// ユーザー情報データ定義.
        /// </summary>
        public class MUser
        {
            public int id { get; set; }
            public int rank { get; set; }
            public int need_exp { get; set; }
            public int stamina_max { get; set; }
            public int follow_max { get; set; }
        }
        #endregion クラス定義

        public string ver { get; set; }
        public List<MUser> data { get; set; }
        

        public MstUser.MUser GetDataFromID(int id)
		{
            // 検索条件で'戻り値'を生成する。
            return this.data.Find(i => i.id == id);
		}

        /// <summary>
        /// Matches on the rank column, giving the same row as GetDataFromRank.
        /// </summary>
        public MstUser.MUser GetDataFromCN(int rank)
        {
            // 検索条件で'戻り値'を生成する。
            return this.data.Find(i => i.rank == rank);
        }

        /// <summary>
        /// 現在の経験値から現在のランク・ランクゲージを計算
        /// </summary>
        /// <param name="exp">経験値</param>
        /// <returns>現在のランク・ランクゲージ</returns>
        public float GetExpRateFromExp(int exp)
        {
            // Works the same way as the bond calculation, so data must be in ascending need_exp
            // order. Example: rows rank 1 at 0 exp and rank 2 at 200 exp, with exp 50, give 50/200
            // + 1 = 1.25. Experience past the last row returns that row's rank.
            MstUser.MUser cur = null;
            MstUser.MUser next = null;

            // リストループ
            foreach(var p in this.data)
            {
                next = p;
                // 現在の経験値(exp)が該当ランクの必要経験値(p.need_exp)より小さければ終了
                if (exp < p.need_exp)
                {
                    break;
                }
                // それ以上だったら保持して次に進む
                cur = next;
            }

            // Experience below the first row's need_exp, or an empty table, yields 0.
            if (cur == null) return 0;
            if(next == null) return 0;

            // 現在のランク情報(cur)と次のランク情報(next)が一致した場合は計算不要
            if (next.need_exp == cur.need_exp)
            {
                return next.rank;
            }
            // ランクゲージ計算
            // ( [現在の経験値] - [現ランクの必要経験値] ) / ( [次ランクの必要経験値] - [現ランクの必要経験値] ) ＋ [現ランク]
            return ((float)(exp - cur.need_exp) / (float)(next.need_exp - cur.need_exp)) + cur.rank;
        }

        /// <summary>
        /// マックスのランクを計算
        /// </summary>
        /// <returns>マックスのランク</returns>
        public int GetMaxRank()
        {
            System.Func<MstUser.MUser, int> selector = (MUser c) => c.rank;
            IEnumerable<MstUser.MUser> datas = this.data;
            // Enumerable.Max throws InvalidOperationException on an empty table.
            return datas.Max(selector);
        }

        public MstUser.MUser GetDataFromRank(int _rank)
        {
            MstUser.MUser data = this.data.Find((MstUser.MUser x) => x.rank == _rank);
            if (data != null)
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstUser>(json);
        }
    }
}
