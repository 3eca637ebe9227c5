/*
 * Keeps the player's item stock as a list of ItemData, filled and refreshed by merging server item
 * responses, and answers count queries by content number. Those counts also drive a pass over the
 * model master table. For each model it picks the evolution price when the player owns that model,
 * or the unlock price when they don't, and tests whether the held item count covers that price.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstModel;
using static HERO.Net.Master.MstPrice;

namespace HERO
{
    public class ItemInfo
    {
        public ItemInfo()
        {
            ItemList = new List<ItemData>();
        }
        public List<ItemData> ItemList { get; private set; }
        /// <summary>
        /// Linear search that returns the first entry whose ItemCN matches, or null when none does.
        /// </summary>
        public ItemData GetDataFromCN(int cn)
        {
            return ItemList.Find((i) => { return i.ItemCN == cn; });
        }
        /// <summary>
        /// A missing item reads as zero, so price checks treat an unowned item as an empty stock.
        /// </summary>
        public int GetCountFromCN(int cn)
        {
            ItemData item_data = GetDataFromCN(cn);
            if (item_data == null)
            {
                return 0;
            }
            return item_data.Count;
        }
        public void RemoveItemFromCN(int cn,int num)
        {
            ItemData item_data = GetDataFromCN(cn);
            // The entry is dropped only when num equals its current count, e.g. Count 3 and num 3;
            // with num 2, both the list and the entry are left unchanged.
            if (item_data != null && item_data.Count - num == 0)
            {
                ItemList.Remove(item_data);
            }
        }
        public ItemData GetDataFromID(int id)
        {
            return ItemList.Find((i) => { return i.ItemID == id; });
        }
        /// <summary>
        /// Example: a price row asking for 3 of an item the player holds 5 of counts that model,
        /// while holding 2 does not.
        /// </summary>
        public int GetModelGetOrEvolutionCount()
        {
            int count = 0;
            List<Model> model_list = MasterDataManager.Master.m_model.data.model;
            foreach(Model model in model_list)
            {
                if(HERONetwork.ModelInfo.GetDataFromCN(model.model_cn) != null)
                {
                    ModelData own_model = HERONetwork.ModelInfo.GetDataFromCN(model.model_cn);
                    Price master_price = MasterDataManager.Master.m_price.GetDataFromPriceCN(own_model.EvolutionPriceCN);
                    if(master_price == null)
                    {
                        continue;
                    }
                    int have_price_item = GetCountFromCN(master_price.content_cn);
                    if(have_price_item >= master_price.num)
                    {
                        count++;
                    }
                }
                else
                {
                    // An unlock price number of 0 marks a model with no unlock price, so that
                    // model is never counted.
                    if(model.unlock_price_cn == 0)
                    {
                        continue;
                    }
                    Price master_price = MasterDataManager.Master.m_price.GetDataFromPriceCN(model.unlock_price_cn);
                    if (master_price == null)
                    {
                        continue;
                    }
                    int have_price_item = GetCountFromCN(master_price.content_cn);
                    if (have_price_item >= master_price.num)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Entries are matched by item_id rather than content number, and items absent from the
        /// response keep their current data.
        /// </summary>
        public void UpdateFrom(ResDItem res)
        {
            foreach(ResDItem.Item item in res.ItemList)
            {
                ItemData item_data = GetDataFromID(item.item_id);
                if (item_data != null)
                {
                    item_data.UpdateFrom(item);
                }
                else
                {
                    ItemList.Add(new ItemData(item));
                }
            }
        }
    }
}
