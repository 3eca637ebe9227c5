/*
 * Request for "Present/receive" whose present_list holds Present entries, each wrapping one
 * present_id; IsValid does not inspect the list, so a null or empty list passes this override.
 */
using System.Collections.Generic;

namespace HERO.Net
{
    public class ReqPresentReceive : ReqBase
    {
        public List<Present> present_list;

        // Inner Class
        public class Present
        {
            public int present_id;
        }

        public ReqPresentReceive()
        { }

        public override string ApiName()
        {
            return "Present/receive";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
