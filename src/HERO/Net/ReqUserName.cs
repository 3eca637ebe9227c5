/*
 * Request for "User/name" carrying the new name; when its response is about to be applied, the
 * local user data takes the name this request sent, not a value read from the response.
 */
using System.Collections;

namespace HERO.Net
{
    public class ReqUserName : ReqBase
    {
        public ReqUserName()
        { }

        public override string ApiName()
        {
            return "User/name";
        }

        public string name { get; set; }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }

        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            //変更した名前でローカルユーザーデータを更新する
            HERONetwork.UserData.UpdateFromName(name);
            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
