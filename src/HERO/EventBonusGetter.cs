/*
 * Acts as a singleton that collects event bonus entries for energies from a quest list, then loads
 * one full and one mini badge prefab per bonus type. CreateEventBonusDataFromQuest stores the list
 * at once and starts the loading coroutine, so GetEventBonusAsset and GetEventBonusMiniAsset
 * return null for a type until its load finishes. The static accessors return null or do nothing
 * when no instance exists. Loaded prefabs stay cached across calls; only the entry list is reset.
 */
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstSkill;
using HERO.Net.ServerDefine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HERO
{
	/// <summary>
	/// イベントボーナスの対象データとアセットを保持するシングルトンクラス
	/// </summary>
	public class EventBonusGetter : ASingleton<EventBonusGetter>
	{
		private List<EventBonusData> m_eventBonusEnergyList;

		/// <summary>
		/// These are keyed by bonus type and filled only with successful loads, so a type that
		/// failed is retried by the next coroutine run.
		/// </summary>
		private Dictionary<EventBonusType, GameObject> m_eventBonusAssetList;
		private Dictionary<EventBonusType, GameObject> m_eventBonusMiniAssetList;

		void Start()
		{

		}

		public static void CreateEventBonusDataFromQuest(List<ResRQuestList.QuestEx> questList)
		{
			var instance = ASingleton<EventBonusGetter>.GetInstance;
			if (instance == null)
			{
				return;
			}

			// The list is replaced before the assets exist, so readers of it may see types whose
			// prefabs are still loading.
			instance.m_eventBonusEnergyList = instance.GetEventBonusDataFromQuest(questList);
			instance.StartCoroutine(instance.CreateEventBonusAsset_IE(instance.m_eventBonusEnergyList));
		}

		private IEnumerator CreateEventBonusAsset_IE(List<EventBonusData> eventBonusList)
		{

			if (m_eventBonusAssetList == null)
			{
				m_eventBonusAssetList = new Dictionary<EventBonusType, GameObject>();
			}
			if (m_eventBonusMiniAssetList == null)
			{
				m_eventBonusMiniAssetList = new Dictionary<EventBonusType, GameObject>();
			}

			foreach (var eventBonus in eventBonusList)
			{
				// The file suffix is the enum value plus one in two digits: a value of 0 loads
				// EventSpecial_01, and a value of 9 loads EventSpecial_10.
				int index = (int)eventBonus.BonusType + 1;

				// Types already loaded successfully, including repeats earlier in this list, are
				// not loaded again.
				if (m_eventBonusAssetList.ContainsKey(eventBonus.BonusType) == false)
				{
					// アセットの取得
					bool assetLoadError = false;
					bool assetLoadFinish = false;
					GameObject assetObj = null;
					AssetBundleManager.GetAssetAsync(string.Format("EventSpecial/EventSpecial_{0}.prefab", index.ToString("d2")), (UnityEngine.Object obj, bool err) =>
					{
						assetLoadError = err;
						assetLoadFinish = true;
						assetObj = obj as GameObject;
					}, false);
					// The callback only sets flags, and the coroutine yields one frame at a time
					// until it has run, so loads happen one after another.
					while (assetLoadFinish == false)
					{
						yield return null;
					}

					if (assetLoadError == false)
					{
						m_eventBonusAssetList.Add(eventBonus.BonusType, assetObj);
					}
				}

				if (m_eventBonusMiniAssetList.ContainsKey(eventBonus.BonusType) == false)
				{
					// アセットの取得
					bool assetLoadError = false;
					bool assetLoadFinish = false;
					GameObject assetObj = null;
					AssetBundleManager.GetAssetAsync(string.Format("EventSpecial/EventSpecial_mini_{0}.prefab", index.ToString("d2")), (UnityEngine.Object obj, bool err) =>
					{
						assetLoadError = err;
						assetLoadFinish = true;
						assetObj = obj as GameObject;
					}, false);
					while (assetLoadFinish == false)
					{
						yield return null;
					}

					if (assetLoadError == false)
					{
						m_eventBonusMiniAssetList.Add(eventBonus.BonusType, assetObj);
					}
				}
			}
		}

		public static GameObject GetEventBonusAsset(EventBonusType bonusType)
		{
			var instance = ASingleton<EventBonusGetter>.GetInstance;
			if (instance == null)
			{
				return null;
			}

			if (instance.m_eventBonusAssetList == null)
			{
				return null;
			}
			if (instance.m_eventBonusAssetList.ContainsKey(bonusType) == false)
			{
				return null;
			}

			return instance.m_eventBonusAssetList[bonusType];
		}

		public static GameObject GetEventBonusMiniAsset(EventBonusType bonusType)
		{
			var instance = ASingleton<EventBonusGetter>.GetInstance;
			if (instance == null)
			{
				return null;
			}

			if (instance.m_eventBonusMiniAssetList == null)
			{
				return null;
			}
			if (instance.m_eventBonusMiniAssetList.ContainsKey(bonusType) == false)
			{
				return null;
			}

			return instance.m_eventBonusMiniAssetList[bonusType];
		}

		public static void ResetEventBonusEnergyList()
		{
			var instance = ASingleton<EventBonusGetter>.GetInstance;
			if (instance == null)
			{
				return;
			}
			instance.m_eventBonusEnergyList = null;
		}

		public static List<EventBonusData> GetEventBonusEnergyList()
		{
			var instance = ASingleton<EventBonusGetter>.GetInstance;
			if (instance == null)
			{
				return null;
			}
			return instance.m_eventBonusEnergyList;
		}

		/// <summary>
		/// クエストリストからエフェクト対象となるEntity.Energyのリストを取得する
		/// </summary>
		/// <param name="questList"></param>
		public List<EventBonusData> GetEventBonusDataFromQuest(List<ResRQuestList.QuestEx> questList)
		{
			List<EventBonusData> allResultList = new List<EventBonusData>();

			// スキルデータから該当データを取得する
			var eventSkillDataList = MasterDataManager.Master.m_skill.GetSkillDataFromTargetQuestNo(questList, true);
			// A skill that targets one of the quests contributes only when some energy is linked
			// to it by skill_cn.
			if (eventSkillDataList != null && eventSkillDataList.Count > 0)
			{
				foreach (var skillData in eventSkillDataList)
				{
					var energyDataList = MasterDataManager.Master.m_energy.GetEnergyListFromSkillCN(skillData.skill_cn);
					if (energyDataList != null && energyDataList.Count > 0)
					{
						var selectedSkillLevelDataList = MasterDataManager.Master.m_skill.GetSkillLevelDataFromSkillCN(skillData.skill_cn);

						// 検索条件で絞り込む
						selectedSkillLevelDataList = selectedSkillLevelDataList.FindAll(x =>
						{
							// A level entry is kept only when its activate_type is 90 and the list
							// holds a quest with both its target quest type and its target quest
							// number.
							if (x.activate_type == 90)
							{
								if (questList.Find(a => a.quest_type == x.target_quest_type && a.quest_no == x.target_quest_no) != null)
								{
									return true;
								}
							}
							return false;
						});

						// 対象スキルレベルデータからエフェクトパラメータを取得
						foreach (var skillLevelData in selectedSkillLevelDataList)
						{
							EventBonusType bonusType = EventBonusType.Num;
							foreach (var effectTypeRange in MstSkillDefine.s_effectTypeRange)
							{
								// The first range that contains effect_type picks the bonus type,
								// and an effect_type in no range adds nothing. Each matching level
								// entry yields one entry per linked energy, so two energies and
								// one level entry give two entries.
								if (effectTypeRange.Min <= skillLevelData.effect_type && skillLevelData.effect_type <= effectTypeRange.Max)
								{
									bonusType = effectTypeRange.Type;
									foreach (var energyData in energyDataList)
									{
										allResultList.Add(new EventBonusData(bonusType, energyData.energy_cn, (int)skillLevelData.effect_value, skillLevelData.level, skillData.char_cn, skillData.model_cn));
									}
									break;
								}
							}
						}
					}
				}
			}

			// EXバトルポイントボーナスを取得する
			var exBattlePointBonusEnergyList = MasterDataManager.Master.m_ex_battle.GetPointBonusEnergyFromQuestCN(questList);
			foreach (var energyData in exBattlePointBonusEnergyList)
			{
				// EX battle point bonuses are added as Point entries that carry the energy's own
				// bonus_rate, with level, character and model set to 0.
				allResultList.Add(new EventBonusData(EventBonusType.Point, energyData.energy_cn, energyData.bonus_rate, 0, 0, 0));
			}

			return allResultList;
		}
	}
}
