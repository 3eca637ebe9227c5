/*
 * Static lookups over two caches: the quest list in NetworkManager.ResponseCache and the master
 * data in MasterDataManager.Master. Each query first walks the null chain down to the list it
 * needs, returning null, false, 0 or default(DateTime) when any link is missing. It then filters
 * with List.Find or FindAll by literal quest_type codes, clear count, unlock flag, free-agent
 * status or a time window compared with NetworkManager.ServerTime. Some methods build on others:
 * the next-main-story search, IsOpenRaid, the count methods and the rank checks each call another
 * query here. The class holds no state, so each result reflects the caches at the moment of the
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HERO.Net;
using HERO.Net.Master;

namespace HERO
{
	public static class QuestData
	{
		// クエスト種別(quest_type)
		public enum QuestType
		{
			/// <summary>
			/// Each member takes the numeric value of a NetworkDefine.ContentID, so a QuestType and
			/// a content ID can be cast to each other; the queries below compare quest_type with
			/// literal numbers instead of these members.
			/// </summary>
			QUEST_MAIN_STORY = (int)Net.NetworkDefine.ContentID.MAIN_QUEST,
			QUEST_PVP = (int)Net.NetworkDefine.ContentID.FREE_BATTLE,
			QUEST_FREE_AGENT = (int)Net.NetworkDefine.ContentID.FREE_AGENT,
			QUEST_SPECTRUM_PRO = (int)Net.NetworkDefine.ContentID.EX_GET,
			QUEST_RANDOM_PRO = (int)Net.NetworkDefine.ContentID.EX_COIN,
		}

		/// <summary>
		/// クエストタイプ、グループIDからクエストデータを取得する.
		/// </summary>
		public static HERO.Net.ResRQuestList.QuestEx GetQuestDataFromQuestTypeAndQuestCN(int quest_type, int quest_cn, bool? clear = null, bool? unlock = null)
		{
			// A null return here means the response cache is not loaded, but Find also returns
			// null when nothing matches, so callers cannot tell the two cases apart.
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			// Find returns only the first match in cache order, so when several entries share the
			// same type and cn, later ones are never returned.
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.Find(x =>
			{
				// The constant is just true; comparing it with the bool? arguments uses lifted
				// equality, which is false when the argument is null.
				const bool TRUE = true;

				if (x.quest_type != quest_type)
					return false;
				if (x.quest_cn != quest_cn)
					return false;
				if (clear != null)
				{
					// With clear true, only quests with clear_cnt > 0 pass; with false, only
					// clear_cnt <= 0 pass. Example: clear=false and clear_cnt=3 makes both inner
					// clauses false, so the quest is rejected.
					if (!(clear == TRUE && x.clear_cnt > 0) && !(clear != true && x.clear_cnt <= 0))
						return false;
				}
				if (unlock != null)
				{
					// Same tri-state rule as clear: true keeps quests with a nonzero is_unlock,
					// false keeps quests where it is 0, and null skips the test.
					if (!(unlock == TRUE && x.is_unlock != 0) && !(unlock != true && x.is_unlock == 0))
						return false;
				}

				return true;
			});
		}

		/// <summary>
		/// グループIDからクエストデータを取得する.
		/// </summary>
		public static HERO.Net.ResRQuestList.QuestEx GetQuestDataFromQuestCN(int quest_cn, bool? clear = null, bool? unlock = null)
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			// No quest_type test here, so the first entry with this cn is returned whatever its
			// type.
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.Find(x =>
			{
				const bool TRUE = true;

				if (x.quest_cn != quest_cn)
					return false;
				if (clear != null)
				{
					if (!(clear == TRUE && x.clear_cnt > 0) && !(clear != true && x.clear_cnt <= 0))
						return false;
				}
				if (unlock != null)
				{
					if (!(unlock == TRUE && x.is_unlock != 0) && !(unlock != true && x.is_unlock == 0))
						return false;
				}

				return true;
			});
		}


		/// <summary>
		/// クエストタイプからクエストデータを取得する.
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetQuestDataListFromQuestType(int quest_type, bool? clear = null, bool? unlock = null, bool? inPeriod = null)
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			// FindAll builds a new list, so callers may sort or edit the result without changing
			// the cached questList; GetQuestDataNextMainStory depends on this.
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				const bool TRUE = true;

				if (x.quest_type != quest_type)
					return false;
				if (clear != null)
				{
					if (!(clear == TRUE && x.clear_cnt > 0) && !(clear != true && x.clear_cnt <= 0))
						return false;
				}
				if (unlock != null)
				{
					if (!(unlock == TRUE && x.is_unlock != 0) && !(unlock != true && x.is_unlock == 0))
						return false;
				}
				if (inPeriod != null)
				{
					// With inPeriod true, a quest passes only when StartTimeDT <= ServerTime <=
					// EndTimeDT, both ends inclusive; with false, it passes only when ServerTime
					// is before the start or after the end.
					if (!(inPeriod == TRUE && x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT) && !(inPeriod != true && !(x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT)))
						return false;
				}

				return true;
			});
		}

		/// <summary>
		/// 週間クエストのみ取得.
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetWeekQuestDataList(bool? clear = null, bool? unlock = null, bool? inPeriod = null)
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				const bool TRUE = true;

				// Types 30 through 33 are the ones this method treats as weekly quests; any other
				// type is rejected before the optional filters run.
				if (x.quest_type != 30
				    && x.quest_type != 31
				    && x.quest_type != 32
				    && x.quest_type != 33)
					return false;
				if (clear != null)
				{
					if (!(clear == TRUE && x.clear_cnt > 0) && !(clear != true && x.clear_cnt <= 0))
						return false;
				}
				if (unlock != null)
				{
					if (!(unlock == TRUE && x.is_unlock != 0) && !(unlock != true && x.is_unlock == 0))
						return false;
				}
				if (inPeriod != null)
				{
					if (!(inPeriod == TRUE && x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT) && !(inPeriod != true && !(x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT)))
						return false;
				}

				return true;
			});
		}

		/// <summary>
		/// クリアしていない最大のメインクエストを返す.
		/// </summary>
		public static HERO.Net.ResRQuestList.QuestEx GetQuestDataNextMainStory()
		{
			// Type 10 is taken as the main story here; no clear or unlock filter is applied, so
			// every main-story entry is considered.
			List<HERO.Net.ResRQuestList.QuestEx> listMainQuest = HERO.QuestData.GetQuestDataListFromQuestType(10);
			if (listMainQuest == null)
				return null;
			// Sorts by quest_no descending, then Difficulty ascending, so each quest_no appears
			// first at its lowest difficulty.
			listMainQuest.Sort((a, b) =>
			{
				if (a.quest_no != b.quest_no)
					return (b.quest_no - a.quest_no);
				return (a.Difficulty - b.Difficulty);
			});
			HERO.Net.ResRQuestList.QuestEx nextMainQuest = null;
			HashSet<int> hashSet = new HashSet<int>();
			// Walks down from the highest quest_no, replacing the candidate while entries are
			// uncleared and stopping at the first cleared one. Example: quests 1 and 2 cleared,
			// 3–5 not: 5, 4, 3 are taken in turn, then 2 breaks the loop and 3 is returned. If the
			// highest quest is cleared, the result is null.
			for (int i = 0; i < listMainQuest.Count; ++i)
			{
				HERO.Net.ResRQuestList.QuestEx quest = listMainQuest[i];
				// Only the first entry of each quest_no (its lowest difficulty) decides; higher
				// difficulties of the same number are skipped.
				if (hashSet.Contains(quest.quest_no))
					continue;
				if (quest.clear_cnt <= 0)
					nextMainQuest = quest;
				else
					break;
				hashSet.Add(quest.quest_no);
			}

			return nextMainQuest;
		}

		/// <summary>
		/// レイドクエストが開催中か判定する.
		/// </summary>
		/// <returns><c>true</c>, if open raid was ised, <c>false</c> otherwise.</returns>
		public static bool IsOpenRaid()
		{
			// False both when the master data is missing and when no raid is open at the current
			// server time.
			List<HERO.Net.Master.MstRaid.Raid> list = GetOpenRaidQuestDataListFromMaster();
			if (list == null)
				return false;
			return list.Count > 0;
		}

		/// <summary>
		/// マスターデータ上のレイド開催中クエストを取得する.
		/// </summary>
		public static List<HERO.Net.Master.MstRaid.Raid> GetOpenRaidQuestDataListFromMaster()
		{
			if (HERO.Net.Master.MasterDataManager.Master == null)
				return null;
			if (HERO.Net.Master.MasterDataManager.Master.m_raid == null)
				return null;
			if (HERO.Net.Master.MasterDataManager.Master.m_raid.data == null)
				return null;
			return HERO.Net.Master.MasterDataManager.Master.m_raid.data.FindAll(x =>
			{
				const int TYPE_RAID = 100;

				if (x.quest_type != TYPE_RAID)
					return false;
				// Unlike the response-cache version below, a raid with no start_time has no lower
				// bound and one with no end_time has no upper bound; both ends are inclusive.
				if (x.start_time != null && !(x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime))
					return false;
				if (x.end_time != null && !(HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT))
					return false;

				return true;
			});
		}

		/// <summary>
		/// 最も開催期間が近いレイドクエストを取得する(マスター).
		/// </summary>
		/// <returns>The most recent raid quest data list from master.</returns>
		public static System.Collections.Generic.List<HERO.Net.Master.MstRaid.Raid> GetMostRecentRaidQuestDataListFromMaster()
		{
			if (HERO.Net.Master.MasterDataManager.Master == null)
				return null;
			if (HERO.Net.Master.MasterDataManager.Master.m_raid == null)
				return null;
			if (HERO.Net.Master.MasterDataManager.Master.m_raid.data == null)
				return null;

			// Keeps type-100 raids whose start is at or after the current server time, so a raid
			// starting exactly now still counts as upcoming.
			List<HERO.Net.Master.MstRaid.Raid> list = HERO.Net.Master.MasterDataManager.Master.m_raid.data.FindAll(x => (x.quest_type == 100)
				&& HERO.Net.NetworkManager.ServerTime <= x.StartTimeDT);
			if (list == null || list.Count == 0)
				return null;
			// Orders ascending by StartTimeDT so the first element is the earliest upcoming raid.
			list.Sort((a, b) => (a.StartTimeDT < b.StartTimeDT) ? -1 : (a.StartTimeDT > b.StartTimeDT) ? 1 : 0);

			List<HERO.Net.Master.MstRaid.Raid> retList = new List<HERO.Net.Master.MstRaid.Raid>();
			// Collects every upcoming entry sharing the earliest raid's quest_no, in start order.
			// Example: A(no 7, 10:00), B(no 9, 11:00), C(no 7, 12:00) gives [A, C].
			int quest_no = list[0].quest_no;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].quest_no == quest_no)
					retList.Add(list[i]);
			}

			return retList;
		}

		/// <summary>
		/// 開催中のレイドクエストを取得する.
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetOpenRaidQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				const int TYPE_RAID = 100;

				// Type 100 is the raid type; an open raid needs ServerTime within
				// StartTimeDT..EndTimeDT, inclusive at both ends.
				return (x.quest_type == TYPE_RAID && x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT);
			});
		}

		/// <summary>
		/// 最も開催期間が近いレイドクエストを取得する.
		/// </summary>
		/// <returns>The most recent raid quest data list.</returns>
		public static System.Collections.Generic.List<HERO.Net.ResRQuestList.QuestEx> GetMostRecentRaidQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;

			// Same selection as the master-data version, run over the cached quest list: upcoming
			// type-100 entries grouped by the quest_no of the earliest one.
			List<HERO.Net.ResRQuestList.QuestEx> list = HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x => (x.quest_type == 100)
				&& HERO.Net.NetworkManager.ServerTime <= x.StartTimeDT);
			if (list == null || list.Count == 0)
				return null;
			list.Sort((a, b) => (a.StartTimeDT < b.StartTimeDT) ? -1 : (a.StartTimeDT > b.StartTimeDT) ? 1 : 0);

			List<HERO.Net.ResRQuestList.QuestEx> retList = new List<HERO.Net.ResRQuestList.QuestEx>();
			int quest_no = list[0].quest_no;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].quest_no == quest_no)
					retList.Add(list[i]);
			}

			return retList;
		}

		/// <summary>
		/// 開催中のエクストラバトルクエストを取得する.
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetOpenExBattleQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				const int TYPE_EX = 40;
				const int TYPE_EXL = 41;

				// Types 40 and 41 both count as extra battles; only those open at the current
				// server time, inclusive, are returned.
				return ((x.quest_type == TYPE_EX || x.quest_type == TYPE_EXL) && x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT);
			});
		}

		/// <summary>
		/// エクストラバトルクエスト一覧をランキングIDから取得する.
		/// </summary>
		/// <returns>The ex battle quest data list from ranking cn.</returns>
		/// <param name="ranking_cn">Ranking cn.</param>
		/// <param name="isOnlyOpen">Is only open.</param>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetExBattleQuestDataListFromRankingCN(int ranking_cn, bool isOnlyOpen = true)
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				const int TYPE_EX = 40;
				const int TYPE_EXL = 41;

				if ((x.quest_type != TYPE_EX && x.quest_type != TYPE_EXL))
					return false;
				if (x.RankingCN != ranking_cn)
					return false;
				// With isOnlyOpen false, every type 40/41 entry for the ranking is returned
				// whatever its period.
				if (isOnlyOpen == true)
				{
					if (!(x.StartTimeDT <= HERO.Net.NetworkManager.ServerTime && HERO.Net.NetworkManager.ServerTime <= x.EndTimeDT))
						return false;
				}
				return true;
			});
		}

		/// <summary>
		/// 未送出のフリーエージェントクエストを取得する.
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetUnexecutedFreeAgentQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				// Type 21 is the free-agent type; entries without quest_free_info are left out by
				// all three free-agent queries.
				if (x.quest_type != 21)
					return false;
				if (x.quest_free_info == null)
					return false;
				// Status 0 is the not-yet-dispatched state; statuses 1 and 2 are handled by the
				// running and finished queries below.
				if (x.quest_free_info.status == 0)
					return true;
				return false;
			});
		}

		/// <summary>
		/// フリーエージェントクエストを取得する(実行中).
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetRuntimeFreeAgentQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				if (x.quest_type != 21)
					return false;
				if (x.quest_free_info == null)
					return false;
				// A status-1 quest counts as running only while ServerTime is strictly before
				// EndTimeDT; once that time has passed, the finished query picks it up. At exactly
				// EndTimeDT it matches neither query.
				if (!(x.quest_free_info.status == 1 && HERO.Net.NetworkManager.ServerTime < x.EndTimeDT))
					return false;
				return true;
			});
		}

		/// <summary>
		/// フリーエージェントクエストの実行数を取得する(実行中).
		/// </summary>
		public static int GetRuntimeFreeAgentQuestDataCount()
		{
			List<HERO.Net.ResRQuestList.QuestEx> list = GetRuntimeFreeAgentQuestDataList();
			// Returns 0 both when the cache is missing and when no quest is running.
			if (list == null)
				return 0;
			return list.Count;
		}

		/// <summary>
		/// フリーエージェントクエストを取得する(終了処理未実施(完了, 期限切れ)).
		/// </summary>
		public static List<HERO.Net.ResRQuestList.QuestEx> GetFinishFreeAgentQuestDataList()
		{
			if (HERO.Net.NetworkManager.ResponseCache == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list == null)
				return null;
			if (HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList == null)
				return null;
			return HERO.Net.NetworkManager.ResponseCache.r_quest_list.questList.FindAll(x =>
			{
				if (x.quest_type != 21)
					return false;
				if (x.quest_free_info == null)
					return false;
				if (x.quest_free_info.status == 2)
					return true;
				// Finished covers status 2 and status-1 quests whose EndTimeDT has already passed,
				// both still awaiting their end processing.
				if (x.quest_free_info.status == 1 && x.EndTimeDT < HERO.Net.NetworkManager.ServerTime)
					return true;
				return false;
			});
		}

		/// <summary>
		/// フリーエージェントクエストの実行数を取得する(終了処理未実施(完了, 期限切れ)).
		/// </summary>
		public static int GetFinishFreeAgentQuestDataCount()
		{
			// Returns 0 both when the cache is missing and when nothing is finished.
			List<HERO.Net.ResRQuestList.QuestEx> list = GetFinishFreeAgentQuestDataList();
			if (list == null)
				return 0;
			return list.Count;
		}

		/// <summary>
		/// フリーエージェントの期限を取得する.
		/// </summary>
		public static System.DateTime GetLimitTimeQuestFree(System.DateTime compareTime)
		{
			if (HERO.Net.Master.MasterDataManager.Master == null)
				return default(System.DateTime);
			if (HERO.Net.Master.MasterDataManager.Master.m_quest_free == null)
				return default(System.DateTime);
			if (HERO.Net.Master.MasterDataManager.Master.m_quest_free.data == null)
				return default(System.DateTime);
			if (HERO.Net.Master.MasterDataManager.Master.m_quest_free.data.quest_free == null)
				return default(System.DateTime);

			System.DateTime? minLimiteTime = null;
			// Master rows are checked in order, and the first window containing compareTime wins;
			// rows whose generate_time or limit_time fails to parse are skipped.
			foreach (HERO.Net.Master.MstQuestFree.QuestFree value in HERO.Net.Master.MasterDataManager.Master.m_quest_free.data.quest_free)
			{
				System.DateTime generateTime;
				if (!System.DateTime.TryParse(value.generate_time, out generateTime))
					continue;
				// 同日付で仮作成.
				generateTime = new System.DateTime(compareTime.Year, compareTime.Month, compareTime.Day, generateTime.Hour, generateTime.Minute, generateTime.Second);

				System.DateTime limitTime;
				if (!System.DateTime.TryParse(value.limit_time, out limitTime))
					continue;
				limitTime = new System.DateTime(compareTime.Year, compareTime.Month, compareTime.Day, limitTime.Hour, limitTime.Minute, limitTime.Second);

				// 生成時間と終了時間が被る時の補正
				if (generateTime > limitTime)
				{
					limitTime = limitTime.AddDays(1);
				}

				if (generateTime <= compareTime && compareTime < limitTime)
				{
					minLimiteTime = limitTime;
					break;
				}
			}
			// default(DateTime) signals that no window contains compareTime, the same value
			// returned when the master data is missing.
			if (!minLimiteTime.HasValue)
				return default(System.DateTime);
			return minLimiteTime.Value;
		}

		/// <summary>
		/// クエストのランク規定による制限を判定する.
		/// </summary>
		/// <returns><c>true</c>, if limitation quest by rank was ised, <c>false</c> otherwise.</returns>
		/// <param name="type">Type.</param>
		public static bool IsLimitationQuestByRank(HERO.Net.Master.MstQuestRank.Type type)
		{
			// Wraps the single type in a list so both overloads share one check.
			List<HERO.Net.Master.MstQuestRank.Type> typeList = new List<HERO.Net.Master.MstQuestRank.Type>();
			typeList.Add(type);
			return IsLimitationQuestByRank(typeList);
		}

		/// <summary>
		/// クエストのランク規定による制限を判定する.
		/// </summary>
		/// <returns><c>true</c>, if limitation quest by rank was ised, <c>false</c> otherwise.</returns>
		/// <param name="typeList">Type list.</param>
		public static bool IsLimitationQuestByRank(System.Collections.Generic.List<HERO.Net.Master.MstQuestRank.Type> typeList)
		{
			// Missing master data or an empty list means no restriction, so the quest is treated
			// as allowed.
			if (HERO.Net.Master.MasterDataManager.Master == null || HERO.Net.Master.MasterDataManager.Master.m_quest_rank == null)
				return false;
			if (typeList == null || typeList.Any() == false)
				return false;

			// The quest is restricted if the user's rank is below the unlock rank of any listed
			// type. Example: rank 15 with unlock ranks 10 and 20 gives true, because 15 < 20.
			int nMyRank = HERO.Net.HERONetwork.UserData.Rank;
			foreach (var type in typeList)
			{
				int rank = GetLimitationReleaseRank(type);
				if (nMyRank < rank)
					return true;
			}

			return false;
		}

		/// <summary>
		/// クエストのランク規定解除必要ランクを取得する.
		/// </summary>
		/// <returns>The limitation release rank.</returns>
		/// <param name="type">Type.</param>
		public static int GetLimitationReleaseRank(HERO.Net.Master.MstQuestRank.Type type)
		{
			// Returns 0 without master data, and any rank is at least 0, so
			// IsLimitationQuestByRank never restricts in that case.
			if (HERO.Net.Master.MasterDataManager.Master == null || HERO.Net.Master.MasterDataManager.Master.m_quest_rank == null)
				return 0;
			return HERO.Net.Master.MasterDataManager.Master.m_quest_rank.GetUnlockRankFromType(type);
		}

		/// <summary>
		/// クエストのランク規定解除必要ランクを取得する.
		/// </summary>
		/// <returns>The limitation release rank for each type.</returns>
		/// <param name="typeList">Type list.</param>
		public static System.Collections.Generic.Dictionary<HERO.Net.Master.MstQuestRank.Type, int> GetLimitationReleaseRank(System.Collections.Generic.List<HERO.Net.Master.MstQuestRank.Type> typeList)
		{
			// An empty dictionary is returned instead of null, so callers can index or enumerate
			// the result without a null check.
			if (HERO.Net.Master.MasterDataManager.Master == null || HERO.Net.Master.MasterDataManager.Master.m_quest_rank == null)
				return new System.Collections.Generic.Dictionary<HERO.Net.Master.MstQuestRank.Type, int>();
			return HERO.Net.Master.MasterDataManager.Master.m_quest_rank.GetUnlockRankFromType(typeList);
		}
	}
}
