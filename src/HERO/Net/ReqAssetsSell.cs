/*
 * Request for Assets/sell; energy_list goes out as an array of objects that each hold one
 * energy_id, and IsValid adds no check to the base.
 */
namespace HERO.Net
{
    /// <summary>
    /// assetssell.assets sell api
    /// エナジー、item売る←効かないようにする機能のみ.
    /// </summary>
    public class ReqAssetsSell : ReqBase
    {
        public ReqAssetsSell()
        {
        }

        public override string ApiName()
        {
            return "Assets/sell";
        }

        public SellEnergyList[] energy_list { get; set; }

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            return true;
        }

        public class SellEnergyList
        {
            public int energy_id;
        }
    }
}
