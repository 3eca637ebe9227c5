using System.Collections;
using System.Collections.Generic;
using HERO.Net.Master;

namespace HERO.Net
{
    /// <summary>
    /// Sends a gasha draw; on response, energies won from it are flagged as new in local save data.
    /// </summary>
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
        /// Reads "r_gasha" without a null check, so a response lacking it throws here.
        /// </summary>
        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            ResRGasha response = res.GetData("r_gasha") as ResRGasha;


            // ガシャ抽選NEW！
            List<int> idList = new List<int>();
            foreach (var gasha in response.GashaResult)
            {
                // Only content type 50 is an energy; other draw results are not marked new.
                if (gasha.content_type == 50)
                {
                    // エネルギーの場合は、内容から取得。
                    idList.Add(MasterDataManager.Master.m_energy.GetDataFromCN(gasha.content_cn).id);
                }
            }

            // Ids are collected first and flagged after, so one failed master lookup marks
            // nothing.
            foreach (var id in idList)
            {
                LocalSaveDataManager.NewData.SetNew(id, true);
            }

            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
