/*
 * Holds the bond master: rank thresholds with their stat bonuses and rewards, and
 * per-character-pair entries carrying points, shout text and voice path. GetRelationRateFromPT
 * turns accumulated points into a fractional rank from the ordered threshold list. The other
 * lookups search the personal entries by id or by from and to character. Parse maps JSON into a
 * new instance with LitJson.
 */
using LitJson;
using System.Collections.Generic;

namespace HERO.Net.Master
{
    public class MstRelation : MasterDataMember
    {
        #region Classes
        public class Data
        {
            public List<MstRelation.Relation> relation { get; set; }
            
            public List<MstRelation.RelationPersonal> relation_personal { get; set; }
        }

        public class Relation
        {
            public int id { get; set; }
            public int rank { get; set; }
            public int need_relation_pt { get; set; }
            public int atk { get; set; }
            public int def { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
        }

        public class RelationPersonal
        {
            public int id { get; set; }
            public int from_char_cn { get; set; }
            public int to_char_cn { get; set; }
            public int rank { get; set; }
            public int add_relation_pt { get; set; }
            public string shout_text { get; set; }
            public string voice_path { get; set; }

        }
        #endregion Classes

        #region Properties
        public string ver { get; set; }
        public MstRelation.Data data { get; set; }
        #endregion Properties
        #region Methods
        // 絆ランク計算（ptからランクを算出）
        public float GetRelationRateFromPT(int pt)
        {
            // Relies on relation being sorted by ascending need_relation_pt: cur ends as the last
            // row reached and next as the first row above pt. Example: rows rank 1 at 0 pt and
            // rank 2 at 100 pt, with pt 50, give 50/100 + 1 = 1.5.
            MstRelation.Relation cur = null;
            MstRelation.Relation next = null;

            // リストループ
            foreach (var p in this.data.relation)
            {
                next = p;
                // 現在の絆pt(pt)が次のランクの必要絆pt(p.need_relation_pt)より小さければ終了
                if (pt < p.need_relation_pt)
                {
                    break;
                }
                // それ以外は現時点の情報を残しループを継続
                cur = next;
            }

            // A pt below the first row's threshold leaves cur null, and an empty list leaves both
            // null; either case reports 0.
            if (cur == null)
            {
                return 0;
            }

            if (next == null)
            {
                return 0;
            }

            // 現在のランク情報(cur)と次のランク情報(next)が一致した場合は計算不要
            if (next.need_relation_pt == cur.need_relation_pt)
            {
                // Equal thresholds only happen when pt reached the last row, because the loop ran
                // out with next and cur on the same row, so the top rank is returned without a
                // fraction.
                return next.rank;
            }

            // 絆レベル計算
            // ( [現在の絆pt] - [現ランクの必要絆pt] ) / ( [次ランクの必要絆pt] - [現ランクの必要絆pt] ) ＋ [現ランクの絆レベル]
            return ((float)(pt - cur.need_relation_pt) / (float)(next.need_relation_pt - cur.need_relation_pt)) + cur.rank;
        }

        public MstRelation.RelationPersonal GetDataFromID(int id)
        {
            // Returns the first personal entry with that id, or null when none matches.
            return this.data.relation_personal.Find(i => i.id == id);
        }

        public List<MstRelation.RelationPersonal> GetDataFromAndToCharCN(int from_char_cn, int to_char_cn)
        {
            // Returns every entry for the ordered pair, and an empty list on no match. From and to
            // are not swapped, so A to B and B to A are distinct.
            return this.data.relation_personal.FindAll(i => i.from_char_cn == from_char_cn && i.to_char_cn == to_char_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstRelation>(json);
        }
        #endregion Methods
    }
}
