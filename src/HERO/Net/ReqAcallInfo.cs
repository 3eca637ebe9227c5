/*
 * Request for the Acall/info path; it sends no fields of its own, and its IsValid passes whenever
 * the base check does.
 */
namespace HERO.Net
{
    /// <summary>
    /// acallget.acall info api
    /// アクセス取得API
    /// POST /acall/info.
    /// </summary>
    public class ReqAcallInfo : ReqBase
    {
        public override string ApiName()
        {
            return "Acall/info";
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            return true;
        }
    }
}
