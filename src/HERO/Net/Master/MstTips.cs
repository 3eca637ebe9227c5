/*
 * Holds tip rows with a title, message and selection weight, and draws several distinct tips at
 * random in proportion to their weights. WeightSum totals the weights lazily and caches the total.
 * TipsDataRandom starts from that total and shrinks its own copy of the list as tips are taken.
 * Parse builds a new instance from JSON with LitJson.
 */
using System.Collections.Generic;
using LitJson;

namespace HERO.Net.Master
{
    /// <summary>
    /// Ｔｉｐｓマスター
    /// </summary>
    public class MstTips : MasterDataMember
    {
        #region 定義
        /// <summary>
        /// Ｔｉｐｓデータ定義
        /// </summary>
        public class Data
        {
            public int id { get; set; }
            public string title { get; set; }
            public string message { get; set; }
            public int weight { get; set; }
        }
        #endregion 定義

        #region プロパティ
        public string ver { get; set; }
        public List<Data> data { get; set; }

        private int weightSum = 0;
        public int WeightSum
        {
            get
            {
                // The total is cached once it is positive and never recomputed, so later changes
                // to data are not reflected; a zero total is recomputed on each read.
                if(this.weightSum > 0)
                {
                    return this.weightSum;
                }

                if(this.data == null || this.data.Count <= 0)
                {
                    return 0;
                }

                foreach(var tipsData in this.data)
                {
                    this.weightSum += tipsData.weight;
                }

                return this.weightSum;
            }
        }
        #endregion プロパティ

        public MstTips.Data TipsDataFromID(int id)
        {
            return this.data.Find(d => d.id == id);
        }
        public System.Collections.Generic.List<MstTips.Data> TipsDataRandom(int num)
        {
            System.Collections.Generic.List<MstTips.Data> retList = new System.Collections.Generic.List<MstTips.Data>();
            System.Collections.Generic.HashSet<int> setId = new System.Collections.Generic.HashSet<int>();

            int weightSum = this.WeightSum;

            // Works on a copy, so removing drawn tips leaves data untouched.
            var list = new System.Collections.Generic.List<MstTips.Data>(this.data);
            MstTips.Data removeData = new MstTips.Data();
            // A num of zero or less returns an empty list.
            while(num > retList.Count)
            {
                // UnityEngine.Random.Range with ints excludes the maximum, so the roll is 1
                // through weightSum. Subtracting weights in list order picks the tip whose
                // cumulative weight first reaches the roll: weights 3 and 1 (sum 4) take the first
                // tip for rolls 1 to 3 and the second for 4. A tip with weight 0 is never the one
                // chosen.
                int randomId = UnityEngine.Random.Range(1, weightSum+1);
                foreach(var p in list)
                {
                    randomId -= p.weight;
                    if(randomId <= 0)
                    {
                        // The set keeps any id from being returned twice.
                        if (!setId.Add(p.id))
                        {
                            break;
                        }

                        retList.Add(p);
                        // Lowering the sum and removing the drawn tip keep the next roll within
                        // the remaining weights.
                        weightSum -= p.weight;
                        removeData = p;
                        break;
                    }
                }
                list.Remove(removeData);
                // Stops once every tip with weight is used, so fewer than num may come back.
                if(list.Count <= 0 || weightSum <= 0)
                {
                    break;
                }
            }

            return retList;
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstTips>(json);
        }
    }
}
