/*
 * Wraps one energy, either owned and filled from a server record through UpdateFrom, or unowned
 * and built from a CN with a generated ID. Both paths end in Init, which caches the energy, group
 * and level master records and derives stats, skill and the highest reachable rarity from them.
 * Most display getters then read those cached records and fall back to empty, null or default
 * values when the group record is absent. IsNew, IsEquip and Count query global state (local save
 * data, team info, the owned energy list) on every read instead of caching it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace HERO
{
  public class EnergyData : HeroContent
  {
    /// <summary>
    /// Server record last passed to UpdateFrom; stays null for instances built from a CN.
    /// </summary>
    private Net.ResDEnergy.Energy m_resEnergyData;

    private Net.Master.MstEnergy.Energy m_mstEnergyData;
    private Net.Master.MstEnergy.EnergyLevel m_mstEnergyLevelData;
    private Net.Master.MstEnergy.EnergyGroup m_mstEnergyGroupData;
    /// <summary>
    /// Every level row for this energy's rarity; MaxLevel scans it on each read.
    /// </summary>
    private List<Net.Master.MstEnergy.EnergyLevel> m_mstEnergyAllLevelData;

    /// <summary>
    /// Static counter shared by all instances: each unowned EnergyData takes its current value and
    /// then increments it, so the first gets 0, the next 1, and so on for the life of the process.
    /// </summary>
    private static int energyID = 0;

    public EnergyData(Net.ResDEnergy.Energy res)
    {
      UpdateFrom(res);
    }

    public EnergyData(int cn, int lv = 1, int skill_lv = 1)
    {
      EnergyCN = cn;
      Level = lv;
      SkillLevel = skill_lv;
      // Only this constructor sets Unowned; UpdateFrom never changes it, and Exp, GetTime and
      // Protect keep their default values here.
      Unowned = true;
      // MEMO: 仮に未所有とはいえ、IDが被ると共闘キャラを選べなくなるので、実際のIDに被らない扱いとしてIDを生成して持たせる
      EnergyID = energyID;
      energyID++;

      Init();
    }

    public int EnergyID { get; private set; }

    public int EnergyCN { get; private set; }

    public int EnergyInitCN { get; private set; }

    public int GroupCN { get; private set; }

    public int CharCN { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Level { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Exp { get; private set; }

    /// <summary>
    /// Unlike the other fields it has a public setter; the next UpdateFrom overwrites it from the
    /// server flag.
    /// </summary>
    public bool Protect { get; set; }

    public string GetTime { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt HP { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SP { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Atk { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Def { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Hit { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Avo { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Luk { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Attr { get; private set; }

    public int SkillCN { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SkillLevel { get; private set; }

    public SkillData SkillData { get; private set; }

    public bool Unowned { get; private set; }

    // 横画像か
    public bool IsHorizontal { get { return (m_mstEnergyGroupData != null) ? (m_mstEnergyGroupData.layout == 1) : false; } }

    // 名前
    public override string Name
    {
      get
      {
        if (m_mstEnergyGroupData == null)
        {
          return string.Empty;
        }

        return m_mstEnergyGroupData.name;
      }
    }

    // 説明
    public override string Detail
    {
      get
      {
        if (SkillData == null)
        {
          return string.Empty;
        }

        return SkillData.Detail;
      }
    }

    // コンテンツ種別
    public override int ContentType => 50;

    // コンテンツCN
    public override int ContentCN => EnergyCN;

    // 金枠倍率
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Rarity
    {
      get
      {
        // Rarity is 0 when the group record is missing; Init passes this value to the level
        // lookups, so the group record must be cached before it is read.
        if (m_mstEnergyGroupData == null)
        {
          return 0;
        }
        else
        {
          return m_mstEnergyGroupData.rarity;
        }
      }
    }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt RarityMax { get; private set; }

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Position
    {
      get
      {
        if (m_mstEnergyGroupData == null)
        {
          return 1; // 前衛
        }
        else
        {
          return m_mstEnergyGroupData.position;
        }
      }
    }

    public bool IsNew
    {
      get
      {
        // The new flag lives in local save data keyed by EnergyID, not in this object, so a new
        // instance with the same ID sees the same flag.
        return LocalSaveDataManager.NewData.IsNew(EnergyID);
      }

      set
      {
        LocalSaveDataManager.NewData.SetNew(EnergyID, value);
      }
    }

    public bool IsEquip
    {
      get
      {
        var teamInfo = Net.HERONetwork.TeamInfo;
        // Scans every equip slot of every team for this EnergyID and returns on the first hit, so
        // each read costs up to teams times equips.
        foreach(var team in teamInfo.TeamList)
        {
          foreach(var equip in team.EquipList)
          {
            if(equip.EnergyIDList.ContainsValue(EnergyID))
            {
               return true;
            }
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Energies have no speed or critical stat; both always read 0.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Spd { get { return 0; } }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Cri { get { return 0; } }


    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt MaxLevel
    {
      get
      {
        // With no level rows, or if every row is below level 1, the maximum is 1.
        if (m_mstEnergyAllLevelData == null)
        {
          return 1;
        }

        var maxLevel = 1;
        foreach (var energyLevelData in m_mstEnergyAllLevelData)
        {
          maxLevel = UnityEngine.Mathf.Max(energyLevelData.level, maxLevel);
        }

        return maxLevel;
      }
    }

    public string IconAssetPath
    {
      get
      {
        if (m_mstEnergyGroupData == null)
        {
          return null;
        }

        return string.Format("UI/icon/Card/{0}.png", m_mstEnergyGroupData.icon_path);
      }
    }

    public string CardAssetPath
    {
      get
      {
        if (m_mstEnergyGroupData == null)
        {
          return null;
        }

        return string.Format("Card/{0}.png", m_mstEnergyGroupData.card_path);
      }
    }

    public string FrameAssetPath
    {
      get
      {
        if (m_mstEnergyData == null)
        {
          return null;
        }

        if(IsHorizontal)
        {
          // Builds e.g. UI/Frame/CardRarity_H_03_05.png for Attr 3 and Rarity 5; d2 pads each
          // number to two digits, and the V variant is used when the layout is not horizontal.
          return string.Format("UI/Frame/CardRarity_H_" + Attr.ToString("d2") + "_" + Rarity.ToString("d2") + ".png");
        }
        else
        {
          return string.Format("UI/Frame/CardRarity_V_" + Attr.ToString("d2") + "_" + Rarity.ToString("d2") + ".png");
        }

      }
    }

    /// <summary>
    /// Builds a new list on each read: group-level sales first, then sales for the current level
    /// row, each skipped when its record is missing.
    /// </summary>
    public List<Net.Master.MstSales.Sales> SalesList
    {
      get
      {
        var temp = new List<Net.Master.MstSales.Sales>();
        if (m_mstEnergyGroupData != null)
        {
          temp.AddRange(Net.Master.MasterDataManager.Master.m_sales.GetDataFromCN(m_mstEnergyGroupData.sales_cn));
        }

        if (m_mstEnergyLevelData != null)
        {
          temp.AddRange(Net.Master.MasterDataManager.Master.m_sales.GetDataFromCN(m_mstEnergyLevelData.sales_cn));
        }

        return temp;
      }
    }

    public override int Count
    {
      get
      {
        // Counts every owned energy in the global list with this EnergyCN, not just this instance.
        var temp = Net.HERONetwork.EnergyInfo.EnergyList.FindAll(x => x.EnergyCN == EnergyCN);

        if (temp == null || !temp.Any())
        {
          return 0;
        }

        return temp.Count;
      }
    }

    public string Unit
    {
      get
      {
        return "枚";
      }
    }

    /// <summary>
    /// Replaces every server-side field and then re-derives all master-based values. Protect is
    /// true only for flag 1 (1: locked, 2: unlocked, as ResDEnergy documents).
    /// </summary>
    public void UpdateFrom(Net.ResDEnergy.Energy res)
    {
      m_resEnergyData = res;

      EnergyID = m_resEnergyData.energy_id;
      EnergyCN = m_resEnergyData.energy_cn;
      Level = m_resEnergyData.level;
      Exp = m_resEnergyData.exp;
      Protect = m_resEnergyData.protect == 1;
      GetTime = m_resEnergyData.obtain_time;
      SkillLevel = m_resEnergyData.skill_lv;
      // Init must run after EnergyCN and Level are assigned, since the master lookups and the stat
      // curve read them.
      Init();
    }

    private void Init()
    {
      // Reads fields of both the energy and group records without null checks, so EnergyCN must
      // exist in master data with a valid group.
      m_mstEnergyData = Net.Master.MasterDataManager.Master.m_energy.GetDataFromCN(EnergyCN);
      m_mstEnergyGroupData = Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromGroupCN(m_mstEnergyData.energy_group_cn);
      // The group record has to be cached first: Rarity reads it, and both level lookups are keyed
      // by that rarity.
      m_mstEnergyLevelData = Net.Master.MasterDataManager.Master.m_energy.GetLevelDataFromRarity(Rarity, Level);
      m_mstEnergyAllLevelData = Net.Master.MasterDataManager.Master.m_energy.GetAllLevelDataFromRarity(Rarity);

      EnergyInitCN = m_mstEnergyData.energy_init_cn;
      GroupCN = m_mstEnergyGroupData.energy_group_cn;
      CharCN = m_mstEnergyGroupData.char_cn;

      // ステータスの計算
      float gcurve = 1f; // universal
      // Group type picks the curve exponent: 0.5 raises values early, 1.5 keeps them low until
      // late levels, and any other type stays linear.
      if (m_mstEnergyGroupData.type == 1) { gcurve = 0.5f; } // tank
      else if (m_mstEnergyGroupData.type == 3) { gcurve = 1.5f; } // attacker



      // MaxLevel scans the all-level rows, so they must be filled before these calls; each stat
      // runs from its min at level 1 to its max at MaxLevel.
      HP = CalcParam(Level, MaxLevel, m_mstEnergyData.hp_min, m_mstEnergyData.hp_max, gcurve);
      SP = CalcParam(Level, MaxLevel, m_mstEnergyData.sp_min, m_mstEnergyData.sp_max, gcurve);
      Atk = CalcParam(Level, MaxLevel, m_mstEnergyData.atk_min, m_mstEnergyData.atk_max, gcurve);
      Def = CalcParam(Level, MaxLevel, m_mstEnergyData.def_min, m_mstEnergyData.def_max, gcurve);
      Hit = CalcParam(Level, MaxLevel, m_mstEnergyData.hit_min, m_mstEnergyData.hit_max, gcurve);
      Avo = CalcParam(Level, MaxLevel, m_mstEnergyData.avo_min, m_mstEnergyData.avo_max, gcurve);
      Luk = CalcParam(Level, MaxLevel, m_mstEnergyData.luk_min, m_mstEnergyData.luk_max, gcurve);
      Attr = m_mstEnergyData.attr;
      SkillCN = m_mstEnergyGroupData.skill_cn;

      // SkillCN 0 means no skill and SkillData is not assigned, so Detail reads empty on a fresh
      // instance.
      if (SkillCN != 0)
      {
        SkillData = new SkillData(SkillCN, SkillLevel);
        // The attribute is applied after construction so the skill reflects this energy's Attr.
        SkillData.UpdateAttr(Attr);
      }

      // Follows the evolution chain from this energy to find the highest rarity it can reach.
      RarityMax = GetRarityMax(Rarity, m_mstEnergyData.evo_energy_cn);
    }

    /// <summary>
    /// Recurses through evo_energy_cn links and returns the largest rarity seen; a 0 link or a
    /// missing energy or group record ends the chain. Example: rarity 3 evolving into a rarity 4
    /// energy with no further link gives GetRarityMax(4, 0) = 4, then Max(4, 3) = 4.
    /// </summary>
    private int GetRarityMax(int rarityMax, int energyCN)
    {
      if (energyCN == 0)
      {
        return rarityMax;
      }

      var mstEnergyData = Net.Master.MasterDataManager.Master.m_energy.GetDataFromCN(energyCN);
      if (mstEnergyData == null)
      {
        return rarityMax;
      }

      var mstEnergyGroupData = Net.Master.MasterDataManager.Master.m_energy.GetGroupDataFromGroupCN(mstEnergyData.energy_group_cn);

      if (mstEnergyGroupData == null)
      {
        return rarityMax;
      }

      var rm = GetRarityMax(mstEnergyGroupData.rarity, mstEnergyData.evo_energy_cn);
      return UnityEngine.Mathf.Max(rm, rarityMax);
    }

    /// <summary>
    /// Loads the texture synchronously, so the callback has set it before it is returned; on an
    /// error the placeholder created here is returned.
    /// </summary>
    public UnityEngine.Texture GetTexture(string path)
    {
      var texture = new UnityEngine.Texture();
      AssetBundleManager.GetAssetSync(
        path,
        (asset, error) =>
        {
          if (this == null)
          {
            return;
          }

          if (error)
          {
            UnityEngine.Debug.LogError(path);
            return;
          }

          UnityEngine.Debug.Log(path);

          texture = asset as UnityEngine.Texture;
        },
        false);

      return texture;
    }

    /// <summary>
    /// _level		:	実レベル
    /// _level_max	:	実レベルの最大値
    /// _paramMin	:	カーブ明細のレベル1パラメータ値
    /// _paramMax	:	カーブ明細の最大レベルパラメータ値
    /// _gcurve		:	係数。（1＝線形カーブ）
    /// 
    /// 戻り	:	現在の実レベル、実画面でのパラメータ値
    /// </summary>
    private int CalcParam(int _level, int _level_max, int _paramMin, int _paramMax, float _gcurve = 1.0f)
    {
      // カーブ明細のパラメータ値について（Excel計算結果）
      // gcurve=0.1		：		0.12937	0.25874	0.34509	0.4011	0.43459	0.45789	0.47407	0.48537	0.49338	0.49902	0.5031	0.50602	0.50812	0.50959	0.51064	0.51138	0.51192	0.51231	0.51258	0.51278	0.51296	0.51306	0.51314	0.5132	0.51325	0.51328	0.5133	0.51332
      // gcurve=0.333	：		0.25	0.47116	0.59698	0.6664	0.70612	0.73029	0.74567	0.75603	0.76302	0.76781	0.77115	0.7735	0.77514	0.77629	0.77708	0.77761	0.77798	0.77824	0.77841	0.77854	0.77864	0.77871	0.77876	0.7788	0.77882	0.77884	0.77886	0.77887
      // gcurve=0.5	：		0.34605	0.57282	0.68932	0.74975	0.7841	0.80513	0.81831	0.82676	0.83244	0.83633	0.83905	0.84096	0.84231	0.84325	0.84391	0.84436	0.84468	0.8449	0.84505	0.84517	0.84524	0.8453	0.84533	0.84536	0.84538	0.84539	0.8454	0.84542
      // gcurve=1		：		0.5	0.64286	0.72414	0.76786	0.79279	0.80862	0.81844	0.82479	0.82889	0.83155	0.8333	0.83445	0.8352	0.83569	0.83601	0.83622	0.83636	0.83645	0.83651	0.83655	0.83657	0.83659	0.83661	0.83662	0.83662	0.83663	0.83663
      // gcurve=2		：		0.64324	0.76768	0.84479	0.88392	0.90436	0.91638	0.92351	0.92789	0.93059	0.93221	0.93317	0.93375	0.93407	0.93425	0.93436	0.93441	0.93444	0.93446	0.93447	0.93447	0.93448	0.93448	0.93448	0.93448	0.93448	0.93448	0.93448	0.93448
      // gcurve=3		：		0.73349	0.84333	0.89638	0.92065	0.93225	0.93855	0.94197	0.9436	0.94439	0.94474	0.94492	0.94496	0.94498	0.94499	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945	0.945
      // gcurve=10	：		0.88559	0.9537	0.97429	0.98011	0.98124	0.98146	0.9815	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151	0.98151

      float level = (float)(_level - 1);			// 実レベル
      float level_max = (float)(_level_max - 1);	// 実レベルの最大値
      int paramMin = (int)_paramMin;					// カーブ明細のレベル1パラメータ値
      int paramMax = (int)_paramMax;					// カーブ明細の最大レベルパラメータ値

      // Example: level 5 of 9 with min 100 and max 300 gives ratio 4/8 = 0.5; gcurve 1 yields 200,
      // gcurve 0.5 yields 200*0.707+100 = 241, gcurve 1.5 yields 200*0.354+100 = 170 after the int
      // cast truncates. Level 1 gives the min and MaxLevel gives the max.
      return (int)((paramMax - paramMin) * UnityEngine.Mathf.Pow((level / level_max), _gcurve) + paramMin);
    }
  }
}
