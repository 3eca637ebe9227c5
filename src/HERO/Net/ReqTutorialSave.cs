/*
 * Request for "Tutorial/save" carrying tutorial_no; before the response is applied locally, it
 * updates HERONetwork.TutorialInfo from the same tutorial_no it sent.
 */
using System.Collections;

namespace HERO.Net
{
    public class ReqTutorialSave : ReqBase
    {
        public int tutorial_no;
        public ReqTutorialSave()
        { }

        public override string ApiName()
        {
            return "Tutorial/save";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }

        /// <summary>
        /// There is no yield here, so the update runs as soon as the method is called, ahead of the
        /// base step whose enumerator is returned.
        /// </summary>
        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            // チュートリアル更新
            HERONetwork.TutorialInfo.UpdateFrom(tutorial_no);

            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
