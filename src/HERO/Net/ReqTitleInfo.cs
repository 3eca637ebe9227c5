/*
 * Parameterless request for "Title/info" that answers true to IsIgnoreSession; its IsValid
 * override only returns ReqBase.IsValid's result.
 */
using UnityEngine;

namespace HERO.Net
{
    public class ReqTitleInfo : ReqBase
    {

        public ReqTitleInfo()
        { }

        public override string ApiName()
        {
            return "Title/info";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
