/*
 * Request for "Master/info" whose target property is an array of string-to-string dictionaries;
 * IsValid never looks at target, so a null target is not rejected here.
 */
using System.Collections.Generic;

namespace HERO.Net
{
    public class ReqMasterInfo : ReqBase
    {
        public ReqMasterInfo()
        { }

        public override string ApiName()
        {
            return "Master/info";
        }

        public Dictionary<string, string>[] target { get; set; }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
