/*
 * Request for "Item/consume" naming an item_cn plus an ItemParams object with num and quest_cn;
 * IsValid leaves item_params unchecked, so only ReqBase can reject a null one.
 */
namespace HERO.Net
{
    public class ReqItemConsume : ReqBase
    {
        public int item_cn;
        public ItemParams item_params;

        // Inner Class
        public class ItemParams
        {
            public int num;
            public int quest_cn;
        }

        public ReqItemConsume()
        { }

        public override string ApiName()
        {
            return "Item/consume";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
