/*
 * Keeps the latest parsed response of each kind in one property per JSON key, named the same as
 * that key. Apply writes a response into the property named by its key, by reflection: keys in
 * IgnoreList are dropped, a key ending in "_del" first removes matching rows from its base
 * property, and an empty property takes the new value, while a filled one merges it in. Apply must
 * be given a key that names a public property of this class.
 */
using System.Collections.Generic;
namespace HERO.Net
{
    public class ResponseData
	{
        /// <summary>
        /// With no list given, an empty IgnoreList is made, so Apply never fails on a null list.
        /// </summary>
        public ResponseData(List<string> ignorePropertyList=null)
        {
            if (ignorePropertyList == null)
            {
                IgnoreList = new List<string>();
            }
            else
            {
                IgnoreList = ignorePropertyList;
            }
        }
        public ResServer m_server { get; set; } = null;			                                                            //サーバーからのコード

        public ResClient m_client { get; set; } = null;			                                                            //クライアントからのコード

        public ResCommon common { get; set; } = null;			                                                            //共通系

        public ResWarning warning { get; set; } = null;			                                                            //警告系

        public ResError error { get; set; } = null;			                                                            //エラー系

        public ResInfo info { get; set; } = null;			                                                            //通知系

        #region Dxxx(レスポンスJSON系)
        public ResDSession d_session { get; set; } = null;                                                          //送信セッションID確認用

        public ResDUser d_user { get; set; } = null;                                                                 //ユーザー情報（次回以降ヘッダーにて取得）

        public ResDTutorial d_tutorial { get; set; } = null;                                                         //チュートリアル進行状況

        public ResDVmoney d_vmoney { get; set; } = null;                                                               //スタミナ所持数

        public ResDItem d_item { get; set; } = null;                                                                //アイテム所持状態

        public ResDChar d_char { get; set; } = null;                                                                 //衣装所持状態

        public ResDModel d_model { get; set; } = null;                                                               // モデル所持状態

        public ResDEnergy d_energy { get; set; } = null;                                                            // エナジー所持状態

        public ResDTeam d_team { get; set; } = null;                                                                 // パーティ編成情報

        public ResDGasha d_gasha { get; set; } = null;                                                               //ガシャ抽選情報

        public ResDGashaStep d_gasha_step { get; set; } = null;                                                     //ガシャ抽選段階情報

        public ResDPresent d_present { get; set; } = null;                                                           // プレゼント情報

        public ResDAcallAnswer d_acall_answer { get; set; } = null;                                                // 貸し出しエナジー情報

        public ResDAcallHelp d_acall_help { get; set; } = null;                                                    //借り受けエナジー情報

        /// <summary>
        /// Shares ResDEnergy with d_energy; ResDEnergy.ApplyToLocal compares itself with the object
        /// in this property to choose between removing cards and adding them.
        /// </summary>
        public ResDEnergy d_energy_del { get; set; } = null;                                                       // 削除エナジー情報
        #endregion

        #region Rxxxx(リクエストJSON系)
        public ResRPreCreate r_pre_create { get; set; } = null;//アカウント仮発行

        public ResRLogin r_login { get; set; } = null;//ログイン

        public ResRInfo r_info { get; set; } = null;//お知らせ情報

        public ResRLoginBonus r_login_bonus { get; set; } = null;//ログインボーナス情報

        public ResRLoginBonusReward r_login_bonus_reward { get; set; } = null;// ログインボーナス報酬

        public ResRHome r_home { get; set; } = null;//ホーム情報

        public ResRGasha r_gasha { get; set; } = null;

        public ResRQuestList r_quest_list { get; set; } = null;//クエスト状態表示

        public ResRQuestResult r_quest_result { get; set; } = null;// クエスト報酬受取

        public ResRMissionList r_mission_list { get; set; } = null;//ミッション報酬受取

        public ResRFollowList r_follow_list { get; set; } = null;//フォロー登録

        public ResRShopList r_shop_list { get; set; } = null;//交換民購入

        public ResRPurchaseCheck r_purchase_check { get; set; } = null;//購入可否判定

        /// <summary>
        /// Its name ends in "_list", not "_del", so Apply stores it like any other key and removes
        /// nothing from r_follow_list.
        /// </summary>
        public ResRFollowList r_follow_del_list { get; set; } = null;//フォロー解除

        public ResRPresentReceive r_present_receive { get; set; } = null;//プレゼント受取

        public ResRRanking r_ranking { get; set; } = null;//ランキング

        public ResRRetry r_retry { get; set; } = null; // リトライ回数

        public ResRBanner r_banner { get; set; } = null; // バナー

        public ResROverflow r_overflow { get; set; } = null; // オーバーフロー

        public ResRGetTakeoverTargetID r_takeover_target { get; set; } = null;// ID引継ぎのターゲットユーザーID取得

        public ResRStartTakeover r_takeover { get; set; } = null;// ID引継ぎを開始
        
        public ResRMasterChanged r_master_changed { get; set; } = null;

        #endregion
        /// <summary>
        /// Holds the keys that Apply skips; set once in the constructor.
        /// </summary>
        public List<string> IgnoreList { get; private set; }
        public enum ID
        {
            d_user,
            d_tutorial,
            d_vmoney,
            d_item,
            d_item_overflow,
            d_char,
            d_model,
            d_energy,
            d_team,
            d_gasha,
            d_present,
            MAX,
        }
        /// <summary>
        /// Example: Apply("d_energy_del", r) first finds "d_energy"; if it is set, its Remove(r)
        /// drops rows whose energy_id is in r. Then r is stored in d_energy_del, or merged into
        /// what is already there.
        /// </summary>
        public void Apply(string propertyName, ResponseBase resValue)
        {
            // An ignored key returns before anything is read or changed.
            if (IgnoreList.Contains(propertyName))
            {
                return;
            }
            var type = this.GetType();
            // GetProperty returns null for a name that is not a public property of this class, and
            // the GetValue call that follows then throws.
            var property = type.GetProperty(propertyName);
            var value = property.GetValue(this, null) as ResponseBase;

            const string delPropertySuffix = "_del";
            if (propertyName.EndsWith(delPropertySuffix))
            {
                // Cuts off the four-character suffix, so "d_energy_del" becomes "d_energy"; that
                // base name must also be a property or GetValue throws.
                var targetPropertyName = propertyName.Substring(0, propertyName.Length - delPropertySuffix.Length);
                var targetProperty = type.GetProperty(targetPropertyName);
                var targetValue = targetProperty.GetValue(this, null) as ResponseBase;
                if (targetValue != null)
                {
                    targetValue.Remove(resValue);
                }
            }
            ResponseBase mergedValue = null;
            if (value == null)
            {
                mergedValue = resValue;
            }
            else
            {
                // The stored object's Merge decides how old and new rows combine, and its result
                // replaces the stored value.
                mergedValue = value.Merge(resValue);
            }
            property.SetValue(this, mergedValue, null);
        }
	}
}
