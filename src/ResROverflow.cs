/*
 * Holds the rewards that overflowed, read from a JSON array; each row has a content type, number,
 * count, status and optional level and skill level. ResDPresent.Present can be built from a row so
 * it shows like a present-box entry.
 */
using HERO.Net;
using LitJson;

public class ResROverflow : ResponseBase
{

    public ResROverflow()
    {}
    
    public OverflowData[] Overflow;
    public class OverflowData
    {
        public OverflowData()
        {}
        // コンテンツの種類
        // 1:ユーザー（exp）
        // 3:アイテム
        // 4:Char
        // 6:Model
        // 7:Energy
        // 10:プレゼント
        public int content_type { get; set; }
        // コンテンツの種類に合わせたenum値(1:ユーザーの場合は項目名）
        public int content_cn { get; set; }
        // 納品数のパラメータ名も合わせる
        public int num { get; set; }
        // ステータス（1:取得無効　2:取得可能　3:取得済み　4:取得期限切れ）
        public int status { get; set; }
        
        [NetworkUtil.ArrowNull]
        public int? level { get; set; }
        
        [NetworkUtil.ArrowNull]
        public int? skill_lv { get; set; }

        /// <summary>
        /// A row with a null level reads as 1 and one with level 4 reads as 4; SkillLv follows the
        /// same rule.
        /// </summary>
        public int Level => level ?? 1;
        public int SkillLv => skill_lv ?? 1;
    }
    
    public override ResponseBase Parse(JsonReader json)
    {
        Overflow = JsonMapper.ToObject<OverflowData[]>(json);
        return this;
    }
}
