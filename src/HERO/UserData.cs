/*
 * Keeps the player's profile fields copied from the user response, the premium currency split from
 * the vmoney response, and the master rows of the current and next rank. Stamina is not stored as
 * a live value: each read takes stamina_now and the stamina_upd timestamp from the last response
 * and projects them to NetworkManager.ServerTime at one point per 180 seconds, capped by the
 * rank's stamina_max. UpdateFrom(ResDUser) has to run with master data loaded before the stamina
 * and experience properties return anything but their fallback values.
 */
using System;
using HERO.Net;
using static HERO.Net.Master.MstUser;
using UnityEngine;

namespace HERO
{
    /// <summary>
    /// ユーザーデータクラス
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Homeシーンが一度も起動したことない状態を判定するフラグ
        /// </summary>
        public bool IsHomeBoot;

        // プロパティ名
        private const string PayMoneyFreeName = "英雄魂";
        private const string PayMoneyPaidName = "英雄魂(有償)";

        // 保持変数
        private Net.ResDUser m_resUserData;
        /// <summary>
        /// Cached rank rows; UpdateFrom fetches them again only when missing or when the rank has
        /// moved past them.
        /// </summary>
        private MUser m_mstNowRankData;
        private MUser m_mstNextRankData;

        // スタミナ回復までに必要な秒数から差し引く秒数
        private const int TIME_ADJUST = 3;

        /// <summary>
        /// ユーザーIDの取得
        /// </summary>
        public string UserId { get; private set;}

        /// <summary>
        /// ユーザー名の取得
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// ユーザーランクの取得
        /// </summary>
        public int Rank { get; private set; }

        /// <summary>
        /// ユーザーシーズンの取得
        /// </summary>
        public int Season { get; private set; }

        /// <summary>
        /// ユーザー経験値の取得
        /// </summary>
        public int Exp { get; private set; }

        /// <summary>
        /// EXバトルカウント数の取得
        /// </summary>
        public int ExbattleNow { get; private set; }

        /// <summary>
        /// EXバトルカウント数のアップデート日時の取得
        /// </summary>
        public string ExbattleUdp { get; private set; }

        /// <summary>
        /// BoxMaxエネルギー数の取得
        /// </summary>
        public int BoxmaxEnergy { get; private set; }

        /// <summary>
        /// 支援要請⇒敗北まで取得
        /// </summary>
        public int RaidNow { get; private set; }

		/// <summary>
		/// 最后登录的时间
		/// </summary>
		public DateTime LastLoginTime { get; set; }
		/// <summary>
		/// アプリ内通貨取得
		/// </summary>
		public int AppMoney
        {
            // The count of item CN 1, read from the item info on each access.
            get { return Net.HERONetwork.ItemInfo.GetCountFromCN(1); }
        }

        /// <summary>
        /// アプリ内通貨取得(文字列)
        /// </summary>
        public string AppMoneyText
        {
            // "#,0" adds group separators with no decimals, e.g. 1234567 becomes "1,234,567" under
            // a culture using commas.
            get { return string.Format("{0:#,0}", AppMoney); }
        }

        /// <summary>
        /// 英雄魂取得(無償&有償合計値)
        /// </summary>
        public int PayMoney { get; private set; }

        /// <summary>
        /// 英雄魂取得(文字列)
        /// </summary>
        public string PayMoneyText
        {
            get { return string.Format("{0:#,0}", PayMoney); }
        }

        /// <summary>
        /// 英雄魂（無償）の取得
        /// </summary>
        public int PayMoneyFree { get; private set; }

        /// <summary>
        /// 英雄魂（有償）の取得
        /// </summary>
        public int PayMoneyPaid { get; private set; }

        /// <summary>
        /// 英雄魂（無償）の名称を取得
        /// </summary>
        public string GetPayMoneyFreeName
        {
            get
            {
                return PayMoneyFreeName;
            }
        }

