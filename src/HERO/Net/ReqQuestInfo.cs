namespace HERO.Net
{
    /// <summary>
    /// Gets quest info.
    /// </summary>
    public class ReqQuestInfo : ReqBase
    {
        public ReqQuestInfo()
        { }

        public override string ApiName()
        {
            return "Quest/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
