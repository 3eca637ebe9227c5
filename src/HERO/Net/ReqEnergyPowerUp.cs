/*
 * Power-up request for Energy/powerUp carrying a base energy id, the material energies and items
 * to consume, and a skill_up_item code. After a successful reply Send calls
 * OnPreApplyResponseDataToLocal, which removes the consumed materials from local inventory before
 * the response data is applied.
 */
using System.Collections;
using UnityEngine;

namespace HERO.Net
{
    /// <summary>
    /// energypowerup.energy power up api
    /// エナジーパワーアップ
    /// POST /energy/powerup
    /// </summary>
    public class ReqEnergyPowerUp : ReqBase
    {
        /// <summary>
        /// ベースになるエナジーID
        /// </summary>
        public int base_energy_id;

        /// <summary>
        /// 素材になるエナジーID
        /// </summary>
        public MaterialEnergyList[] material_energy_list;

        /// <summary>
        /// 消費するアイテム
        /// </summary>
        public MaterialItemList[] material_item_list;

        /// <summary>
        /// skill_up_itemのアイテムコードを指定する
        /// 特定のアイテムIDを指定すると数値がstatus加算とは別でUPする
        /// </summary>
        public int skill_up_item;

        public class MaterialEnergyList
        {
            public int energy_id;
        }

        public class MaterialItemList
        {
            public int item_cn;

            public int num;
        }

        public override string ApiName()
        {
            return "Energy/powerUp";
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// There is no yield here, so the removals run as soon as Send calls this, before the
        /// returned base enumerator starts. Both arrays must be non-null, even when empty, because
        /// foreach walks them directly.
        /// </summary>
        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            foreach (MaterialEnergyList order in material_energy_list)
            {
                HERONetwork.EnergyInfo.RemoveEnergyFromID(order.energy_id);
            }

            foreach (MaterialItemList order in material_item_list)
            {
                HERONetwork.ItemInfo.RemoveItemFromCN(order.item_cn, order.num);
            }

            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
