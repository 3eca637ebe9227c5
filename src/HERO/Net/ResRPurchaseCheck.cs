/*
 * Holds the server's purchase eligibility flags, each 0 or 1, as one object. CheckPurchase turns
 * them into the message to show, or an empty string when the purchase may go on.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRPurchaseCheck : ResponseBase
	{
		public ResRPurchaseCheck()
		{}

        //レスポンスはすべて0か1を返す
        //上限に達したら０を返す

        public class PurchaseCheck
        {
            public PurchaseCheck()
            {}
            public int birthday_regist { get; set; }		//誕生日の登録を行ったか（0：いいえ 1：はい）

            public int buy_enable { get; set; }			//実際に購入可能か（0：いいえ 1：はい）
            public int purchase_enable { get; set; }		//今月購入できるかどうか
            
            public int adult { get; set; }//大人かどうか（0：未成年 1：大人）
            public int hold_enable { get; set; }    //有償英雄魂数上限に達していないか
            
            /// <summary>
            /// Checks run in a fixed order and return the first failure: birthday, buy count,
            /// monthly limit, held-soul cap. With birthday_regist 1, buy_enable 1, purchase_enable
            /// 0 and hold_enable 0 only the monthly-limit message comes back. The adult flag is not
            /// read here.
            /// </summary>
            public string CheckPurchase()
            {
                if (this.birthday_regist == 0)
                {
                    return "誕生日が設定されていません。";
                }

                if (this.buy_enable == 0)
                {
                    return "購入数上限を超えるため購入できません。";
                }


                if (this.purchase_enable == 0)
                {
                    return "購入限度額を超過しているため、\n購入いただくことができません。\n\n※ないようがわからないときは、\nおうちのひとにがめんをみせてください。";
                }

		        if (this.hold_enable == 0)
				{
					return "有償英雄魂の所持数上限(9,999個)\nを超えるため購入できません。";
				}
                
                return string.Empty;
            }
        }

        public PurchaseCheck purchaseChecks { get; set; }        //複数あり得ないので配列じゃない

        public override ResponseBase Parse(JsonReader json)
        {
            purchaseChecks = JsonMapper.ToObject<PurchaseCheck>(json);
            return this;
        }
	}
}
