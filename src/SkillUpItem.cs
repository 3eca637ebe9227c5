/*
 * One row of a skill-up item list: it shows an item's icon, name, owned count and the count needed
 * for the next skill level, and toggles selection. The selection flag lives on the parent
 * EnergyPowerUp as IsSkillUp. The button handler and Clear read and write it there and report
 * changes through AddItemCount or SubItemCount. GetNeedCount relies on the skill and item numbers
 * that Init stores.
 */
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class SkillUpItem : UIBase
{
	/// <summary>
	/// Colors for the owned count: the first is used when fewer items are owned than needed, the
	/// second otherwise.
	/// </summary>
	[SerializeField]
	private Color notEnoughItemColor;
	[SerializeField]
	private Color enoughItemColor;

    private int m_itemcn;
    private int m_possessionCount;
    private int m_skillLevel;
    private int m_skillCN;
    private EnergyPowerUp m_parentEnergyPowerUpComponent;

    public void Init(int skill_cn, int skill_level, HERO.ItemData item, bool isMaxSkillLevel, EnergyPowerUp energyPowerUpComponent)
    {
        m_itemcn  = item.ItemCN;
        m_possessionCount = item.Count;
        m_skillCN = skill_cn;
        m_skillLevel = skill_level;
        m_parentEnergyPowerUpComponent = energyPowerUpComponent;
        this.GetComponentFromName<CommonIcon>("@SkillItemIcon", true).Init(item, null);

        this.GetComponentFromName<Text>("@SkillItemName", true).text = item.Name;
        this.GetComponentFromName<Text>("@UseNum", true).text = GetPossession().ToString("#,0");
        this.GetComponentFromName<Text>("@NeedNum", true).text = GetNeedCount().ToString("#,0");

        // Selecting shows the count left after paying (10 owned and 3 needed shows 7), turns the
        // button red and sets the parent flag. Deselecting restores the owned count and white
        // color. Both paths report to the parent with a second argument of 0.
        this.GetComponentFromName<Button>("@SkillUp",true).onClick.AddListener(() =>
            {
                if (m_parentEnergyPowerUpComponent.IsSkillUp)
                {
                    this.GetComponentFromName<Text>("@UseNum", true).text = m_possessionCount.ToString("#,0");
                    this.GetComponentFromName<Image>("@SkillUp", true).color = Color.white;
                    this.GetComponentFromName<MultiImageButton>("@SkillUp", true).GetComponentInChildren<Text>().text = "スキルUP";

                    m_parentEnergyPowerUpComponent.IsSkillUp = false;
                    m_parentEnergyPowerUpComponent.SubItemCount(item.ItemCN, 0);
                }
                else
                {
                    this.GetComponentFromName<Text>("@UseNum", true).text = (m_possessionCount - GetNeedCount()).ToString("#,0");
                    this.GetComponentFromName<Image>("@SkillUp", true).color = Color.red;
                    this.GetComponentFromName<MultiImageButton>("@SkillUp", true).GetComponentInChildren<Text>().text = "選択中";

                    m_parentEnergyPowerUpComponent.IsSkillUp = true;
                    m_parentEnergyPowerUpComponent.AddItemCount(item.ItemCN, 0);
                }
            });

        // The button starts enabled and is then disabled if the items are short or the skill is
        // already at max level. Either check alone disables it.
        this.GetComponentFromName<MultiImageButton>("@SkillUp", true).interactable = true;
        if (GetPossession() < GetNeedCount())
        {
            this.GetComponentFromName<Text>("@UseNum", true).color = notEnoughItemColor;
            this.GetComponentFromName<MultiImageButton>("@SkillUp", true).interactable = false;
        }
        else
        {
            this.GetComponentFromName<Text>("@UseNum", true).color = enoughItemColor;
        }



        // まだスキルレベルが最大で無いことチェックする
        if (isMaxSkillLevel)
        {
            this.GetComponentFromName<MultiImageButton>("@SkillUp", true).interactable = false;
        }
    }

    public int GetPossession()
    {
        return m_possessionCount;
    }

    /// <summary>
    /// Finds the skill's level data at the stored level and follows its pow_item_price_cn to a
    /// price list. It returns the num of this item's entry, or 0 when the list is empty.
    /// </summary>
    public int GetNeedCount()
    {
        var skillData = MasterDataManager.Master.m_skill.GetLevelDataFromCN(m_skillCN, m_skillLevel, 1);
        var priceData = MasterDataManager.Master.m_price.GetAllDataFromPriceCN(skillData.pow_item_price_cn);

        if (priceData.Count == 0)
        {
            return 0;
        }
        MstPrice.Price price = priceData.Find(i => i.content_cn == m_itemcn);
        // Find gives null when no price matches this item, which is treated as no cost.
        return price != null ? price.num : 0;
    }

    /// <summary>
    /// Resets the button to its unselected look. The owned count and parent flag are restored only
    /// when the parent is currently selected.
    /// </summary>
    public void Clear()
    {
        if(m_parentEnergyPowerUpComponent != null && m_parentEnergyPowerUpComponent.IsSkillUp)
        {
            this.GetComponentFromName<Text>("@UseNum", true).text = m_possessionCount.ToString("#,0");
            m_parentEnergyPowerUpComponent.IsSkillUp = false;
        }
        this.GetComponentFromName<Image>("@SkillUp", true).color = Color.white;
        this.GetComponentFromName<MultiImageButton>("@SkillUp", true).GetComponentInChildren<Text>().text = "スキルUP";
    }
}
