/*
 * Reads the present box as one JSON array and splits it into gifts and messages by content_type,
 * where type 100 marks a message. Presents can also be built from overflow entries, so rewards
 * that did not fit elsewhere can be shown like present-box rows. Level and skill level default to
 * 1 when the server sends null.
 */
using System.Collections.Generic;
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResDPresent : ResponseBase
    {
        // プレゼントの content_type
        public enum ContentType
        {
            /// <summary>
            /// These members take their values from HERO.ContentType, so changing that enum changes
            /// the codes matched here; only ETERNALMAGATAMA has a literal value.
            /// </summary>
            MAGATAMA = (int)HERO.ContentType.HeroSoul,   // 英雄魂
            ETERNALMAGATAMA = 11,                   // 英雄魂(名前表示なし)
            ITEM = (int)HERO.ContentType.Item,
            STAMINA = (int)HERO.ContentType.Energy,      // エナジー
        }

        // プレゼント情報
        public ResDPresent()
        {}

        public List<Present> Presents { get; set; }
        public List<Present> Messages { get; set; }
        public override ResponseBase Parse(JsonReader json)
        {
            // Example: rows with content_type 3, 100 and 7 give Presents two entries (3 and 7) and
            // Messages one entry (100).
            List<Present> presets = JsonMapper.ToObject<List<Present>>(json);

            // メッセージとプレゼントを仕分け
            Presents = presets.FindAll(x => x.content_type != 100);
            Messages = presets.FindAll(x => x.content_type == 100);
            
            return this;
        }

        public class Present
        {
            public Present()
            {}

            /// <summary>
            /// Copies type, number, count, level and skill level from the overflow row; message is
            /// set to empty, and present_id, times and reason keep their defaults because an
            /// overflow row has none.
            /// </summary>
            public Present(ResROverflow.OverflowData overflowData)
            {
                this.content_type = overflowData.content_type;
                this.content_cn = overflowData.content_cn;
                this.message = string.Empty;
                this.num = overflowData.num;
                this.level = overflowData.level;
                this.skill_lv = overflowData.skill_lv;
            }

            public int present_id { get; set; }//dbのprimケー

            public string message { get; set; }//メッセージ

            public string receive_time { get; set; }//受取日時

            [NetworkUtil.ArrowNull]
            public string limit_time { get; set; }//領域期限

            public int content_type { get; set; }//アイテムの種類

            public int content_cn { get; set; }//該当アイテム番号

            public int num { get; set; }//アイテム数量

            public string reason { get; set; }//発行理由

            [NetworkUtil.ArrowNull]
            public string delete_time { get; set; }//削除日時

            [NetworkUtil.ArrowNull]
            public int? level{ get; set; }//レベル

            [NetworkUtil.ArrowNull]
            public int? skill_lv{ get; set; }//スキルレベル

            /// <summary>
            /// A null level reads as 1 and a level of 5 reads as 5; SkillLv follows the same rule.
            /// </summary>
            public int Level => level ?? 1;//レベル
            public int SkillLv => skill_lv ?? 1;//スキルレベル

            /// <summary>
            /// MemberwiseClone gives a shallow copy; every member is an int, a nullable int or a
            /// string, so the copy shares no mutable state with the original. Callers must cast the
            /// object result back to Present.
            /// </summary>
            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }
    }
}
