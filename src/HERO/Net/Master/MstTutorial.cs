/*
 * Holds tutorial rows giving the content reward and mail text tied to each tutorial step and
 * status, and finds a row from a HERO.Tutorial value. Parse builds a new instance from JSON with
 * LitJson.
 */
using System.Collections.Generic;
using LitJson;


namespace HERO.Net.Master
{
    /// <summary>
    /// チュートリアルマスター
    /// </summary>
    public class MstTutorial : MasterDataMember
    {
        #region クラス定義
        /// <summary>
        /// チュートリアルデータ定義
        /// </summary>
        public class Tutorial
        {
            public int id { get; set; }
            public int tutorial_no { get; set; }
            public int tutorial_status { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
            public string mail_text { get; set; }

        }
        #endregion クラス定義

        public string ver { get; set; }
        public List<Tutorial> data { get; set; }

        #region 関数
        /// <summary>
        /// Casts the enum to its int value and returns the first row with that tutorial_no, or null
        /// when the step has no row.
        /// </summary>
        public MstTutorial.Tutorial GetDataFromTutorialNo(HERO.Tutorial tutorial_no)
        {

            // 検索条件で'戻り値'を生成する。
            return this.data.Find(i => i.tutorial_no == (int)tutorial_no);
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstTutorial>(json);
        }
        #endregion 関数
    }
}
