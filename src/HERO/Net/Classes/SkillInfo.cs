namespace HERO.Net.Classes
{
    /// <summary>
    /// スキル情報
    /// </summary>
    public class SkillInfo
    {
        /// <summary>
        /// スキルを一意に特定するためのコンテンツナンバー
        /// </summary>
        public int skill_cn = 0;

        /// <summary>
        /// スキル使用回数
        /// </summary>
        public int use_cnt = 0;
    }
}
