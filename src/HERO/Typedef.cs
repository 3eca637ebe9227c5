/*
 * Client-side models of the player's characters, built from server responses, with master data
 * looked up per character. CharInfo holds the list and merges each response by char_id. CharData
 * copies the core fields, rebuilds its relation list and refreshes its master references, while
 * RelationData copies one relation entry. Lookups by CN or ID use List.Find, so they return the
 * first match or null.
 */
namespace HERO
{
    /// <summary>
    /// キャラクターの詳細情報を扱うクラス データ
    /// </summary>
    public class CharData
    {
        /// <summary>
        /// Both master references are reassigned on every UpdateFrom and can be null if a lookup
        /// finds nothing, which SkillCN and EquipMax turn into 0.
        /// </summary>
        HERO.Net.Master.MstChar.Char m_mstCharData = null;
        HERO.Net.Master.MstActive.Active m_mstActiveData = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="res">サーバーから受け取ったキャラクター情報</param>
        public CharData(HERO.Net.ResDChar.Char res)
        {
            UpdateFrom(res);
        }

        /// <summary>
        /// キャラクターID プレイヤー所有の固有ID
        /// </summary>
        public int CharID { get;private set; }

        /// <summary>
        /// キャラクターCN マスターデータで使用されているID
        /// </summary>
        public int CharCN { get; private set; }

        /// <summary>
        /// アクティブに所持している経験値
        /// </summary>
        public int ActivePT { get; private set; }

        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// このキャラクターに紐づいている, 絆の情報。
        /// ドラクロなどのサポートキャラクター
        /// </summary>
        public System.Collections.Generic.List<RelationData> RelationList { get; private set; }

        /// <summary>
        /// このキャラクターが所持しているスキル数。
        /// マスターデータから参照する
        /// </summary>
        public int SkillCN { get { return m_mstCharData != null ? (int)m_mstCharData.skill_cn : 0; } }

        /// <summary>
        /// 指定したキャラクターCNに紐づいている絆情報を取得。
        /// </summary>
        /// <param name="cn">キャラクターCN</param>
        /// <returns>絆情報</returns>
        public RelationData GetRelationDataFromCN(int cn)
        {
            // Returns null when no relation has that CN.
            return RelationList.Find(i => i.CharCN == cn);
        }

        /// <summary>
        /// キャラクターに紐づいているアクティブ枠シンボルの最大値。
        /// マスターデータから参照する
        /// </summary>
        public int EquipMax
        {
            get
            {
                if (m_mstActiveData == null) return 0;

                return m_mstActiveData.equip_max;
            }
        }

        /// <summary>
        ///  受け取った情報でこのクラスを更新する
        /// </summary>
        /// <param name="res">新しいキャラクター詳細情報</param>
        public void UpdateFrom(HERO.Net.ResDChar.Char res)
        {
            CharID = res.char_id;
            CharCN = res.char_cn;
            ActivePT = res.active_pt;
            Level = res.level;

            // The list is replaced rather than merged, so relations missing from the new response
            // disappear and existing RelationData objects are not reused.
            RelationList = new System.Collections.Generic.List<RelationData>();
            foreach (var r in res.relation)
            {
                RelationList.Add(new RelationData(r));
            }

            // Master lookups use the values just copied, so they must follow the field
            // assignments; the active entry is chosen by level, not by character.
            m_mstCharData = HERO.Net.Master.MasterDataManager.Master.m_char.GetDataFromCharCN(CharCN);
            m_mstActiveData = HERO.Net.Master.MasterDataManager.Master.m_active.GetDataFromLevel(Level);
        }
    }

    /// <summary>
    /// プレイヤーが所持しているキャラクター情報一覧
    /// </summary>
    public class CharInfo
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CharInfo()
        {
            CharList = new System.Collections.Generic.List<CharData>();
        }

        /// <summary>
        /// プレイヤーが所持しているキャラクター情報のリスト
        /// </summary>
        public System.Collections.Generic.List<CharData> CharList { get; private set; }

        /// <summary>
        /// 指定したキャラクターCNのキャラクター情報を取得
        /// </summary>
        /// <param name="cn">キャラクターCN</param>
        /// <returns>キャラクター情報</returns>
        public CharData GetDataFromCN(int cn)
        {
            return CharList.Find(i => i.CharCN == cn);
        }

        /// <summary>
        /// 指定したプレイヤー所有のキャラクターIDのキャラクター情報を取得
        /// </summary>
        /// <param name="id">キャラクターID</param>
        /// <returns>キャラクター情報</returns>
        public CharData GetDataFromID(int id)
        {
            return CharList.Find(i => i.CharID == id);
        }

        /// <summary>
        /// 所持しているキャラクター一覧情報を更新
        /// </summary>
        /// <param name="res">新しいキャラクター一覧情報</param>
        public void UpdateFrom(HERO.Net.ResDChar res)
        {
            // Characters are matched by the player-owned char_id. Existing objects are updated in
            // place, so references held elsewhere see the new values. Characters absent from the
            // response are not removed.
            foreach (var r in res.Chares.Values)
            {
                var local = GetDataFromID(r.char_id);
                if (local != null)
                {
                    //すでに存在しているキャラクターは情報を更新するだけ.
                    local.UpdateFrom(r);
                }
                else
                {
                    //存在していないキャラクターは新規作成.
                    CharList.Add(new CharData(r));
                }
            }
        }
    }

    /// <summary>
    /// キャラクターに紐づいている絆情報
    /// </summary>
    public class RelationData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="res">絆情報</param>
        public RelationData(HERO.Net.ResDChar.Relations res)
        {
            UpdateFrom(res);
        }

        /// <summary>
        /// キャラクターCN
        /// </summary>
        public int CharCN { get; private set; }

        /// <summary>
        /// ランク. 絆が成長するとランクIDが更新される
        /// </summary>
        public int Rank { get; private set; }

        /// <summary>
        /// 保持しているキャラクターの経験値
        /// </summary>
        public int RelationPT { get; private set; }

        /// <summary>
        /// 受け取った情報で情報を更新
        /// </summary>
        /// <param name="res">絆情報</param>
        public void UpdateFrom(HERO.Net.ResDChar.Relations res)
        {
            CharCN = res.char_cn;
            Rank = res.rank;
            RelationPT = res.relation_pt;
        }
    }
}