        /// <summary>
        /// 英雄魂（有償）の名称を取得
        /// </summary>
        public string GetPayMoneyPaidName
        {
            get
            {
                return PayMoneyPaidName;
            }
        }

        /// <summary>
        /// スタミナ最大取得
        /// </summary>
        public int StaminaMax
        {
            get
            {
                // Returns 0 until a user response and the current rank row are both present.
                if (this.m_resUserData == null)
                {
                    return 0;
                }

                if (this.m_mstNowRankData == null)
                {
                    return 0;
                }
                return this.m_mstNowRankData.stamina_max;
            }
        }

        /// <summary>
        /// スタミナ残量取得
        /// </summary>
        public int StaminaNow
        {
            get
            {
                if (this.m_resUserData == null)
                {
                    return 0;
                }

                if (this.m_mstNowRankData == null)
                {
                    return 0;
                }
                
                // スタミナが最大の時はリカバリ不要
                if (this.m_resUserData.stamina_now >= this.m_mstNowRankData.stamina_max)
                {
                    return this.m_resUserData.stamina_now;
                }

                // サーバ時刻との時間差
                TimeSpan timeSpan = NetworkManager.ServerTime - DateTime.Parse(this.m_resUserData.stamina_upd);
                
                // Elapsed seconds since stamina_upd minus TIME_ADJUST, clamped at 0 so a timestamp
                // ahead of server time recovers nothing.
                int recoverySeconds = (int)timeSpan.TotalSeconds - TIME_ADJUST;
                if (recoverySeconds < 0)
                {
                    recoverySeconds = 0;
                }
                
                int recovery = (int)(recoverySeconds / 180f);     // 3分で1上がる
                // Capped at the rank maximum, e.g. stamina_now 10, max 50 and 1000 elapsed
                // seconds: 997 / 180 truncates to 5, giving 15.
                return Math.Min(this.m_resUserData.stamina_now + recovery, this.m_mstNowRankData.stamina_max);
            }
        }

        /// <summary>
        /// 次のスタミナ回復タイミングまでにかかる時間(秒)の取得
        /// </summary>
        public int TimeToStaminaRecovery
        {
            get
            {
                if (this.m_resUserData == null)
                {
                    return 0;
                }

                // Full stamina, including the case where both are 0 for lack of data, needs no
                // countdown.
                if (StaminaNow >= StaminaMax)
                {
                    return 0;
                }

                TimeSpan timeSpan = NetworkManager.ServerTime - DateTime.Parse(this.m_resUserData.stamina_upd);
                int recoverySeconds = (int)timeSpan.TotalSeconds - TIME_ADJUST;
                if (recoverySeconds < 0)
                {
                    recoverySeconds = 0;
                }

                // Seconds left in the current 180-second step; 997 elapsed gives 997 % 180 = 97,
                // so 83 remain. At an exact multiple it returns 180, never 0.
                return 180 - (recoverySeconds % 180);
            }
        }

        /// <summary>
        /// 次のスタミナ回復タイミングまでにかかる時間(文字列)の取得
        /// </summary>
        public string TimeToStaminaRecoveryText
        {
            get
            {
                int time = TimeToStaminaRecovery;
                if (time <= 0)
                {
                    return string.Empty;
                }

                // Splits into minutes and seconds padded to two digits, so 83 shows as 01:23 after
                // the prefix.
                int minute = time / 60;
                int second = time % 60;

                return string.Format("あと{0}:{1}", minute.ToString("d2"), second.ToString("d2"));
            }
        }

        /// <summary>
        /// スタミナ残量割合(0〜1)取得
        /// </summary>
        public float StaminaRate
        {
            get
            {
                // Current over maximum stamina, clamped into 0..1.
                float rate = (float)StaminaNow / StaminaMax;
                return Mathf.Clamp(rate, 0f, 1f);
            }
        }

