/*
 * Request for "Gasha/draw" with gasha_id and approach that, before the response is applied
 * locally, marks newly drawn energies as NEW. It reads the r_gasha and d_energy entries from the
 * response, gathers distinct energy ids not yet found in HERONetwork.EnergyInfo, then sets each
 * one as new in LocalSaveDataManager.NewData.
 */
using System.Collections;
using System.Collections.Generic;
using HERO.Net.Master;

namespace HERO.Net
{
    public class ReqGashaDraw : ReqBase
    {
        public int gasha_id;
        public int approach;
        public ReqGashaDraw()
        { }

        public override string ApiName()
        {
            return "Gasha/draw";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
        
        /// <summary>
        /// There is no yield here, so all the marking runs as soon as the method is called; the
        /// enumerator handed back is the base one.
        /// </summary>
        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            ResRGasha response = res.GetData("r_gasha") as ResRGasha;
            ResDEnergy energies = res.GetData("d_energy") as ResDEnergy;


            // ガシャ抽選NEW！
            List<int> idList = new List<int>();
            foreach (var gasha in response.GashaResult)
            {
                // Only results with content_type 50 are expanded, and only when a d_energy block
                // came back; with a null energies every result is skipped.
                if (gasha.content_type == 50 && energies != null)
                {
                    // エネルギーの場合は、内容から取得。NEW is read per owned energy_id
                    // (EnergyData.IsNew), so the ids of this content not yet held locally are flagged.
                    foreach (var energy in energies.GetDEnergys(gasha.content_cn))
                    {
                        if (HERONetwork.EnergyInfo.GetDataFromID(energy.energy_id) == null && !idList.Contains(energy.energy_id))
                        {
                            idList.Add(energy.energy_id);
                        }
                    }
                }
            }

            // Ids are collected first and flagged after.
            foreach (var id in idList)
            {
                LocalSaveDataManager.NewData.SetNew(id, true);
            }

            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
