/*
 * Holds character voice-line master rows loaded from JSON through Parse, and answers lookups over
 * the data list by character cn, scene, target character and rank. The single-match lookups return
 * the first row that fits or null. GetAllDataFromCN instead collects every row whose rank is at or
 * below a ceiling. DebugAddList appends fixed sample rows to the same list, so data must already
 * exist before it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstLine : MasterDataMember
    {
        public class Data
        {
            public int id { get; set; }
            public int char_cn { get; set; }
            public int scene { get; set; }
            public string line_text { get; set; }
            public string voice_path { get; set; }
            public int target_char_cn { get; set; }
            public int rank { get; set; }

            /// <summary>
            /// Prefixes voice_path with char_cn zero-padded to four digits, so char_cn 7 with
            /// voice_path "a" yields "0007/a".
            /// </summary>
            public string VoicePath
            {
                get { return string.Format("{0}/{1}", char_cn.ToString("d4"), voice_path); }
            }
        }

        public string ver { get; set; }

        public List<Data> data { get; set; }

        public MstLine()
        {
        }

        /// <summary>
        /// A two-argument call binds to this overload, because C# prefers it over the one below
        /// that would need its defaults filled in, so target and rank are ignored here.
        /// </summary>
        public Data GetDataFromCN(int cn, int scene)
        {
            return data.Find(i => i.char_cn == cn && i.scene == scene);
        }

        /// <summary>
        /// Needs exact matches on all four keys; with the defaults it only finds rows whose
        /// target_char_cn and rank are 0.
        /// </summary>
        public Data GetDataFromCN(int cn, int scene, int target_char_cn = 0, int rank = 0)
        {
            return data.Find(i => i.char_cn == cn && i.scene == scene && i.target_char_cn == target_char_cn && i.rank == rank);
        }

        public List<Data> GetAllDataFromCN(int char_cn, int scene, int target_char_cn = 0, int rank = 0)
        {
            List<Data> lineList = new List<Data>();
            foreach (Data line in data)
            {
                if (line.char_cn != char_cn)
                {
                    continue;
                }
                if (line.scene != scene)
                {
                    continue;
                }
                if (line.target_char_cn != target_char_cn)
                {
                    continue;
                }
                // rank works as a ceiling: with rank 2, rows of rank 0, 1 and 2 are kept and a row
                // of rank 3 is skipped.
                if (line.rank > rank)
                {
                    continue;
                }
                lineList.Add(line);
            }
            return lineList;
        }

        public void DebugAddList()
        {
            DebugAddData(1, 3000, "・・・僕は誰かに救けられてここにいる", string.Empty);
            DebugAddData(1, 2000, "さあ考えろ・・・どうする！？", string.Empty);
            DebugAddData(1, 5100, "よし、行こう！", "0001/u_100110");
            DebugAddData(1, 4100, "一緒に頑張ろう！", "0001/u_100112");

            DebugAddData(7, 3000, "待ってー！", string.Empty);
            DebugAddData(7, 2000, "緊張するよねえ", string.Empty);
            DebugAddData(7, 5100, "よっし、頑張ろう！", "0007/b_100301");
            DebugAddData(7, 4100, "すごーい！", "0007/b_100313");

            DebugAddData(10, 3000, "おい…まだ続くのかよ…", string.Empty);
            DebugAddData(10, 2000, "カッコイイからヒーローなんだ…そうだよなァ", string.Empty);
            DebugAddData(10, 5100, "オイラの活躍見せてやるぜ", "0010/u_100707");
            DebugAddData(10, 4100, "やったなー！", "0010/b_100713");
        }

        /// <summary>
        /// The local named data hides the list field, which is why the add goes through this.data;
        /// id, target_char_cn and rank stay 0 on these rows.
        /// </summary>
        private void DebugAddData(int char_cn, int scene, string line_text, string voice_path)
        {
            Data data = new Data();
            data.char_cn = char_cn;
            data.scene = scene;
            data.line_text = line_text;
            data.voice_path = voice_path;
            this.data.Add(data);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstLine>(json);
        }
    }
}
