/*
 * Holds the result of one gasha draw as a JSON array, one row per prize with its content type,
 * number, count and new flag.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResRGasha : ResponseBase
    {
        public ResRGasha() {}

        public class Gasha
        {
            public Gasha()
            {}
            [NetworkUtil.ArrowNull]
            public int? level { get; set; }
            [NetworkUtil.ArrowNull]
            public int? skill_lv { get; set; }
            public int is_new { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }

            
            /// <summary>
            /// A prize sent with a null level reads as 1, so a row with level 3 gives 3 and one
            /// with null gives 1; SkillLv works the same.
            /// </summary>
            public int Level => level ?? 1;//レベル
            public int SkillLv => skill_lv ?? 1;//スキルレベル
        }


        public Gasha[] GashaResult { get; set; }//抽選結果


        public override ResponseBase Parse(JsonReader json)
        {
            GashaResult = JsonMapper.ToObject<Gasha[]>(json);
            return this;
        }
    };
}
