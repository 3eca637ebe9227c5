/*
 * Holds the shared sort and filter settings for energy lists, owned model lists and master
 * character lists, and applies them to lists that callers pass in. Callers set the active
 * attribute, order and filter values, or hand over filter sets through the CreateActive methods.
 * They then call the matching sort or filter method. Every sort copies the list, sorts it
 * ascending with a comparison chosen from a dictionary or a switch, and reverses the copy for
 * DESC. Awake publishes the first instance as SharedInstance, and the Show methods instantiate
 * popup prefabs under this object's Canvas child.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 並び替え・絞込み管理クラス
/// </summary>
public class SortFilterManager : UIBase{
    /// <summary>
    /// Awake sets this to the first instance that wakes and leaves it unchanged for later
    /// instances. FilterModels reads its model filter through this field rather than through the
    /// instance it is called on.
    /// </summary>
    [Tooltip("シングルトン")]
    public static SortFilterManager SharedInstance;

    /// <summary>
    /// 並び替え属性
    /// </summary>
    public enum Attr{
        /// <summary>
        /// NONE means no attribute is chosen. EnergySort replaces it with DefaultAttributes.
        /// SortModels maps it to CompareModelsByDefault or to the model override.
        /// </summary>
        NONE        = 0,
        GET         = 1,
        RARITY      = 2,
        LEVEL       = 3,
        ATTR        = 4,
        HP          = 5,
        SP          = 6,
        ATK         = 7,
        DEF         = 8,
        HIT         = 9,
        AVO         = 10,
        LUK         = 11,
        SKILL       = 12,
        CHARA       = 13,   // 所有キャラ
    }

    /// <summary>
    /// 並び替え順
    /// </summary>
    public enum Order{
        NONE    = 0,
        ASC     = 1,
        DESC    = 2,
    }

    /// <summary>
    /// 個別絞込みフィルタ
    /// </summary>
    public enum Filter{
        /// <summary>
        /// EnergyFilter casts an energy's Attr to int and then to Filter, so values 1 to 5 must
        /// share the numbering of that attribute. A set that holds ALL or NONE disables attribute
        /// filtering.
        /// </summary>
        NONE        = 0,
        POWER       = 1,
        TECHNIQUE   = 2,
        SPEED       = 3,
        PEACE       = 4,
        CHAOS       = 5,
        ALL         = 6,
    }

    /// <summary>
    /// 装備絞込みフィルタ
    /// </summary>
    public enum FilterEquip{
        /// <summary>
        /// EnergyFilter derives EQUIP or NONEQUIP from each energy's IsEquip flag. EQUIPALL and
        /// NONE in the set let both kinds through.
        /// </summary>
        NONE        = 0,
        EQUIP       = 1,    // 装備
        NONEQUIP    = 2,    // 未装備
        EQUIPALL    = 3,    // 装備 未装備
    }
    
    /// <summary>
    /// レアリティ絞込みフィルタ
    /// </summary>
    public enum FilterRarity{
        /// <summary>
        /// EnergyFilter compares these with an energy's Rarity cast to int, so rarity 3 matches
        /// RARITY3. RARITYALL and NONE disable rarity filtering.
        /// </summary>
        NONE        = 0,
        RARITY1     = 1,
        RARITY2     = 2,
        RARITY3     = 3,
        RARITY4     = 4,
        RARITY5     = 5,
        RARITY6     = 6,
		RARITYALL   = 7,
    }
    #region 並び替え
    //// エナジー並び替え
    /// <summary>
    /// 並び替え関連
    /// </summary>
    /// <value>The active attributes.</value>
    public Attr ActiveAttributes { get; set; }
    public Order ActiveOrder { get; set; }
    public Attr OldAttributes { get; set; }
    public Order OldOrder { get; set; }

    /// <summary>
    /// EnergySort uses these when the active values are NONE and writes them back into
    /// ActiveAttributes and ActiveOrder.
    /// </summary>
    public Attr DefaultAttributes { get; set; }
    public Order DefaultOrder { get; set; }

    /// <summary>
    /// 絞込み関連
    /// </summary>
    /// <value>The active filters.</value>

    private HashSet<Filter>activeFilters = new HashSet<Filter>();
    /// <summary>
    /// The setter is private. CreateActiveFilters stores the caller's set itself rather than a
    /// copy, so later edits to that set change what EnergyFilter keeps.
    /// </summary>
    public HashSet<Filter> ActiveFilters{
        get{ return activeFilters; } 
        private set{ activeFilters = value; } 
    }

    /// <summary>
    /// Reports true only for a non-empty set without ALL. A set holding only NONE reports true
    /// here, while EnergyFilter passes every energy for it.
    /// </summary>
    public bool IsAnyActiveFilter {
       get { return ActiveFilters.Count > 0 && !ActiveFilters.Contains( Filter.ALL ); } 
    }

    /// <summary>
    /// レアリティ絞込み関連
    /// </summary>
    /// <value>The active rarities.</value>

    private HashSet<FilterRarity>activeRarities = new HashSet<FilterRarity>();
    public HashSet<FilterRarity> ActiveRarities{
        get{ return activeRarities; } 
        private set{ activeRarities = value; } 
    }

    /// <summary>
    /// Follows the same rule as IsAnyActiveFilter, with RARITYALL as the value that means no rarity
    /// filtering.
    /// </summary>
    public bool IsAnyActiveRarity {
        get { return ActiveRarities.Count > 0 && !ActiveRarities.Contains( FilterRarity.RARITYALL ); } 
    }

    /// <summary>
    /// 装備絞込み関連
    /// </summary>
    /// <value>The active euips.</value>

    private HashSet<FilterEquip>activeEquips = new HashSet<FilterEquip>();
    public HashSet<FilterEquip> ActiveEquips{
        get{ return activeEquips; } 
        private set{ activeEquips = value; } 
    }

    /// <summary>
    /// Follows the same rule as IsAnyActiveFilter, with EQUIPALL as the value that means both equip
    /// states are shown.
    /// </summary>
    public bool IsAnyActiveEquips {
        get { return ActiveEquips.Count > 0 && !ActiveEquips.Contains( FilterEquip.EQUIPALL ); } 
    }

    /// <summary>
    /// エナジーのソートメソッド
    /// </summary>
    private readonly Dictionary<Attr, Comparison<HERO.EnergyData>> energySortCompareFuncs = new Dictionary<Attr, Comparison<HERO.EnergyData>>() {
        { Attr.GET, CompareEnergysByGetTime },
        { Attr.RARITY, CompareEnergysByRarity },
        { Attr.LEVEL, CompareEnergysByLevel },
        { Attr.ATTR, CompareEnergysByAttr },
        { Attr.HP, CompareEnergysByHP },
        { Attr.SP, CompareEnergysBySP },
        { Attr.ATK, CompareEnergysByATK },
        { Attr.DEF, CompareEnergysByDEF },
        { Attr.HIT, CompareEnergysByHIT },
        { Attr.AVO, CompareEnergysByAVO },
        { Attr.LUK, CompareEnergysByLUK },
        { Attr.SKILL, CompareEnergysBySkill },
        { Attr.CHARA, CompareEnergysByCharacter }
    };
    /// <summary>
    /// EnergySort consults this only when the resolved attribute is NONE. energySortCompareFuncs
    /// has no NONE key, so without an override a NONE sort leaves the copy in input order, reversed
    /// if the order is DESC.
    /// </summary>
    private System.Comparison<HERO.EnergyData> m_energySortDefaultCompareFuncOverride = null;
    //// キャラモデル並び替え
    private readonly Dictionary<Attr, Comparison<HERO.ModelData>> modelSortCompareFuncs = new Dictionary<Attr, Comparison<HERO.ModelData>>() {
        { Attr.NONE,    CompareModelsByDefault },
        { Attr.GET,     CompareModelsByGetTime },
        { Attr.RARITY,  CompareModelsByRarity},
        { Attr.LEVEL,   CompareModelsByLevel },
        { Attr.HP,      CompareModelsByHP },
        { Attr.SP,      CompareModelsBySP },
        { Attr.ATK,     CompareModelsByATK },
        { Attr.DEF,     CompareModelsByDEF },
        { Attr.HIT,     CompareModelsByHIT },
        { Attr.AVO,     CompareModelsByAVO },
        { Attr.LUK,     CompareModelsByLUK },
    };
    /// <summary>
    /// SetModelSortDefaultCompareFuncOverride sets this. When it is non-null it takes precedence
    /// over the NONE entry, CompareModelsByDefault, in SortModels.
    /// </summary>
    private System.Comparison<HERO.ModelData> m_modelSortDefaultCompareFuncOverride = null;

    /// エナジー

    public UnityEngine.Color activeColor;

    /// <summary>
    /// エナジーの並び替えを行います 
    /// </summary>
    public System.Collections.Generic.List<HERO.EnergyData> EnergySort(System.Collections.Generic.List<HERO.EnergyData> list)
    {
        // Resolves NONE to the defaults and writes them back, so GetSortAttrTxt later shows the
        // attribute actually used. Example: active NONE with DefaultAttributes LEVEL sorts by
        // CompareEnergysByLevel and leaves ActiveAttributes set to LEVEL.
        Attr attr = ActiveAttributes;
        Order order = ActiveOrder;
        if (Attr.NONE == attr)
        {
            ActiveAttributes = DefaultAttributes;
            attr = DefaultAttributes;
        }

        if (Order.NONE == order)
        {
            ActiveOrder = DefaultOrder;
            order = DefaultOrder;
        }

        // Sorting a copy keeps the caller's list order intact. List.Sort is not stable, which is
        // why each comparer falls back to the shared tie-break chain.
        var sorted_list = new List<HERO.EnergyData>(list);
        // The attribute can only still be NONE here when DefaultAttributes is NONE too.
        if (attr == Attr.NONE && m_energySortDefaultCompareFuncOverride != null) {
            sorted_list.Sort(m_energySortDefaultCompareFuncOverride);
        } else if (energySortCompareFuncs.ContainsKey(attr)) {
            sorted_list.Sort(energySortCompareFuncs[attr]);
        }
        
        // Descending order comes from reversing the ascending result, so the tie-breaks flip as
        // well. Example: in a DESC level sort, energies of equal level come out with the higher
        // rarity first.
        if (order == SortFilterManager.Order.DESC) {
            sorted_list.Reverse();
        }

        return sorted_list;
    }


    /// <summary>
    /// 同じ並び替えオプションでの並び替えを行います
    /// レア、属性、スキル、エナジーCNの順番
    /// </summary>
    /// <returns>The energy sort.</returns>
    /// <param name="list">List.</param>
    public List<HERO.EnergyData> EnergyBaseSort(List<HERO.EnergyData> list, Order order = Order.DESC)
    {
        // Ignores the active and default settings and always uses the fixed chain. It is
        // descending unless the caller passes ASC or NONE.
        List<HERO.EnergyData> sorted_list = new List<HERO.EnergyData>(list);
        sorted_list.Sort(CompareEnergySameOrder);
        if (order == SortFilterManager.Order.DESC)
        {
            sorted_list.Reverse();
        }

        return sorted_list;
    }

    /// <summary>
    /// Compares ascending in this order: rarity, then attribute, then skill Kind (reversed), then
    /// SpKind when both kinds are 3, then EnergyCN, then Level. The earliest non-zero difference
    /// decides. Every attribute comparer for energies uses this as its tie-break.
    /// </summary>
    private static int CompareEnergySameOrder(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Rarity - (int)b.Rarity;

        if (ret == 0)
        {
            ret = (int)a.Attr - (int)b.Attr;
        }

        if (ret == 0) {
            // The operands are swapped, so a higher Kind sorts earlier. Example: a has Kind 1 and
            // b has Kind 3, giving 3 − 1 = 2, so a goes after b.
            ret = b.SkillData.Kind - a.SkillData.Kind;
            if (ret == 0) {
                // SpKind only breaks a tie when both skills have Kind 3. Other equal kinds go
                // straight on to EnergyCN.
                if (b.SkillData.Kind == 3) {
                    ret = a.SkillData.SpKind - b.SkillData.SpKind;
                }
            }
        }

        if (ret == 0)
        {
            ret = a.EnergyCN - b.EnergyCN;
        }

        if (ret == 0)
        {
            ret = (int)a.Level - (int)b.Level;
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 for every pair, so sorting with it imposes no order. energySortCompareFuncs has no
    /// entry for it.
    /// </summary>
    public static int CompareEnergysByDefault(HERO.EnergyData a, HERO.EnergyData b) {
        return 0;
    }

    public static int CompareEnergysByGetTime(HERO.EnergyData a, HERO.EnergyData b)
    {
        // GetTime is compared as text with string.Compare, so the result follows time order only
        // when the stored format sorts lexically. Equal times fall back to the shared chain.
        int ret = string.Compare(a.GetTime, b.GetTime);

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByRarity(HERO.EnergyData a, HERO.EnergyData b)
    {
        // Rarity decides first. Equal rarities go to the shared chain, whose own first key is
        // rarity again, so the chain's attribute key then settles them.
        int ret = (int)a.Rarity - (int)b.Rarity;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByLevel(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Level - (int)b.Level;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByAttr(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Attr - (int)b.Attr;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    /// <summary>
    /// Each stat comparer from HP to LUK subtracts the int-cast stat values, with a smaller stat
    /// sorting earlier. Ties go to CompareEnergySameOrder.
    /// </summary>
    public static int CompareEnergysByHP(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.HP - (int)b.HP;
        
        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysBySP(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.SP - (int)b.SP;
        
        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByATK(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Atk - (int)b.Atk;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByDEF(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Def - (int)b.Def;
        
        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByHIT(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Hit - (int)b.Hit;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByAVO(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Avo - (int)b.Avo;
        
        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysByLUK(HERO.EnergyData a, HERO.EnergyData b)
    {
        int ret = (int)a.Luk - (int)b.Luk;

        if (ret == 0)
        {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    public static int CompareEnergysBySkill(HERO.EnergyData a, HERO.EnergyData b)
    {
        // 先天・後天は問答無用で勝ち
        if (a.SkillData == null || b.SkillData == null)
        {
            // If either energy has no skill data, the pair counts as equal without any tie-break.
            // Such energies can therefore land anywhere among the others.
            return 0;
        }

        // SpKind 2 outranks everything, then SpKind 1 outranks ordinary skills. Returning 1 places
        // a after b in ascending order, so these skills come first once DESC reverses the list.
        // Two skills of the same special kind are settled by the shared chain.
        if (a.SkillData.SpKind == 2 && b.SkillData.SpKind == 2)
        {
            return CompareEnergySameOrder(a, b);
        }
        else if (a.SkillData.SpKind == 2)
        {
            return 1;
        }
        else if (b.SkillData.SpKind == 2)
        {
            return -1;
        }
        else if (a.SkillData.SpKind == 1 && b.SkillData.SpKind == 1)
        {
            return CompareEnergySameOrder(a, b);
        }
        else if (a.SkillData.SpKind == 1)
        {
            return 1;
        }
        else if (b.SkillData.SpKind == 1)
        {
            return -1;
        }


        // 通常・個別・パッシブ・個別(+)・発動・大
        Dictionary<HERO.SkillType, int> kindOrder = new Dictionary<HERO.SkillType, int>
        {
            {HERO.SkillType.Normal, 0},
            {HERO.SkillType.Personal, 1},
            {HERO.SkillType.Passive, 2},
            {HERO.SkillType.PersonalUp, 3},
            {HERO.SkillType.Skill, 4},
            {HERO.SkillType.Special, 5}
        };
        // The kind ranking is rebuilt on every comparison. Kinds missing from it get int.MaxValue
        // and sort last in ascending order. The subtraction stays in range because the other side
        // is either between 0 and 5 or equal. Example: Passive (2) against Special (5) gives −3,
        // so Passive sorts first. Two unmapped kinds count as equal and fall to the chain.
        int kindA = int.MaxValue;
        int kindB = int.MaxValue;
        if (kindOrder.ContainsKey((HERO.SkillType)a.SkillData.Kind))
        {
            kindA = kindOrder[(HERO.SkillType)a.SkillData.Kind];
        }
        if (kindOrder.ContainsKey((HERO.SkillType)b.SkillData.Kind))
        {
            kindB = kindOrder[(HERO.SkillType)b.SkillData.Kind];
        }

        if (kindA == kindB)
        {
            return CompareEnergySameOrder(a, b);
        }
        else
        {
            return kindA - kindB;
        }
    }

    /// <summary>
    /// CharCN decides first, so energies of the same character stay together and are ordered by the
    /// shared chain among themselves.
    /// </summary>
    public static int CompareEnergysByCharacter(HERO.EnergyData a, HERO.EnergyData b) {
        int ret = a.CharCN - b.CharCN;

        if (ret == 0) {
            ret = CompareEnergySameOrder(a, b);
        }

        return ret;
    }

    /// キャラ（モデル）

    public System.Collections.Generic.List<HERO.ModelData> SortModels(System.Collections.Generic.List<HERO.ModelData> list) {
        // Uses CurrentModelSortAttr and CurrentModelSortOrder and does not apply defaults. ATTR,
        // SKILL and CHARA have no model comparer, so they leave the copy unsorted.
        var sortedList = new List<HERO.ModelData>(list);
        
        if (CurrentModelSortAttr == Attr.NONE && m_modelSortDefaultCompareFuncOverride != null) {
            sortedList.Sort(m_modelSortDefaultCompareFuncOverride);
        } else if (modelSortCompareFuncs.ContainsKey(CurrentModelSortAttr)) {
            sortedList.Sort(modelSortCompareFuncs[CurrentModelSortAttr]);
        }

        // DESC reverses the ascending result, so the GetTime tie-breaks end up newest-text-first.
        if (CurrentModelSortOrder == Order.DESC) {
            sortedList.Reverse();
        }
        return sortedList;
    }

    /// <summary>
    /// Orders by GetTime text, then by ModelID when the times are equal.
    /// </summary>
    public static int CompareModelsByDefault(HERO.ModelData a, HERO.ModelData b) {
        int ret = string.Compare(a.GetTime, b.GetTime);

        if (ret != 0)
        {
            return ret;
        }

        // This is reached only when the GetTime strings compare equal.
        return a.ModelID - b.ModelID;
    }
    /// <summary>
    /// Has no tie-break, so models with equal GetTime text have no defined order under the unstable
    /// sort.
    /// </summary>
    public static int CompareModelsByGetTime(HERO.ModelData a, HERO.ModelData b) {
        return string.Compare(a.GetTime, b.GetTime);
    }

    public static int CompareModelsByRarity(HERO.ModelData a, HERO.ModelData b) {
        // The model comparers break ties with GetTime alone, unlike the energy comparers, which
        // use the longer shared chain.
        int ret = a.Rarity - b.Rarity;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByLevel(HERO.ModelData a, HERO.ModelData b) {
        int ret = a.Level - b.Level;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByHP(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.HP - (int)b.HP;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsBySP(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.SP - (int)b.SP;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByATK(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.Atk - (int)b.Atk;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByDEF(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.Def - (int)b.Def;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByHIT(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.Hit - (int)b.Hit;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByAVO(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.Avo - (int)b.Avo;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    public static int CompareModelsByLUK(HERO.ModelData a, HERO.ModelData b) {
        int ret = (int)a.Luk - (int)b.Luk;
        
        if (ret == 0) {
            ret = CompareModelsByGetTime(a, b);
        }
        
        return ret;
    }
    #endregion
    #region 絞り込み
    /// <summary>
    /// 保持するデータを絞り込む
    /// </summary>
    public Attr CurrentModelSortAttr { get; set; }
    /// <summary>
    /// SortModels reads this and does not substitute a default for NONE.
    /// </summary>
    public Order CurrentModelSortOrder { get; set; }
    /// <summary>
    /// FilterModels keeps only models whose CharacterCN equals this value. Zero or a negative value
    /// turns the filter off.
    /// </summary>
    public int CurrentModelFilterCharaCN { get; set; }
    /// <summary>
    /// True when either the attribute or the order has been set. Example: attribute NONE with order
    /// DESC reports true.
    /// </summary>
    public bool CurrentModelSort {
        get {
            return Attr.NONE != this.CurrentModelSortAttr || Order.NONE != this.CurrentModelSortOrder;
        }
    }

    /// <summary>
    /// キャラの絞込み条件
    /// </summary>
    public enum CharacterFilter
    {
        /// <summary>
        /// CharacterListFilter handles NONE through its default branch, so NONE keeps every model,
        /// the same as ALL.
        /// </summary>
        NONE,
        ALL,
        POSSESSION,
        NONPOSSESSION,
    }

    /// <summary>
    /// キャラの絞込み条件(位置)
    /// </summary>
    public enum CharacterFilterPosition
    {
        /// <summary>
        /// NONE and POSITIONALL have no case in CharacterListFilter's position switch, so they skip
        /// the position check.
        /// </summary>
        NONE,
        POSITIONALL,
        HERO,
        VILLAN,
    }

    /// <summary>
    /// キャラの並び替え条件
    /// </summary>
    public enum CharacterSort
    {
        /// <summary>
        /// CharacterListSort replaces NONE with DefaultCharacterSortParam. If that is also NONE,
        /// the list is only copied, and reversed for DESC.
        /// </summary>
        NONE,
        RARITY,
        NAME,
    }

    public CharacterSort CharacterSortParam { get; set; }
    public Order CharacterSortOrder { get; set; }

    public CharacterSort DefaultCharacterSortParam { get; set;}
    public Order DefaultCharacterSortOrder { get; set;}

    public CharacterFilter CharacterFilterParam { get; set; }
    public CharacterFilterPosition CharacterFilterPositionParam { get; set; }



    #endregion

    /// <summary>
    /// 共通メニュー
    /// </summary>
    private void Awake()
    {
        // Only the first instance registers itself. Later instances stay active but are not
        // reachable through SharedInstance.
        if (SharedInstance != null)
        {
            return;
        }
        SharedInstance = this;
    }

	public SortPopup ShowSortPopup(){
		// Loads the prefab through GetObject, parents the instance under the child named Canvas,
		// and returns the component from the new instance. The other Show methods follow the same
		// steps with their own prefab name and component type.
		GameObject obj = Instantiate(GetObject("SortPopup") as GameObject, this.transform.Find("Canvas") );
		return obj.GetComponent<SortPopup> ();
	}

	public  FilterPopup  ShowFilterPopup(){
		GameObject obj = Instantiate( GetObject("FilterPopup") as GameObject , this.transform.Find("Canvas") );
		return obj.GetComponent<FilterPopup> ();
	}

	public  CharacterSortPopup  ShowCharacterSortPopup(){
		GameObject obj = Instantiate( GetObject("CharacterSortPopup") as GameObject , this.transform.Find("Canvas") );
		return obj.GetComponent<CharacterSortPopup> ();
	}

	public  CharacterFilterPopup  ShowCharacterFilterPopup(){
		GameObject obj = Instantiate( GetObject("CharacterFilterPopup") as GameObject , this.transform.Find("Canvas") );
		return obj.GetComponent<CharacterFilterPopup> ();
	}

	public  CharacterChangeSortPopup  ShowCharacterChangeSortPopup(){
		GameObject obj = Instantiate( GetObject("CharacterChangeSortPopup") as GameObject , this.transform.Find("Canvas") );
		return obj.GetComponent<CharacterChangeSortPopup> ();
	}

	public CharacterNameFilterPopup ShowCharacterNameFilterPopup(){
		GameObject obj = Instantiate( GetObject("CharacterNameFilterPopup") as GameObject , this.transform.Find("Canvas") );
		return obj.GetComponent<CharacterNameFilterPopup> ();
	}

	public void CreateActiveFilters(HashSet<Filter> filters ){
		// Adopts the caller's set as it is. A null set becomes a new empty set. An empty set,
		// including the caller's own, gets ALL added, so IsAnyActiveFilter reads false afterwards.
		this.ActiveFilters = filters ;  
        if( this.ActiveFilters == null )
        {
            this.ActiveFilters = new HashSet<Filter>();
        }
       
		if( this.ActiveFilters.Count == 0 ){
			this.ActiveFilters.Add( SortFilterManager.Filter.ALL );
		}
	}

	public void CreateActiveEquips(HashSet<FilterEquip> filters ){
		// Follows the same steps as CreateActiveFilters, with EQUIPALL as the value added to an
		// empty set.
		this.ActiveEquips = filters ;  
        if( this.ActiveEquips == null )
        {
            this.ActiveEquips = new HashSet<FilterEquip>();
        }
        
		if( this.ActiveEquips.Count == 0 ){
			this.ActiveEquips.Add( SortFilterManager.FilterEquip.EQUIPALL );
		}
	}

	public void CreateActiveRaritys(HashSet<FilterRarity> filters ){
		// Follows the same steps as CreateActiveFilters, with RARITYALL as the value added to an
		// empty set.
		this.ActiveRarities = filters ;  
        if( this.ActiveRarities == null )
        {
            this.ActiveRarities = new HashSet<FilterRarity>();
        }
        if( this.ActiveRarities.Count == 0 ){
			this.ActiveRarities.Add( SortFilterManager.FilterRarity.RARITYALL );
		}
	}

    /// <summary>
    /// 選択している属性のテキストを返します
    /// </summary>
    public string GetSortAttrTxt()
    {
        // Only GET, LEVEL, RARITY, ATTR, SKILL, NONE and CHARA have their own labels. The stat
        // attributes fall through to the enum name, so HP shows as "HP".
        switch ( this.ActiveAttributes )
        {
            case Attr.GET:
                {
                    return "入手";
                }
            case Attr.LEVEL:
                {
                    return "レベル";
                }
            case Attr.RARITY:
                {
                    return "レア";
                }
            case Attr.ATTR:
                {
                    return "属性";
                }
            case Attr.SKILL:
                {
                    return "スキル";
                }
            case Attr.NONE:
                {
                    return "おすすめ";
                }
            case Attr.CHARA:
                {
                    return "キャラ";
                }
        }

        return this.ActiveAttributes.ToString();
    }

    public string GetCharacterSortAttrTxt()
    {
        // RARITY, NAME and NONE each have a label. Any other value falls through to its enum name.
        switch ( this.CharacterSortParam )
        {
            case CharacterSort.NAME:
                {
                    return "名前";
                }
            case CharacterSort.RARITY:
                {
                    return "レアリティ";
                }
            case CharacterSort.NONE:
                {
                    return "おすすめ";
                }
        }

        return this.CharacterSortParam.ToString();
    }


    public string characterSortText { get; set; }
    public string characterChangeSortText { get; set; }


    #region 仕方ないから複製
    /// <summary>
    /// エナジーをフィルタ
    /// </summary>
    public List<HERO.EnergyData> EnergyFilter( List<HERO.EnergyData> data ){
        // An energy is kept only if it passes all three checks. Each check is skipped when its set
        // is empty or holds its all-value or NONE. Example: filters {POWER}, rarities {RARITY5,
        // RARITY6} and equips {EQUIPALL} keep an energy with Attr 1 and Rarity 5, but drop one
        // with Attr 2 at the first check.
        List<HERO.EnergyData> retList = data.FindAll (delegate(HERO.EnergyData x) {
            if( activeFilters.Count != 0 
            && !activeFilters.Contains( SortFilterManager.Filter.ALL ) 
            && !activeFilters.Contains( SortFilterManager.Filter.NONE )
            && !activeFilters.Contains( (SortFilterManager.Filter)(int)x.Attr ) ){
                return false;
            }
            if( activeRarities.Count != 0 
            && !activeRarities.Contains( FilterRarity.RARITYALL ) 
            && !activeRarities.Contains( FilterRarity.NONE )
            && !activeRarities.Contains( (FilterRarity)(int)x.Rarity ) ){
                return false;
            } 
            // The equip state is reduced to EQUIP or NONEQUIP so it can be looked up in the same
            // set the popup fills.
            FilterEquip filterEquip = ( (x.IsEquip == true) ? FilterEquip.EQUIP : FilterEquip.NONEQUIP );
            if( activeEquips.Count != 0 
            && !activeEquips.Contains( FilterEquip.EQUIPALL ) 
            && !activeEquips.Contains( FilterEquip.NONE )
            && !activeEquips.Contains( filterEquip ) ){
                return false;
            }
            return true;
        } );
        return retList;
    }

    public List<HERO.Net.Master.MstModel.Model> CharacterListSort( List<HERO.Net.Master.MstModel.Model> list )
    {
        // Resolves NONE to the defaults and writes them back, the same way EnergySort does. The
        // switch below then reads the property, which already holds the resolved value.
        var sort_param = CharacterSortParam;
        var sort_order = CharacterSortOrder;
        if (sort_param == CharacterSort.NONE) {
            CharacterSortParam = DefaultCharacterSortParam;
            sort_param = DefaultCharacterSortParam;
        }

        if (sort_order == Order.NONE) {
            CharacterSortOrder = DefaultCharacterSortOrder;
            sort_order = DefaultCharacterSortOrder;
        }

        var sorted_list = new List<HERO.Net.Master.MstModel.Model>(list);
        switch (CharacterSortParam)
        {
            case SortFilterManager.CharacterSort.RARITY:
                {
                    sorted_list.Sort(delegate(HERO.Net.Master.MstModel.Model a, HERO.Net.Master.MstModel.Model b) {
                        // Rarity comes from the player's own model info. Models with no entry
                        // count as rarity 0 and sort before every owned model in ascending order.
                        // Equal rarities are ordered by id.
                        int a_rarity = 0;
                        int b_rarity = 0;
                        var model_A = HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(a.model_cn);
                        var model_B = HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(b.model_cn);
                        if (model_A != null) {
                            a_rarity = model_A.Rarity;
                        }
                        if (model_B != null) {
                            b_rarity = model_B.Rarity;
                        }

                        int ret = a_rarity - b_rarity;
                        if (ret == 0) {
                            return a.id - b.id;
                        }
                        return ret;
                    });
                    break;
                }
            case SortFilterManager.CharacterSort.NAME:
                {
                    sorted_list.Sort(delegate(HERO.Net.Master.MstModel.Model a, HERO.Net.Master.MstModel.Model b) {
                        // Orders by the name_kana text with string.CompareTo, which is
                        // culture-sensitive. Equal names fall back to id, so the order is fixed.
                        int ret = a.name_kana.CompareTo(b.name_kana);
                        if (ret == 0) {
                            return a.id - b.id;
                        }
                        return ret;
                    });
                    break;
                }
        }

        // DESC reverses the whole result, so the id tie-breaks also run from high to low.
        if (CharacterSortOrder == SortFilterManager.Order.DESC)
        {
            sorted_list.Reverse();
        }
        return sorted_list;
    }

    /// <summary>
    /// 並び替え条件が新しい入手順序で取れないときのために
    /// </summary>
    /// <returns>The get time sort.</returns>
    /// <param name="ret">Ret.</param>
    int CheckGetTimeSort(int ret, HERO.EnergyData a, HERO.EnergyData b){
        if (ret == 0) {
            ret = String.Compare( a.GetTime, b.GetTime );
        }
        return ret;
    }
    
    /// <summary>
    /// Filters the model.
    /// </summary>
    /// <returns>The model.</returns>
    public List<HERO.ModelData> FilterModels(List<HERO.ModelData> list) {
        // With no character filter set, this returns the input list itself rather than a copy, so
        // changes to the result also change the caller's list.
        if (SortFilterManager.SharedInstance.CurrentModelFilterCharaCN <= 0) {
            return list;
        } else {
            return list.FindAll(i => {
                return i.CharacterCN == SortFilterManager.SharedInstance.CurrentModelFilterCharaCN;
            });
        }
    }
    
    /// <summary>
    /// Passing null restores CompareModelsByDefault for NONE sorts in SortModels.
    /// </summary>
    public void SetModelSortDefaultCompareFuncOverride(System.Comparison<HERO.ModelData> func) {
        m_modelSortDefaultCompareFuncOverride = func;
    }

    /// <summary>
    /// Each model must pass the position check first and then the possession check. Ownership means
    /// ModelInfo has data for the model's model_cn. Example: with position HERO and filter
    /// NONPOSSESSION, only unowned models whose character's position is HEROS are added.
    /// </summary>
    public List<HERO.Net.Master.MstModel.Model> CharacterListFilter(List<HERO.Net.Master.MstModel.Model> list)
    {
        List<HERO.Net.Master.MstModel.Model> result = new List<HERO.Net.Master.MstModel.Model>();

        foreach (HERO.Net.Master.MstModel.Model model in list)
        {
            // 位置絞込み
            var mstChar = HERO.Net.Master.MasterDataManager.Master.m_char.GetDataFromCharCN(model.char_cn);
            switch (CharacterFilterPositionParam)
            {
                case SortFilterManager.CharacterFilterPosition.HERO:
                    {
                        // Inside the switch, continue skips to the next model in the foreach loop.
                        // A model that fails the position check therefore never reaches the
                        // possession switch.
                        if (mstChar.position != HERO.Net.Master.MstChar.Position.HEROS)
                        {
                            continue;
                        }
                        break;
                    }
                case SortFilterManager.CharacterFilterPosition.VILLAN:
                    {
                        if (mstChar.position != HERO.Net.Master.MstChar.Position.VILLAIN)
                        {
                            continue;
                        }
                        break;
                    }
            }

            // 所有絞込み
            switch (CharacterFilterParam)
            {
                case SortFilterManager.CharacterFilter.ALL:
                    {
                        result.Add(model);
                        break;
                    }
                case SortFilterManager.CharacterFilter.POSSESSION:
                    {
                        if (HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(model.model_cn) != null)
                        {
                            result.Add(model);
                        }
                        break;
                    }
                case SortFilterManager.CharacterFilter.NONPOSSESSION:
                    {
                        if (HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(model.model_cn) == null)
                        {
                            result.Add(model);
                        }
                        break;
                    }
                // CharacterFilter.NONE lands here and keeps the model, just as ALL does.
                default:
                    {
                        result.Add(model);
                        break;
                    }
            }
        }
        return result;
    }

    #endregion
}
