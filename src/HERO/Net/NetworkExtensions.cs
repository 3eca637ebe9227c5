/*
 * Turns server JSON replies for quests, quest results, rankings, the basic API status, sessions
 * and server info into response objects, using LitJson's JsonMapper and overriding ResponseBase
 * hooks such as Parse, ApplyToLocal, IsError and OnError. For the quest list, Parse reads the
 * array into QuestEx items and then links each one to a master record chosen by its content type.
 * QuestEx getters then resolve each value in a fixed order: the per-quest quest_free_info first,
 * then that master record, then 0, null or an empty string. Some Parse overrides fill the current
 * instance and return it, while others return a newly deserialized object, so callers must keep
 * the returned value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using HERO.Net.Master;
using HERO.Net.ServerDefine;

namespace HERO.Net
{
	/// <summary>
	/// 特殊処理のあるAPIクラスを置くファイル
	/// ※APIクラス（データ仕様書作成時に作られる"Res"で始まるクラス）の修正は無効なので注意
	/// </summary>

	#region クエスト
    /// <summary>クエスト</summary>
	public class ResRQuestList : ResponseBase
	{
		/// <summary>クエスト一覧</summary>
		public List<QuestEx> questList;

        /// <summary>クエストの最終更新日時</summary>
        public DateTime LastUpdateTime { get; private set; }

		#region マスタデータ初期化
		/// <summary>クエストのマスタ情報から情報を取る</summary>
        private void InitializeMstQuestData()
        {
            // Visits every parsed quest once and sets its mstRef from the master table that
            // matches its content type. This must run after Parse has assigned questList. It also
            // needs MasterDataManager.Master to be loaded, because every branch dereferences it
            // without a check.
            for (int i = 0; i < questList.Count; i++)
            {
                QuestEx que = questList[i];
                // QuestEx later tells these record sources apart by casting mstRef to
                // MstRaid.Raid, MstExBattle.ExBattle or MstQuest.Quest. The table chosen here
                // therefore decides which of those casts can find a match.
                switch (que.quest_type)
                {
                // The main quest and all four weekly kinds share the m_quest table, keyed by the
                // same type and CN pair as the other branches.
                case (int)NetworkDefine.ContentID.MAIN_QUEST:
                case (int)NetworkDefine.ContentID.WEEKLY_RECOMMEND:
                case (int)NetworkDefine.ContentID.WEEKLY_SP:
                case (int)NetworkDefine.ContentID.WEEKLY_EQUIP:
                case (int)NetworkDefine.ContentID.WEEKLY_PHANTOM:
                    que.mstRef = MasterDataManager.Master.m_quest.GetDataFromTypeAndCN(que.quest_type, que.quest_cn);
                    break;

                // Both EX kinds (crystal shards and gold coins) read from m_ex_battle. This is the
                // record type that AssetPath, ImagePath, RankingCN and RankingPtItemCN look for.
                case (int)NetworkDefine.ContentID.EX_GET:
                case (int)NetworkDefine.ContentID.EX_COIN:
                    que.mstRef = MasterDataManager.Master.m_ex_battle.GetDataFromTypeAndCN(que.quest_type, que.quest_cn);
                    break;

                // Raid quests read from m_raid. This is the only source that can give
                // SpecialRewardLotCn1 to 3 and AssetPath a raid record.
                case (int)NetworkDefine.ContentID.RAID:
                    que.mstRef = MasterDataManager.Master.m_raid.GetDataFromTypeAndCN(que.quest_type, que.quest_cn);
                    break;

                // Any other content type, such as FREE_BATTLE, FREE_AGENT or EVENT_QUEST, keeps
                // mstRef null. Its QuestEx values then come only from quest_free_info or fall back
                // to 0 and empty strings.
                default:
                    break;
                }
            }
        }
		#endregion

        /// <summary>タイプとクエストCNからクエストデータを取得</summary>
        public ResRQuestList.Quest GetQuestDataFromTypeAndCN(int type, int cn)
        {
            // Returns the first quest whose type and CN both match, or null if none does. The
            // element is a QuestEx typed as its Quest base, so callers must cast it to reach the
            // derived getters.
            return questList.Find(i => i.quest_type == type && i.quest_cn == cn);
        }

        /// <summary>タイプ指定からクエストリストを取得</summary>
        public List<QuestEx> GetQuestListFromType(int type, int cn)
        {
            // Filters on quest_type alone and returns a new list, which is empty when no quest
            // matches.
            return questList.FindAll(i => i.quest_type == type);
        }


        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            // LitJson reads the JSON array straight into QuestEx objects. Each entry gets the base
            // Quest fields and keeps mstRef null until the next step links it.
            questList = JsonMapper.ToObject<List<QuestEx>>(json);
            // Must follow the assignment above, because the linking loop walks questList.
            InitializeMstQuestData();
            // Returns this same instance, so the linked questList and the later LastUpdateTime
            // stamp both sit on the object the caller already holds.
            return this;
        }

        //オブジェクト作生後に実行される
        public override void ApplyToLocal()
        {
            //Parseメソッド後に実行される
            LastUpdateTime = NetworkManager.ServerTime;
        }

        /// <summary>Acall回答者</summary>
        public class AcallAnswer
        {
            /// <summary>モデルデータ</summary>
            public ModelData ModelData { get { return new ModelData(model_cn, 1); } }

            /// <summary>ステータス</summary>
			public int status { get; set; }
			/// <summary>ユーザーID</summary>
			public string user_id { get; set; }
			/// <summary>ユーザー名</summary>
			public string name { get; set; }
			/// <summary>ランク</summary>
			public int rank { get; set; }
			/// <summary>モデルCN</summary>
			public int model_cn { get; set; }
        }

        /// <summary>クエストの情報</summary>
		public class QuestEx : Quest
        {
            /// <summary>ロケーションの文字列用辞書</summary>
            static readonly Dictionary<int, string> locationStrDic = new Dictionary<int, string>()
            {
                {(int)NetworkDefine.ContentID.MAIN_QUEST,   "@MainLocation"             },  // メインクエスト
                {(int)NetworkDefine.ContentID.FREE_BATTLE,  "@FreeBattleLocation_{0}"   },  // おつかい
                {(int)NetworkDefine.ContentID.FREE_AGENT,   "@FreeAgentLocation_{0}"    },  // 伝言
                {(int)NetworkDefine.ContentID.EVENT_QUEST,  "@EventLocation_{0}"        },  // イベント
                {(int)NetworkDefine.ContentID.WEEKLY_RECOMMEND,    "@WeeklyLocation"          },  // 週替りALL
                {(int)NetworkDefine.ContentID.WEEKLY_SP,    "@WeeklyLocation"           },  // 週替り冒険の書
                {(int)NetworkDefine.ContentID.WEEKLY_EQUIP, "@WeeklyLocation"           },  // 週替り道具袋
                {(int)NetworkDefine.ContentID.WEEKLY_PHANTOM,"@WeeklyLocation"          },  // 週替り幻の種
                {(int)NetworkDefine.ContentID.EX_GET,       "@EXLocation_{0}"           },  // EX クリスタルのかけら
                {(int)NetworkDefine.ContentID.EX_COIN,      "@EXLocation_{0}"           },  // EX ゴールドコイン
                {(int)NetworkDefine.ContentID.RAID,         "@RaidLocation_{0}"         },  // レイド
            };

            /// <summary>このQuestの元情報</summary>
            public MstQuestDataBase mstRef;

            /// <summary>ロケーションCN</summary>
            public int LocationCN
            {
                // quest_free_info takes priority over the master record. With neither present the
                // result is 0, which LocationData treats as "no location".
                get
                {
                    if (quest_free_info != null) return quest_free_info.location_cn;
                    if (mstRef == null) return 0;
                    return mstRef.location_cn;
                }
            }

            /// <summary>ロケーション文字列</summary>
            public string LocationStr
            {
                get
                {
                    string str = string.Empty;
                    // Only content types listed in locationStrDic get a string; every other type
                    // returns an empty string.
                    if (locationStrDic.ContainsKey(quest_type))
                    {
                        // The template is filled with LocationCN. For example, a RAID quest with
                        // LocationCN 12 gives "@RaidLocation_12". The main and weekly templates
                        // have no placeholder, so the CN drops out.
                        str = string.Format(locationStrDic[quest_type], LocationCN);
                    }
                    return str;
                }
            }

            /// <summary>ロケーションデータ</summary>
            public MstLocation.Location LocationData
            {
                get
                {
                    // Each guard returns null before any lookup. A CN of 0 or an unloaded master
                    // table therefore leaves LocationName empty and LocationGroupingId at 0.
                    if (LocationCN == 0) return null;
                    if (MasterDataManager.Master == null) return null;
                    if (MasterDataManager.Master.m_location == null) return null;
                    return MasterDataManager.Master.m_location.GetDataFromCN(LocationCN);
                }
            }

            /// <summary>ロケーション名前</summary>
            public string LocationName
            {
                get
                {
                    // LocationData is computed, so each read here repeats the master lookup. A
                    // null result gives an empty name.
                    if (LocationData == null) return string.Empty;
                    return LocationData.name;
                }
            }

            /// <summary>ロケーショングループID</summary>
            public int LocationGroupingId
            {
                get
                {
                    // Uses the same null fallback as LocationName, but returns 0 for a missing
                    // location.
                    if (LocationData == null) return 0;
                    return LocationData.grouping_id;
                }
            }

            /// <summary>時間制限文字列</summary>
            public string TimeLimitStr
            {
                get
                {
                    // The default text applies whenever TimeLimit is 0 or negative, including
                    // quests with no master record.
                    string str = "無制限";
                    if (TimeLimit > 0)
                    {
                        // Splits a second count into parts. For example, 3725 gives hour 1, min
                        // (3725 - 3600) / 60 = 2 and sec 3725 - 3600 - 120 = 5.
                        int hour = TimeLimit / 3600; //時間
                        int min = (TimeLimit - 3600 * hour) / 60; ;
                        int sec = TimeLimit - 3600 * hour - 60 * min;

                        System.Text.StringBuilder b = new System.Text.StringBuilder();
                        // Parts after the leading one are zero-padded to two digits, and zero
                        // parts are left out. So 3725 becomes "1時間02分05秒", 3605 becomes "1時間05秒"
                        // and 125 becomes "2分05秒".
                        if (hour > 0)
                        {
                            b.Append(string.Format("{0}時間", hour));
                            if (min > 0) b.Append(string.Format("{0:D2}分", min));
                            if (sec > 0) b.Append(string.Format("{0:D2}秒", sec));
                        }
                        else if (min > 0)
                        {
                            b.Append(string.Format("{0}分", min));
                            if (sec > 0) b.Append(string.Format("{0:D2}秒", sec));
                        }
                        else if (sec > 0)
                        {
                            b.Append(string.Format("{0}秒", sec));
                        }
                        str = b.ToString();
                    }
                    return str;
                }
            }

            /// <summary>時間制限</summary>
            public int TimeLimit
            {
                get
                {
                    // Reads only the master record's nullable time_limit. A missing record or a
                    // null value gives 0, which TimeLimitStr shows as "無制限".
                    if (mstRef == null || mstRef.time_limit == null) return 0;
                    return (int)mstRef.time_limit;
                }
            }

            /// <summary>レベル</summary>
            public int Level
            {
                get
                {
                    // Uses the same priority as LocationCN: free info first, then the master
                    // record, then 0.
                    if (quest_free_info != null) return quest_free_info.level;
                    if (mstRef == null) return 0;
                    return mstRef.level;
                }
            }

            /// <summary>金額CN</summary>
            public int PriceCN
            {
                get
                {
                    // PriceCN uses that priority too, and feeds Price and PriceNum.
                    if (quest_free_info != null) return quest_free_info.price_cn;
                    if (mstRef == null) return 0;
                    return mstRef.price_cn;
                }
            }

            /// <summary>価格</summary>
            public MstPrice.Price Price
            {
                get
                {
                    // Looks the price up by PriceCN even when that CN is 0. A missing master or
                    // price table gives null, and PriceNum then reports 0.
                    if (MasterDataManager.Master == null) return null;
                    if (MasterDataManager.Master.m_price == null) return null;
                    return MasterDataManager.Master.m_price.GetDataFromPriceCN(PriceCN);
                }
            }

            /// <summary>チケットの消費数</summary>
            public int PriceNum
            {
                // Price is computed on each read, so this can run the lookup twice. A missing
                // price counts as 0 tickets.
                get { return Price != null ? Price.num : 0; }
            }

            /// <summary>難易度文字列</summary>
            public string DifficultyStr
            {
                get
                {
                    string str = string.Empty;
                    // A Difficulty value with no entry in MstQuestDefine.DifficultNameStr gives an
                    // empty string. This includes the fallback 0, unless that table defines 0.
                    if (MstQuestDefine.DifficultNameStr.ContainsKey(Difficulty))
                    {
                        str = MstQuestDefine.DifficultNameStr[Difficulty];
                    }
                    return str;
                }
            }

            /// <summary>難易度</summary>
            public int Difficulty
            {
                get
                {
                    // Difficulty follows the free-info, then master, then 0 order and is the key
                    // used by DifficultyStr.
                    if (quest_free_info != null) return quest_free_info.difficulty;
                    if (mstRef == null) return 0;
                    return mstRef.difficulty;
                }
            }

            /// <summary>チームCN</summary>
            public int TeamCN
            {
                get
                {
                    // TeamCN is the key for both EnemyTeam and EnemyBoss, so free-info quests use
                    // their own team_cn.
                    if (quest_free_info != null) return quest_free_info.team_cn;
                    if (mstRef == null) return 0;
                    return mstRef.team_cn;
                }
            }

            /// <summary>敵チームデータ</summary>
            public List<MstEnemy.EnemyTeam> EnemyTeam
            {
                get
                {
                    // Both enemy getters return null when the master or its enemy table is not
                    // loaded. Otherwise they pass TeamCN through unchanged.
                    if (MasterDataManager.Master == null) return null;
                    if (MasterDataManager.Master.m_enemy == null) return null;
                    return MasterDataManager.Master.m_enemy.GetTeamListFromCN(TeamCN);
                }
            }

            /// <summary>敵チームのボスデータ</summary>
            public MstEnemy.Enemy EnemyBoss
            {
                get
                {
                    if (MasterDataManager.Master == null) return null;
                    if (MasterDataManager.Master.m_enemy == null) return null;
                    return MasterDataManager.Master.m_enemy.GetBossFromTeamCN(TeamCN);
                }
            }

            /// <summary>テキストパス</summary>
            public string TextPath
            {
                get
                {
                    // TextPath and Name come only from the master record. Quests without one, such
                    // as the free-info types, report empty strings.
                    if (mstRef == null) return string.Empty;
                    return mstRef.text_path;
                }
            }

            /// <summary>コイン報酬</summary>
            public int RewardCoin
            {
                get
                {
                    // The reward coin and the three lot CNs below all follow the free-info, then
                    // master, then 0 order.
                    if (quest_free_info != null) return quest_free_info.reward_coin;
                    if (mstRef == null) return 0;
                    return mstRef.reward_coin;
                }
            }

            /// <summary>抽選CN1</summary>
            public int RewardLotCn1
            {
                get
                {
                    if (quest_free_info != null) return quest_free_info.reward_lot_cn1;
                    if (mstRef == null) return 0;
                    return mstRef.reward_lot_cn1;
                }
            }

            /// <summary>抽選CN2</summary>
            public int RewardLotCn2
            {
                get
                {
                    if (quest_free_info != null) return quest_free_info.reward_lot_cn2;
                    if (mstRef == null) return 0;
                    return mstRef.reward_lot_cn2;
                }
            }

            /// <summary>抽選CN3</summary>
            public int RewardLotCn3
            {
                get
                {
                    if (quest_free_info != null) return quest_free_info.reward_lot_cn3;
                    if (mstRef == null) return 0;
                    return mstRef.reward_lot_cn3;
                }
            }

            /// <summary>特徴報酬抽選ID</summary>
            public int SpecialRewardLotCn
            {
                get
                {
                    // This value comes only from quest_free_info. The three numbered variants
                    // below come only from a raid master record.
                    if (quest_free_info == null) return 0;
                    return quest_free_info.special_reward_lot_cn;
                }
            }

            /// <summary>レイド用の特殊報酬ID1</summary>
            public int SpecialRewardLotCn1
            {
                get
                {
                    // The as-cast gives null for a missing record or one of another kind. Any
                    // quest whose mstRef is not a MstRaid.Raid therefore reports 0.
                    MstRaid.Raid raid = mstRef as MstRaid.Raid;
                    if (raid == null) return 0;
                    return raid.special_reward_lot_cn1;
                }
            }

            /// <summary>レイド用の特殊報酬ID2</summary>
            public int SpecialRewardLotCn2
            {
                get
                {
                    MstRaid.Raid raid = mstRef as MstRaid.Raid;
                    if (raid == null) return 0;
                    return raid.special_reward_lot_cn2;
                }
            }

            /// <summary>レイド用の特殊報酬ID3</summary>
            public int SpecialRewardLotCn3
            {
                get
                {
                    MstRaid.Raid raid = mstRef as MstRaid.Raid;
                    if (raid == null) return 0;
                    return raid.special_reward_lot_cn3;
                }
            }

            /// <summary>名前</summary>
            public string Name
            {
                get
                {
                    if (mstRef == null) return string.Empty;
                    return mstRef.name;
                }
            }

            /// <summary>解放されているか？</summary>
            public bool IsUnlock
            {
                // Any nonzero is_unlock counts as unlocked.
                get { return is_unlock != 0; }
            }

            /// <summary>解放に必要なクエストCN</summary>
            public int UnlockQuestCn
            {
                get
                {
                    if (mstRef == null) return 0;
                    // Only a MstQuest.Quest record carries an unlock requirement. EX, raid and
                    // missing records all give 0.
                    MstQuest.Quest quest = mstRef as MstQuest.Quest;
                    if (quest == null) return 0;
                    return quest.unlock_quest_cn;
                }
            }

            /// <summary>開始日時文字列</summary>
            public string StartTimeStr
            {
                get
                {
                    // The date strings use the same priority. StartTimeDT, EndTimeDT and InPeriod
                    // are built on them.
                    if (quest_free_info != null) return quest_free_info.start_time;
                    if (mstRef == null) return string.Empty;
                    return mstRef.start_time;
                }
            }

            /// <summary>終了日時文字列</summary>
            public string EndTimeStr
            {
                get
                {
                    if (quest_free_info != null) return quest_free_info.end_time;
                    if (mstRef == null) return string.Empty;
                    return mstRef.end_time;
                }
            }

            /// <summary>開始日時</summary>
            public DateTime StartTimeDT
            {
                get
                {
                    DateTime startDt;
                    // An empty or unreadable string gives default(DateTime), which is
                    // DateTime.MinValue, instead of throwing. TryParse uses the current culture's
                    // formats.
                    if (DateTime.TryParse(StartTimeStr, out startDt)) return startDt;
                    return default(DateTime);
                }
            }

            /// <summary>終了日時</summary>
            public DateTime EndTimeDT
            {
                get
                {
                    DateTime endDt;
                    if (DateTime.TryParse(EndTimeStr, out endDt)) return endDt;
                    return default(DateTime);
                }
            }

            /// <summary>アセットパス</summary>
            public string AssetPath
            {
                get
                {
                    if (mstRef == null) return string.Empty;

                    // Raid records are checked before EX battle records. Main and weekly quests,
                    // and quests without a record, get an empty path.
                    MstRaid.Raid rMstQuest = mstRef as MstRaid.Raid;
                    if (rMstQuest != null)
                    {
                        return rMstQuest.asset_path;
                    }

                    MstExBattle.ExBattle eMstQuest = mstRef as MstExBattle.ExBattle;
                    if (eMstQuest != null)
                    {
                        return eMstQuest.asset_path;
                    }

                    return string.Empty;
                }
            }

            /// <summary>BGパス</summary>
            public string ImagePath
            {
                get
                {
                    if (mstRef == null) return string.Empty;

                    // Uses the same raid-then-EX order as AssetPath; any other record kind gives
                    // an empty string.
                    MstRaid.Raid rMstQuest = mstRef as MstRaid.Raid;
                    if (rMstQuest != null)
                    {
                        return rMstQuest.image_path;
                    }

                    MstExBattle.ExBattle eMstQuest = mstRef as MstExBattle.ExBattle;
                    if (eMstQuest != null)
                    {
                        return eMstQuest.image_path;
                    }

                    return string.Empty;
                }
            }

            /// <summary>レイドランキング抽選CN(ex_battleのみ)</summary>
            public int RankingCN
            {
                get
                {
                    // Needs both an ExBattle record and a non-null ranking_cn. Otherwise the
                    // result is 0.
                    MstExBattle.ExBattle eMstQuest = mstRef as MstExBattle.ExBattle;
                    if (eMstQuest != null && eMstQuest.ranking_cn != null)
                    {
                        return (int)eMstQuest.ranking_cn;
                    }

                    return 0;
                }
            }

            /// <summary>レイドランキングptアイテム抽選CN(ex_battleのみ)</summary>
            public int RankingPtItemCN
            {
                get
                {
                    // ranking_pt_item_cn is returned without a null check. Only the record's kind
                    // decides between that value and 0.
                    MstExBattle.ExBattle eMstQuest = mstRef as MstExBattle.ExBattle;
                    if (eMstQuest != null)
                    {
                        return eMstQuest.ranking_pt_item_cn;
                    }

                    return 0;
                }
            }

            /// <summary>クエストの説明</summary>
            public string Detail
            {
                get
                {
                    // Detail, Status, Rarity, SendTime, GroupCN, SendModelId, ACallAnswer and
                    // SuccessRate have no master fallback. They give empty, 0 or null when
                    // quest_free_info is absent.
                    if (quest_free_info == null) return string.Empty;
                    return quest_free_info.detail;
                }
            }

            /// <summary>ステータス</summary>
            public int Status
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    return quest_free_info.status;
                }
            }

            /// <summary>レア度</summary>
            public int Rarity
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    return quest_free_info.rarity;
                }
            }

            /// <summary>依頼がレアか（アイコン・文字を赤くする場合に使用）</summary>
            public bool IsRare
            {
                get
                {
                    // Rarity 3 or higher counts as rare. For example, 2 is not rare, while 3 and 4
                    // are. A quest without free info has rarity 0 and is never rare.
                    const int RareInfoThreshold = 3;    // 何以上でレア表示にするかのしきい値
                    return (RareInfoThreshold <= Rarity);
                }
            }

            /// <summary>派遣時間</summary>
            public int SendTime
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    return quest_free_info.send_time;
                }
            }


            /// <summary>派遣時間文字列</summary>
            public string SendTimeStr
            {
                get
                {
                    // Unlike TimeLimitStr, this output is unpadded, and a send time of 0 or less
                    // gives an empty string. For example, 5400 seconds gives "1時間30分".
                    return GetTimeStr(SendTime);
                }
            }

            /// <summary>指定した時刻でフォーマットしたものを作る</summary>
            public static string GetTimeStr(DateTime dt)
            {
                // Uses dt's time-of-day parts and ignores the date. For example, 14:05:00 gives
                // "14時間5分".
                return GetTimeStr(dt.Hour, dt.Minute, dt.Second);
            }

            /// <summary>指定した時刻でフォーマットしたものを作る</summary>
            public static string GetTimeStr(TimeSpan ts)
            {
                // TimeSpan.Hours excludes whole days, so a span of 1 day and 2 hours prints as
                // "2時間". Negative spans have negative parts, which the core method skips.
                return GetTimeStr(ts.Hours, ts.Minutes, ts.Seconds);
            }

            /// <summary>秒指定から指定した時刻でフォーマットしたものを作る</summary>
            public static string GetTimeStr(int totalSeconds)
            {
                // Input of 0 or less returns an empty string right away. For example, 3725 gives
                // hour 1, minute (3725 % 3600) / 60 = 2 and second 3725 % 60 = 5, which prints as
                // "1時間2分5秒".
                if (totalSeconds <= 0) return string.Empty;

                int hour = totalSeconds / (60 * 60);
                int minute = (totalSeconds % (60 * 60)) / 60;
                int second = (totalSeconds % 60);

                return GetTimeStr(hour, minute, second);
            }

            /// <summary>指定した時刻でフォーマットしたものを作る(コア)</summary>
            public static string GetTimeStr(int hour, int min, int sec)
            {
                // Each part is added only when it is positive and is never padded. Zero parts
                // vanish, and input that is all zero gives an empty string.
                System.Text.StringBuilder buf = new System.Text.StringBuilder();
                if (hour > 0)
                {
                    buf.Append(string.Format("{0}時間", hour));
                }
                if (min > 0)
                {
                    buf.Append(string.Format("{0}分", min));
                }
                if (sec > 0)
                {
                    buf.Append(string.Format("{0}秒", sec));
                }

                return buf.ToString();
            }

            /// <summary>グループCN</summary>
            public int GroupCN
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    return quest_free_info.group_cn;
                }
            }

            /// <summary>派遣したモデルcn加工前</summary>
            public int SendModelId
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    // send_model_id is nullable. A missing free info and a null id both give 0.
                    if (quest_free_info.send_model_id == null) return 0;
                    else return (int)quest_free_info.send_model_id;
                }
            }

            /// <summary>派遣したモデル0は受注前</summary>
            public ResRQuestList.AcallAnswer ACallAnswer
            {
                get
                {
                    // Returns the answer object exactly as it was deserialized, with no copy and
                    // no default instance.
                    if (quest_free_info == null) return null;
                    return quest_free_info.acall_answer;
                }
            }

            /// <summary>大成功確率</summary>
            public int SuccessRate
            {
                get
                {
                    if (quest_free_info == null) return 0;
                    // gsuccess_rate is nullable. A missing free info and a null rate both report
                    // 0.
                    if (quest_free_info.gsuccess_rate == null) return 0;
                    return (int)quest_free_info.gsuccess_rate;
                }
            }

            /// <summary>PCのEXP</summary>
            public int ExpUser
            {
                get
                {
                    // Experience follows the free-info, then master, then 0 order.
                    if (quest_free_info != null) return quest_free_info.exp_user;
                    if (mstRef == null) return 0;
                    return mstRef.exp_user;
                }
            }

            /// <summary>クエスト開催日時内であるか</summary>
            public bool InPeriod
            {
                get
                {
                    // Both bounds are inclusive and compared with NetworkManager.ServerTime. An
                    // unreadable start becomes DateTime.MinValue and never blocks. An unreadable
                    // end also becomes DateTime.MinValue, so the quest is out of period unless the
                    // server time is itself that value.
                    return StartTimeDT <= NetworkManager.ServerTime
                        && NetworkManager.ServerTime <= EndTimeDT;
                }
            }

            /// <summary>マルチクエストであるか</summary>
            public bool IsMulti
            {
                get
                {
                    // Only RAID counts as a multiplayer quest; every other content type returns
                    // false.
                    switch (quest_type)
                    {
                    case (int)NetworkDefine.ContentID.RAID:
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>クエスト</summary>
        public class Quest
        {
            /// <summary>クエストタイプ</summary>
            public int quest_type { get; set; }
            /// <summary>クエストCN</summary>
            public int quest_cn { get; set; }
            /// <summary>クエスト番号</summary>
            public int quest_no { get; set; }
            /// <summary>クエスト解放状態</summary>
            public int is_unlock { get; set; }
            /// <summary>実行回数</summary>
            public int execute_cnt { get; set; }
            /// <summary>完了回数</summary>
            public int clear_cnt { get; set; }
            /// <summary>おてがる情報</summary>
            [NetworkUtil.ArrowNull]
            public QuestFree quest_free_info { get; set; }
        }

        /// <summary>おてがる情報</summary>
		public class QuestFree
        {
            /// <summary>決めゼリフ</summary>
            public string detail { get; set; }
            /// <summary>難易度</summary>
            public int difficulty { get; set; }
            /// <summary>必要レベル</summary>
            public int level { get; set; }
            /// <summary>クエスト生成日時</summary>
            public string generate_time { get; set; }
            /// <summary>制限時間</summary>
            public string limit_time { get; set; }
            /// <summary>開始日時</summary>
            public string start_time { get; set; }
            /// <summary>終了日時</summary>
            public string end_time { get; set; }
            /// <summary>ステータス</summary>
            public int status { get; set; }
            /// <summary>誰でも受注可能フラグ</summary>
            public int only { get; set; }
            /// <summary>アイテム保持フラグ</summary>
            public int acall { get; set; }
            /// <summary>前口上</summary>
            public int prologue { get; set; }
            /// <summary>地名</summary>
            public int location_cn { get; set; }
            /// <summary>相手</summary>
            public int who { get; set; }
            /// <summary>内容</summary>
            public int what { get; set; }
            /// <summary>グループCN</summary>
            public int group_cn { get; set; }
            /// <summary>ゴリ押し用向き台詞</summary>
            public int action { get; set; }
            /// <summary>後口上</summary>
            public int epilogue { get; set; }
            /// <summary>敵チームID</summary>
            public int team_cn { get; set; }
            /// <summary>レアリティ</summary>
            public int rarity { get; set; }
            /// <summary>制限時間</summary>
            [NetworkUtil.ArrowNull]
            public int? time_limit { get; set; }
            /// <summary>挑戦可能回数</summary>
            [NetworkUtil.ArrowNull]
            public int? retry_cnt { get; set; }
            /// <summary>得られるEXP</summary>
            public int exp_user { get; set; }
            /// <summary>報酬コイン報酬数</summary>
            public int reward_coin { get; set; }
            /// <summary>抽選CN1</summary>
            public int reward_lot_cn1 { get; set; }
            /// <summary>抽選CN2</summary>
            public int reward_lot_cn2 { get; set; }
            /// <summary>抽選CN3</summary>
            public int reward_lot_cn3 { get; set; }
            /// <summary>特徴報酬抽選ID</summary>
            public int special_reward_lot_cn { get; set; }
            /// <summary>派遣時間</summary>
            public int send_time { get; set; }
            /// <summary>金額CN</summary>
            public int price_cn { get; set; }
            /// <summary>派遣品CN</summary>
            [NetworkUtil.ArrowNull]
            public int? send_model_id { get; set; }
            /// <summary>大成功確率</summary>
            [NetworkUtil.ArrowNull]
            public int? gsuccess_rate { get; set; }
            /// <summary>アナウンス内容</summary>
            public ResRQuestList.AcallAnswer acall_answer { get; set; }

            /// <summary>挑戦可能回数</summary>
            public int RetryCnt
            {
                get{
                    // These getters turn the nullable fields into 0, so callers can read them
                    // without checking HasValue.
                    if (retry_cnt == null) return 0;
                    return (int)retry_cnt;
                }
            }

            /// <summary>制限時間</summary>
            public int TimeLimit
            {
                get{
                    // Same unwrapping as RetryCnt. A null time_limit reads as 0.
                    if (time_limit == null) return 0;
                    return (int)time_limit;
                }
            }

            /// <summary>派遣Id</summary>
            public int SendModelId
            {
                get{
                    if (send_model_id == null) return 0;
                    return (int)send_model_id;
                }
            }

            /// <summary>大成功確率</summary>
            public int GSuccessRate
            {
                get{
                    if (gsuccess_rate == null) return 0;
                    return (int)gsuccess_rate;
                }
            }
        }
    }

    /// <summary>
    /// Holds the per-quest results the server returns. Unlike ResRQuestList, it does not link
    /// anything to master records.
    /// </summary>
    public class ResRQuestResult:ResponseBase
    {
        /// <summary>報酬の種類</summary>
        public static readonly Dictionary<string, RewartTypeParams> RewardType = new Dictionary<string, RewartTypeParams>()
        {
            { "reward_coin",                        new RewartTypeParams { isCoin=true,     isOnlyGreatSuccessReward=false, isOnlyHostReward=false}},
            { "special_reward_lot_cn",              new RewartTypeParams { isCoin=false,    isOnlyGreatSuccessReward=true,  isOnlyHostReward=false}},
            { "special_reward_lot_cn1",             new RewartTypeParams { isCoin=false,    isOnlyGreatSuccessReward=false, isOnlyHostReward=true }},
            { "special_reward_lot_cn2",             new RewartTypeParams { isCoin=false,    isOnlyGreatSuccessReward=false, isOnlyHostReward=true }},
            { "special_reward_lot_cn3",             new RewartTypeParams { isCoin=false,    isOnlyGreatSuccessReward=false, isOnlyHostReward=true }},
        };

        /// <summary>
        /// These are the flags the RewardType dictionary maps to each reward_type string. Coin
        /// rewards need an icon, special_reward_lot_cn is given only on a great success, and the
        /// numbered special lots go only to the host. A key missing from the dictionary has no
        /// flags, and the Dictionary indexer throws KeyNotFoundException for it.
        /// </summary>
        public class RewartTypeParams
        {
            /// <summary>コインか，コインであればアイコンを出す必要あり</summary>
            public bool isCoin;
            /// <summary>大成功での特殊報酬の場合</summary>
            public bool isOnlyGreatSuccessReward;
            /// <summary>ホストのみが受け取る報酬</summary>
            public bool isOnlyHostReward;
        }

        /// <summary>クエストの結果</summary>
        public class QuestResult
        {
            /// <summary>クエストタイプ</summary>
			public int quest_type { get; set; }
            /// <summary>クエストCN</summary>
			public int quest_cn { get; set; }
            /// <summary>クエスト結果</summary>
			public int result { get; set; }
            /// <summary>クエスト報酬</summary>
			public List<QuestReward> quest_reward { get; set; }
            /// <summary>レイド情報</summary>
			public ExBattleRanking ex_battle_ranking { get; set; }
            /// <summary>回答したユーザ</summary>
            public AcallAnswer acall_answer { get; set; }
        }

        /// <summary>クエスト報酬</summary>
        public class QuestReward
        {
            /// <summary>報酬の種類</summary>
			public string reward_type { get; set; }
            /// <summary>付与するContentType</summary>
			public int content_type { get; set; }
            /// <summary>CN</summary>
			public int content_cn { get; set; }
            /// <summary>数値</summary>
			public int num { get; set; }
            /// <summary>キャンペーン歩合率（エピックの儀等の（X％増）として表示されている率）</summary>
			public int campaign_rate { get; set; }
        }

        /// <summary>レイドランキング結果</summary>
        public class ExBattleRanking
        {
            /// <summary>エナジーボーナス</summary>
			public int total_energy_bonus { get; set; }
            /// <summary>ランキングポイント</summary>
			public int total_ranking_pt { get; set; }
        }

        /// <summary>回答したユーザ</summary>
        public class AcallAnswer
        {
            /// <summary>ステータス</summary>
			public int status { get; set; }
            /// <summary>ユーザーID</summary>
			public string user_id { get; set; }
            /// <summary>ユーザー名</summary>
			public string name { get; set; }
            /// <summary>ランク</summary>
            public int rank { get; set; }
            /// <summary>モデルCN</summary>
            public Nullable<int> model_cn { get; set; }
        }

        /// <summary>クエストの結果</summary>
		public List<QuestResult> QuestResults { get; set; }

        /// <summary>タイプとクエストCNから結果データを取得</summary>
        public ResRQuestResult.QuestResult GetQuestResultDataFromTypeAndCN(int type, int cn)
        {
            // Returns the first result matching both type and CN, or null. QuestResults must
            // already be set by Parse, because Find cannot run on a null list.
            return QuestResults.Find(i => i.quest_type == type && i.quest_cn == cn);
        }

        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            // Fills this instance from a JSON array and returns it. Nothing here fills the nested
            // reward data or matches it to RewardType.
            QuestResults = JsonMapper.ToObject<List<QuestResult>>(json);
            return this;
        }
    }
	#endregion

	#region ランキング
	/// <summary>ランキング</summary>
	public class ResRRanking : ResponseBase
	{
		/// <summary>APIのType</summary>
		public enum ApiType
		{
			/// <summary>
			/// None is the enum's zero value, so a new instance reports None until the caller
			/// assigns LastApiType.
			/// </summary>
			None,		//!< なし
			RealTime,	//!< リアルタイム
			Fixed,		//!< 更新なし
		}

		/// <summary>最後に実行したAPIのType</summary>
		public ApiType LastApiType { get; set; }

		/// <summary>API実行時間</summary>
		public DateTime LastRealTimeCallTime { get; set; }

		#region メンバ
		/// <summary>総数</summary>
		public int ranking_count { get; set; }
		/// <summary>自身のランキング</summary>
		public RankingSelf ranking_self { get; set; }
		/// <summary>上位クラスのランキング</summary>
		public RankingUpClass ranking_up_class { get; set; }
		/// <summary>周辺のランキング</summary>
		public RankingAround[] ranking_around { get; set; }
		/// <summary>トップランキング</summary>
		public RankingTopRanker[] ranking_top { get; set; }
		#endregion

		#region ランキング情報系

		#region クラスランキング自分のランキング情報
		/// <summary>自分のランキング情報</summary>
        public class RankingSelf : RankingBase { }

		/// <summary>自分のランキング情報の取得</summary>
		public ResRRanking.RankingSelf GetRankingMyInfo() { return this.ranking_self; }
		#endregion

		#region クラスランキング上位クラスランキング情報
		/// <summary>上位クラスのランキング情報</summary>
        public class  RankingUpClass : RankingBase { }

		/// <summary>自分の上位クラスのランキング情報</summary>
		public ResRRanking.RankingUpClass GetRankingUpClassInfo() { return this.ranking_up_class; }
		#endregion

		#region 進捗度
		/// <summary>進捗度の取得</summary>
		private const int RANKING_RATE_DIVISION = 10000;

		/// <summary>進捗度の取得(取得元が幅なし)</summary>
		public float GetRankingPercentage<T>(T rankingKind) where T : RankingBase
		{
			// ranking_rate is divided by RANKING_RATE_DIVISION, so 2500 gives 0.25. A null entry
			// returns 100.0f instead.
			if (rankingKind != null)
				return rankingKind.ranking_rate / (float)RANKING_RATE_DIVISION;

			return 100.0f;
		}
		#endregion

		#region クラスランキング周辺ランキング情報
		/// <summary>周辺のランキング情報</summary>
        public class RankingAround : RankingBase { }

		/// <summary>周辺のランキング情報のデータユーティリティメソッド</summary>
		public ResRRanking.RankingAround[] GetAroundRankingInfo() { return this.ranking_around; }
		/// <summary>
		/// Bounds are inclusive. ranking_around must be set, because its Length is read right away.
		/// </summary>
		public ResRRanking.RankingAround[] GetAroundRankingInfo( int minRanking, int maxRanking )
		{
			// The result has the same length as the source, and entries outside the range stay
			// null at their original indexes. Callers must skip the nulls.
			ResRRanking.RankingAround[] retArray = new ResRRanking.RankingAround[this.ranking_around.Length];

			for( int i = 0; i < this.ranking_around.Length; ++i )
			{
				if( this.ranking_around[i].ranking >= minRanking && this.ranking_around[i].ranking <= maxRanking )
					retArray[i] = this.ranking_around[i];
			}
			return retArray;
		}

		/// <summary>指定した順位のデータを返す</summary>
		public ResRRanking.RankingAround GetRankingInfoFromAround( int ranking )
		{
			// A linear scan returns the first entry with the given rank, or null when none has it.
			foreach (var rankinginfo in this.ranking_around )
			{
				if( rankinginfo.ranking != ranking )
					continue;

				return rankinginfo;
			}
			return null;
		}
		#endregion

		#region トップランキング情報
		/// <summary>トップランキングランキング情報</summary>
        public class RankingTopRanker : RankingBase { }

		/// <summary>トップランキングのデータユーティリティメソッド</summary>
		public ResRRanking.RankingTopRanker[] GetTopRankerRankingInfo() { return this.ranking_top; }
		/// <summary>
		/// Works like the ranking_around overload: bounds are inclusive, ranking_top must be set,
		/// and entries outside the range stay null.
		/// </summary>
		public ResRRanking.RankingTopRanker[] GetTopRankerRankingInfo( int minRanking, int maxRanking )
		{
			ResRRanking.RankingTopRanker[] retArray = new ResRRanking.RankingTopRanker[this.ranking_top.Length];

			for( int i = 0; i < this.ranking_top.Length; ++i )
			{
				if(this.ranking_top[i].ranking >= minRanking && this.ranking_top[i].ranking <= maxRanking )
					retArray[i] = this.ranking_top[i];
			}
			return retArray;
		}

		/// <summary>指定した順位のデータを返す</summary>
		public ResRRanking.RankingTopRanker GetTopRankerRankingInfo( int ranking )
		{
			// A linear scan of the top list returns the first entry with that rank, or null.
			foreach (var rankinginfo in this.ranking_top )
			{
				if( rankinginfo.ranking != ranking )
					continue;

				return rankinginfo;
			}
			return null;
		}
		#endregion

		#region ランキングがもつメンバ
		/// <summary>ランキング情報がもつ情報のベースクラス</summary>
        public class RankingBase
        {
            /// <summary>順位</summary>
			public int ranking;
            /// <summary>上位何位</summary>
			public int ranking_rate;
            /// <summary>ユーザ名</summary>
			public string name;
            /// <summary>ユーザID</summary>
			public string user_id;
            /// <summary>フォロー状態</summary>
			public int follow_status;
            /// <summary>ポイント数</summary>
			public long ranking_pt;
            /// <summary>モデルcn</summary>
			public int model_cn;
        }
		#endregion
		#endregion

        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            // Returns a new ResRRanking deserialized by LitJson instead of filling this one.
            // LastApiType and LastRealTimeCallTime therefore start at their defaults on the
            // returned object, which the caller must keep.
            return JsonMapper.ToObject<ResRRanking>(json);
        }
    }
	#endregion

	#region 基底
	/// <summary>
	/// Minimal response that carries only the API status, sequence and error code.
	/// </summary>
	public class ResApi : ResponseBase
	{
		public int STATUS { get; set; }
		public long SEQ { get;set; }
        public string ERROR_CODE { get; set; }

        /// <summary>
        /// Any STATUS whose APIState cast is not SUCCESS is treated as an error. This includes
        /// integers the enum does not define.
        /// </summary>
        public override bool IsError()
        {
            return (NetworkDefine.APIState.SUCCESS != (NetworkDefine.APIState)STATUS);
        }

        public override ResponseBase Parse(JsonReader json)
        {
            // Like ResRRanking, this returns a new deserialized instance rather than this one.
            return JsonMapper.ToObject<ResApi>(json);
        }
	}
	#endregion

	#region セッション
	/// <summary>セッションID</summary>
	public class ResDSession : ResponseBase
	{
		/// <summary>セッションID</summary>
		public string session_id { get; set; }

        //オブジェクト作生後に実行される
        public override void ApplyToLocal()
        {
            // Passes this response to NetworkManager to record the session. OnError passes null to
            // the same method, so one entry point handles both outcomes.
            NetworkManager.SharedInstance.ApplySessionFromServer(this);
        }

        //通信エラー時に実行
        public override void OnError()
        {
            NetworkManager.SharedInstance.ApplySessionFromServer(null);
        }

        //Debug用のJSON
        public override string GetDebugJson()
        {
            // Overwrites this instance's session_id with a fixed value. It then wraps the object's
            // JSON under a "session" key, giving {"session":{"session_id":...}}.
            session_id = "123456789";

            //オブジェクトをJSON化
            string json = @"{""session"":";
            json += JsonMapper.ToJson(this);
            json += @"}";

            return json;
        }

        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResDSession>(json);
        }
	}
	#endregion

	#region サーバ情報
	/// <summary>サーバ情報</summary>
	public class ResServer : ResponseBase
	{
		/// <summary>現在の実行環境</summary>
		public string environment { get; set; }

		/// <summary>APIバージョン</summary>
		public int version { get; set; }

        //オブジェクト作生後に実行される
        public override void ApplyToLocal()
        {
            //オブジェクト作生後に特に実行することはない
        }

        //エラーがあっても処理を継続
        public override bool IsError()
        {
            // Always reports no error, so a server-info reply is processed even when it carries an
            // error status.
            return false;
        }

        //最初に実行される
        public override ResponseBase Parse(JsonReader json)
        {
            // Returns a new deserialized instance; the empty ApplyToLocal leaves no local state
            // behind.
            return JsonMapper.ToObject<ResServer>(json);
        }
	}
	#endregion
}
