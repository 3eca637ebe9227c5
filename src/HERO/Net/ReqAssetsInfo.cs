/*
 * Request for Assets/info whose body carries target, an array of string-to-string maps written as
 * a JSON array of objects; IsValid adds no check to the base.
 */
using System.Collections.Generic;

namespace HERO.Net
{
    /// <summary>
    /// assetsinfo. assets info api
    /// アイテム情報.
    /// </summary>
    public class ReqAssetsInfo : ReqBase
    {
        public ReqAssetsInfo()
        {
        }

        public override string ApiName()
        {
            return "Assets/info";
        }

        public Dictionary<string, string>[] target { get; set; }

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
