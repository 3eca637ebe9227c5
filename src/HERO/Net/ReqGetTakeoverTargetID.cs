/*
 * Request for "takeover/GetTakeoverTargetID" carrying endemic_code, platform, take_over_code and
 * take_over_password as properties. It answers true to both IsTakeoverUrl and IsIgnoreSession,
 * while IsValid only repeats ReqBase's check.
 */
using UnityEngine;

namespace HERO.Net
{
    public class ReqGetTakeoverTargetID : ReqBase
    {
        public string endemic_code { get; set; }
        public int platform { get; set; }
        public string take_over_code { get; set; }
        public string take_over_password { get; set; }

        public ReqGetTakeoverTargetID()
        { }

        public override string ApiName()
        {
            return "takeover/GetTakeoverTargetID";
        }

        public override bool IsTakeoverUrl()
        {
            return true;
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public override bool IsValid()
        {
            if (false == base.IsValid())
            {
                return false;
            }

            return true;
        }
    }
}
