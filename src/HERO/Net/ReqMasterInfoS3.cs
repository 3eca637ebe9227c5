/*
 * Request for "Master/infoS3" with the same target array shape as ReqMasterInfo but no IsValid
 * override.
 */
using System.Collections.Generic;

namespace HERO.Net
{
    public class ReqMasterInfoS3 : ReqBase
    {
        public ReqMasterInfoS3()
        { }

        public override string ApiName()
        {
            return "Master/infoS3";
        }

        public Dictionary<string, string>[] target { get; set; }
    }
}
