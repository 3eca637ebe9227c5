/*
 * Holds the player's item stacks (database ID, item number, count) read from a JSON array;
 * applying them passes the object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDItem : ResponseBase
	{
		public ResDItem()
		{ }

        public class Item
        {
            public Item()
            {}
            public int item_id { get; set; }        //dbで管理しているid

            public int item_cn { get; set; }        //アイテム番号

            public int num { get; set; }        //アイテムの所持数
        }


		/// <summary>
		/// Stays null until Parse fills it.
		/// </summary>
		public Item[] ItemList = null;

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }
		
        public override ResponseBase Parse(JsonReader json)
        {
            ItemList = JsonMapper.ToObject<Item[]>(json);
            return this;
        }
	}
}
