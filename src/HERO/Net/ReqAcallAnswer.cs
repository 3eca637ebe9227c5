namespace HERO.Net
{
    /// <summary>
    /// acallanswer.acall answer api
    /// POST /acall/answer.
    /// </summary>
    public class ReqAcallAnswer : ReqBase
    {
        public override string ApiName()
        {
            return "Acall/answer";
        }

        /// <summary>
        /// Gets the help_info_id.
        /// </summary>
        /// <value>help_info_id.</value>
        public string help_info_id;
        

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