        /// <summary>
        /// 次のランクアップまでの経験値を取得
        /// </summary>
        public int RestNextExp
        {
            get
            {
                if (this.m_mstNextRankData == null)
                {
                    return 0;
                }
                // need_exp is read as the cumulative total for a rank, as in RestNextExpRate; e.g.
                // next rank 250 with Exp 175 leaves 75. No next-rank row gives 0.
                return this.m_mstNextRankData.need_exp - Exp;
            }
        }

        /// <summary>
        /// 次のランクアップまでの割合(0～1)取得
        /// </summary>
        public float RestNextExpRate
        {
            get
            {
                if (this.m_mstNextRankData == null)
                {
                    // Without a next-rank row the bar is shown full.
                    return 1f;
                }

                // Progress inside the current rank's span, e.g. current 100, next 250 and Exp 175
                // gives 75 / 150 = 0.5.
                float rate = (float)(Exp - this.m_mstNowRankData.need_exp) / (this.m_mstNextRankData.need_exp - this.m_mstNowRankData.need_exp);
                return Mathf.Clamp(rate, 0f, 1f);
            }
        }

        /// <summary>
        /// スタミナ情報 最終更新日時の取得
        /// </summary>
        public string StaminaUpd
        {
            get
            {
                if (this.m_resUserData == null)
                {
                    return null;
                }
                return this.m_resUserData.stamina_upd;
            }
        }
        
        /// <summary>
        /// ユーザー情報を更新する
        /// </summary>
        /// <param name="res">登録に必要なユーザー情報</param>
        public void UpdateFrom(Net.ResDUser res)
        {
            // The response is stored before the null check, so a null argument makes the stamina
            // properties fall back to 0 while the copied fields keep their earlier values.
            this.m_resUserData = res;

            if (this.m_resUserData == null)
            {
                return;
            }
            
            UserId = this.m_resUserData.user_id;
            Name = this.m_resUserData.name;
            Rank = this.m_resUserData.rank;
            Season = this.m_resUserData.season;
            Exp = this.m_resUserData.exp;
            ExbattleNow = this.m_resUserData.exbattle_now;
            ExbattleUdp = this.m_resUserData.exbattle_upd;
            BoxmaxEnergy = this.m_resUserData.boxmax_energy;
            RaidNow = this.m_resUserData.raid_now;

            // The current row is fetched again only when none is cached or Rank rose above it; a
            // lower Rank keeps the cached row. Nothing is fetched while the master data is
            // unavailable.
            if (this.m_mstNowRankData == null || this.m_mstNowRankData.rank < Rank)
            {
                if (Net.Master.MasterDataManager.Master != null && Net.Master.MasterDataManager.Master.m_user != null)
                {
                    this.m_mstNowRankData = Net.Master.MasterDataManager.Master.m_user.GetDataFromCN(Rank);
                }
            }

            // The next row is fetched again once Rank reaches it, e.g. cached next 6 and Rank 6
            // fetch CN 7; if that lookup gives null, RestNextExp is 0 and the rate 1.
            if (this.m_mstNextRankData == null || this.m_mstNextRankData.rank <= Rank)
            {
                if (Net.Master.MasterDataManager.Master != null && Net.Master.MasterDataManager.Master.m_user != null)
                {
                    this.m_mstNextRankData = Net.Master.MasterDataManager.Master.m_user.GetDataFromCN(Rank + 1);
                }
            }
        }

        /// <summary>
        /// 課金通貨情報を更新する
        /// </summary>
        /// <param name="res">登録に必要な課金通貨情報</param>
        public void UpdateFrom(ResDVmoney res)
        {
            PayMoneyFree = res.free;
            PayMoneyPaid = res.purchased;
            // The total is derived here, so PayMoney is only current after this overload has run.
            PayMoney = PayMoneyFree + PayMoneyPaid;
        }
        public void UpdateFromName(string name)
        {
            // Only changes the name held here; the stored response keeps its own name field.
            Name = name;
        }
	}
}
