/*
 * A developer menu that shows one flat list of tappable entries and swaps in a new list for each
 * screen. Each Menu method clears the current entries with InitListItem and adds a Back entry plus
 * entries whose delegates act or call another Menu method, so moving between screens means
 * rebuilding the list. SetData and GetBool share a static flag store, and the character viewer
 * screens read it to decide their labels and what happens after a tap. The entries send server
 * requests, load scenes, edit character sync data and master data, and rewrite ObscuredPrefs keys
 * for the account slots and the server URL. Tutorial skipping runs as coroutines that send one
 * save request at a time.
 */
#undef UNITY_EDITOR
#pragma warning disable 109
#pragma warning disable 219
#pragma warning disable 414
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DebugMenu : UIBase
{
	public GameObject Content;

	/// <summary>
	/// Static access point read by SetData and GetBool; while it is null, SetData does nothing and
	/// GetBool returns false.
	/// </summary>
	public static DebugMenu SharedInstance;

	private DebugMenuMode m_menuMode;

	/// <summary>
	/// Seven account slots, the same count the save and load screens loop over.
	/// </summary>
	private const int SAVE_SLOT_MAX = 7;

	/// <summary>
	/// Flags set at runtime, keyed by their label strings and stored as boxed objects.
	/// </summary>
	private Dictionary<string, object> m_debugData = new Dictionary<string, object>();

	public static void SetMenuMode(DebugMenuMode menuMode = DebugMenuMode.Default)
	{
	}

	private void Awake()
	{
		// Queues this menu's own GameObject for destruction as soon as it wakes; Unity removes the
		// object after the current update.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private IEnumerator Start()
	{
		// Start returns IEnumerator, so Unity runs it as a coroutine; WaitForSeconds resumes it
		// after 0.1 seconds of scaled game time.
		yield return new WaitForSeconds(0.1f);
	}

	private void InitListItem()
	{
		// Removes every DebugMenuListItem under this object, so each screen that calls this first
		// starts from an empty list.
		AppUtil.RemoveItems<DebugMenuListItem>(base.gameObject);
	}

	private void AddListItem(string text, Action didTap = null)
	{
	}

	private void MenuInit()
	{
	}

	public static void SetData(string key, object val)
	{
		// Uses the indexer, so setting a key that already exists overwrites its value and does not
		// throw.
		if (!(SharedInstance == null))
		{
			SharedInstance.m_debugData[key] = val;
		}
	}

	/// <summary>
	/// A missing instance and a missing key both read as false, so an unset flag behaves like one
	/// switched off.
	/// </summary>
	public static bool GetBool(string key)
	{
		if (SharedInstance == null)
		{
			return false;
		}
		if (!SharedInstance.m_debugData.ContainsKey(key))
		{
			return false;
		}
		// Convert.ToBoolean accepts a stored bool, or a string such as "True", and returns false
		// for a null value.
		return Convert.ToBoolean(SharedInstance.m_debugData[key]);
	}

	private void MenuAPI()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuTop();
		});
		AddListItem("HomeInfo", delegate
		{
			HERO.Net.ReqHomeInfo api = new HERO.Net.ReqHomeInfo();
			ReqConnect(api);
		});
	}

	/// <summary>
	/// Sends the request through NetworkManager after subscribing to its finish event; this method
	/// does not wait for the reply.
	/// </summary>
	private void ReqConnect(ReqBase api)
	{
		bool isError = false;
		api.OnFinishEvent += delegate(bool bError)
		{
			isError = bError;
		};
		NetworkManager.ConnectBy(api);
	}

	private void MenuCharacterViewer()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		// The character picker is given a callback, so a chosen asset path spawns that character
		// in the viewer instead of being used for anything else.
		AddListItem("キャラクター選択", delegate
		{
			MenuChacterSelect(delegate(string path)
			{
				CharacterViewerScene.CreateCharacter(path);
				MenuInit();
			});
		});
		AddListItem("モーション再生", delegate
		{
			MenuChacterViewer_MotionSelect();
		});
		AddListItem("ギミック再生", delegate
		{
			MenuChacterViewer_GimmickSelect();
		});
		// The label shows the action a tap will take, not the current state: while the flag is
		// false the entry offers to enable it.
		if (!GetBool("Mute無効"))
		{
			AddListItem("Mute無効を有効にする", delegate
			{
				SetData("Mute無効", true);
				// Rebuilds this screen at once so the toggle label matches the flag that was just
				// written.
				MenuCharacterViewer();
			});
		}
		else
		{
			AddListItem("Mute無効を無効にする", delegate
			{
				SetData("Mute無効", false);
				MenuCharacterViewer();
			});
		}
		// Unlike the mute entry, this label shows the current state, ON or OFF, and a tap flips
		// it.
		if (GetBool("モーション選択でメニューを閉じる"))
		{
			AddListItem("モーション選択でメニューを閉じる ON", delegate
			{
				SetData("モーション選択でメニューを閉じる", false);
				MenuCharacterViewer();
			});
		}
		else
		{
			AddListItem("モーション選択でメニューを閉じる OFF", delegate
			{
				SetData("モーション選択でメニューを閉じる", true);
				MenuCharacterViewer();
			});
		}
	}

	private void MenuChacterSelect(Action<string> didTap = null)
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuCharacterViewer();
		});
		// Each entry is an asset path from the "Character" list and is passed unchanged to the
		// caller's callback.
		List<string> assetList = AssetBundleManager.GetAssetList("Character");
		foreach (string path in assetList)
		{
			AddListItem(path, delegate
			{
				// A null callback is allowed; the entries then do nothing when tapped.
				if (didTap != null)
				{
					didTap(path);
				}
			});
		}
	}

	private void MenuChacterViewer_MotionSelect()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuCharacterViewer();
		});
		// Without a spawned character only the Back entry is listed.
		CharacterController characterController = CharacterViewerScene.CharacterController;
		if (!(characterController == null))
		{
			// One entry per playable key; a tap plays that key with the Attack tag on the current
			// character.
			foreach (KeyValuePair<string, UnityEngine.Playables.PlayableDirector> playable in characterController.PlayableList)
			{
				string name = playable.Key;
				AddListItem(name, delegate
				{
					characterController.Play(name, CharacterController.PlayableTag.Attack);
					// Reads the flag at tap time, so toggling it later affects entries that are
					// already listed.
					if (GetBool("モーション選択でメニューを閉じる"))
					{
						MenuInit();
					}
				});
			}
		}
	}

	private void MenuChacterViewer_GimmickSelect()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuCharacterViewer();
		});
		CharacterController characterController = CharacterViewerScene.CharacterController;
		if (!(characterController == null))
		{
			// Lists every gimmick in FieldManager.GimmickList, but only while a viewer character
			// exists, because a tap plays the gimmick on that character.
			foreach (StageGimmick item in FieldManager.GimmickList)
			{
				StageGimmick gimmick = item;
				AddListItem(gimmick.name, delegate
				{
					gimmick.Play(characterController);
				});
			}
		}
	}

	private void MenuCinemaViewer()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		// Each path from the "Cinema/Text" list is handed to the cinema scene loader as is.
		List<string> assetList = AssetBundleManager.GetAssetList("Cinema/Text");
		foreach (string path in assetList)
		{
			AddListItem(path, delegate
			{
				SceneLoader_Cinema.Load(path);
				MenuInit();
			});
		}
	}

	private void MenuCinemaSelect(string dir)
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		// The subfolder is appended to "Cinema/"; for example dir "Text" lists the same assets as
		// MenuCinemaViewer.
		List<string> assetList = AssetBundleManager.GetAssetList("Cinema/" + dir);
		foreach (string path in assetList)
		{
			AddListItem(path, delegate
			{
			});
		}
	}

	private void MenuGoToStage()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuTop();
		});
		// One entry per stage asset path; a tap loads that stage scene with the path unchanged.
		List<string> assetList = AssetBundleManager.GetAssetList("Stage/");
		foreach (string path in assetList)
		{
			AddListItem(path, delegate
			{
				SceneLoader_Stage.Load(path);
			});
		}
	}

	private void MenuScene()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuTop();
		});
		AddListItem("前のシーンに戻る", delegate
		{
			SceneLoader.Back();
		});
		AddListItem("Reboot", delegate
		{
			SceneLoader_Reboot.Load();
		});
		AddListItem("EnergyList", delegate
		{
			SceneLoader_EnergyList_Sample.Load();
		});
		AddListItem("RoomList", delegate
		{
			SceneLoader_RoomList.Load(100, 0, 1, 0);
		});
		AddListItem("Matching", delegate
		{
			SceneLoader_Matching.Load(100, 1, 1, true);
		});
		AddListItem("UnityIAP", delegate
		{
			SceneLoader_UnityIAP.Load();
		});
		AddListItem("CharacterList", delegate
		{
			SceneLoader_CharacterList.Load(false);
		});
		AddListItem("itemList", delegate
		{
			SceneLoader_ItemList.Load();
		});
		AddListItem("CharacterList", delegate
		{
			SceneLoader_CharacterList.Load(false);
		});
		AddListItem("LoginBonus", delegate
		{
			SceneLoader_LoginBonus.Load();
		});
		AddListItem("UserNameEdit", delegate
		{
			SceneLoader_UserNameEdit.Load("オールマイト");
		});
		AddListItem("CardImageSave", delegate
		{
			SceneLoader_CardImageSave.Load();
		});
	}

	private void MenuStage()
	{
	}

	private void MenuStageSkill()
	{
		// Needs the local player's sync data; when there is none the current list is left as it
		// was.
		SyncData_Character characterSync = PhotonView_Character.PlayerCharacter;
		if (characterSync != null)
		{
			InitListItem();
			AddListItem("Back", delegate
			{
				MenuStage();
			});
			foreach (HERO.Net.Master.MstSkill.Skill item in HERO.Net.Master.MasterDataManager.Master.m_skill.data.skill)
			{
				HERO.Net.Master.MstSkill.Skill skill = item;
				// Keeps only skills of kind 2 or 3 that belong to the player's character number.
				if ((skill.kind != 2) && (skill.kind != 3))
				{
					continue;
				}
				if (skill.char_cn != (int)characterSync.CharacterCN)
				{
					continue;
				}
				AddListItem(skill.skill_name, delegate
				{
					SkillData data = new SkillData(skill.skill_cn, 1);
					// Fills the first free special-move slot from 1 to 3; slot 3 is written even
					// when it is occupied. Example: slot 1 filled, slot 2 empty, so j=1 continues
					// and j=2 writes the skill and stops.
					for (int j = 1; j <= 3; j++)
					{
						if (j == 3)
						{
						}
						else if (characterSync.GetSpecialMoveSkillData(j) != null)
						{
							continue;
						}
						// Every assigned skill is paired with the same fixed energy data.
						EnergyData energyData = new EnergyData(10010020, 1, 1);
						characterSync.SetSpecialMoveSkillData(j, data, energyData);
						break;
					}
				});
			}
		}
	}

	private void MenuStageStatusView()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuStage();
		});
		// Only enabled characters get an entry; the name is captured per iteration for the popup.
		foreach (KeyValuePair<int, SyncData_Character> characterlist in PhotonView_Character.CharacterList)
		{
			SyncData_Character characterData = characterlist.Value;
			if (characterData.IsEnabled)
			{
				AddListItem(characterData.Name, delegate
				{
					string text = string.Empty;
					text += string.Format("●ステータス情報\n");
					// Each bracketed figure is the property value minus the lower-case field of
					// the same name, both cast to int where shown.
					text += string.Format("・HP:\t{0,-5}/{1,-5}({2})\n", characterData.HP, characterData.HPMax, (int)characterData.HPMax - (int)characterData.hp);
					text += string.Format("・SP:\t{0,-5}/{1,-5}({2})\n", characterData.SP, characterData.SPMax, characterData.SPMax - characterData.sp);
					text += string.Format("・Atk:\t{0,-5}({1})\n", characterData.Atk, (int)characterData.Atk - (int)characterData.atk);
					text += string.Format("・Def:\t{0,-5}({1})\n", characterData.Def, (int)characterData.Def - (int)characterData.def);
					text += string.Format("・Hit:\t{0,-5}({1})\n", characterData.Hit, (int)characterData.Hit - (int)characterData.hit);
					text += string.Format("・Avo:\t{0,-5}({1})\n", characterData.Avo, (int)characterData.Avo - (int)characterData.avo);
					text += string.Format("・Luk:\t{0,-5}({1})\n", characterData.Luk, (int)characterData.Luk - (int)characterData.luk);
					text += "\n";
					text += string.Format("●発動中のスキル一覧\n");
					// Passive skills with ActivateType 0 are listed first, and those with any
					// other type are listed under the conditional heading.
					foreach (KeyValuePair<string, SyncData_PassiveSkill> passiveSkill in characterData.PassiveSkillList)
					{
						if (passiveSkill.Value.IsEnabled && passiveSkill.Value.ActivateType == 0)
						{
							text += passiveSkill.Value.Detail;
						}
					}
					text += "\n";
					text += string.Format("●条件で発動するスキル一覧\n");
					foreach (KeyValuePair<string, SyncData_PassiveSkill> passiveSkill in characterData.PassiveSkillList)
					{
						if (passiveSkill.Value.IsEnabled && passiveSkill.Value.ActivateType != 0)
						{
							text += passiveSkill.Value.Detail;
						}
					}
					text += "\n";
					text += string.Format("●状態異常検知用スコア\n");
					// Sums StateAbnormalValue over all non-null active and passive skills; for
					// example values 10, 0 and 5 print 15.
					int abnormalScore = 0;
					foreach (SyncData_ActiveSkill actSkill in characterData.ActiveSkillList.Values)
					{
						if (actSkill != null)
						{
							abnormalScore += actSkill.StateAbnormalValue;
						}
					}
					foreach (SyncData_PassiveSkill paDa in characterData.PassiveSkillList.Values)
					{
						if (paDa != null)
						{
							abnormalScore += paDa.StateAbnormalValue;
						}
					}
					text += $"　{abnormalScore}\n";
					// Trim drops the trailing blank lines before the text is shown in the system
					// log popup.
					PopupManager.Create<PopupOK>("PopupSystemLog").Init(text.Trim());
				});
			}
		}
	}

	private void MenuStageTactics()
	{
		SyncData_Character characterSync = PhotonView_Character.PlayerCharacter;
		if (characterSync != null)
		{
			InitListItem();
			AddListItem("Back", delegate
			{
				MenuStage();
			});
			AddListItem("通常", delegate
			{
				// Each entry writes a fixed number from 1 to 6 to the player's Tactics; the labels
				// are the only mapping shown.
				characterSync.Tactics = 1;
			});
			AddListItem("強敵優先", delegate
			{
				characterSync.Tactics = 2;
			});
			AddListItem("雑魚優先", delegate
			{
				characterSync.Tactics = 3;
			});
			AddListItem("体力温存", delegate
			{
				characterSync.Tactics = 4;
			});
			AddListItem("状態異常優先", delegate
			{
				characterSync.Tactics = 5;
			});
			AddListItem("仲間救済", delegate
			{
				characterSync.Tactics = 6;
			});
		}
	}

	private void MenuStageSerif()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuStage();
		});
		// One entry per master character, labelled "number:name", which opens that character's
		// lines.
		foreach (HERO.Net.Master.MstChar.Char item in HERO.Net.Master.MasterDataManager.Master.m_char.data)
		{
			HERO.Net.Master.MstChar.Char data = item;
			AddListItem($"{data.char_cn}:{data.char_name}", delegate
			{
				MenuStageSerif_Line(data.char_cn);
			});
		}
	}

	private void MenuStageSerif_Line(int char_cn)
	{
		// Sets game time back to normal speed, undoing any pause or slow motion set through
		// Time.timeScale.
		Time.timeScale = 1f;
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuStageSerif();
		});
		foreach (HERO.Net.Master.MstLine.Data item in HERO.Net.Master.MasterDataManager.Master.m_line.data)
		{
			HERO.Net.Master.MstLine.Data data = item;
			// Only lines with scene 2000 reach AddListItem; every other scene value hits a
			// continue. Example: scene 4100 is skipped, while scene 2000 gets the movement prefix.
			if (data.char_cn == char_cn)
			{
				string text = data.id + "\n";
				if (data.scene == 4200)
				{
					continue;
				}
				if (data.scene == 2000)
				{
					text += "移動：";
				}
				else
				{
					if (data.scene == 4100)
					{
						continue;
					}
					if (data.scene == 4300)
					{
						continue;
					}
					continue;
				}
				// A target of 0 is labelled as generic; any other target is looked up in master
				// data and named.
				if (data.target_char_cn == 0)
				{
					text += $"汎用 親密度{data.rank}";
				}
				else
				{
					HERO.Net.Master.MstChar.Char dataFromCharCN = HERO.Net.Master.MasterDataManager.Master.m_char.GetDataFromCharCN(data.target_char_cn);
					text += $"{dataFromCharCN.char_cn}:{dataFromCharCN.char_name} 親密度{data.rank}";
				}
				AddListItem(text, delegate
				{
					StageSerifManager.Play(data);
				});
			}
		}
	}

	private void MenuStageNPCEntry()
	{
		// Walks team slots 1 to 5 and spawns one character into the first slot that has no sync
		// data, then stops.
		for (int i = 1; i <= 5; i++)
		{
			int syncID = 0;
			switch (i)
			{
			case 1:
				syncID = PhotonView_Character.CharacterSyncID_Leader;
				break;
			case 2:
				syncID = PhotonView_Character.CharacterSyncID_SideKick01;
				break;
			case 3:
				syncID = PhotonView_Character.CharacterSyncID_SideKick02;
				break;
			case 4:
				syncID = PhotonView_Character.CharacterSyncID_Npc01;
				break;
			// Slot 5 uses the ID right after the first NPC ID.
			default:
				syncID = PhotonView_Character.CharacterSyncID_Npc01 + 1;
				break;
			}
			// A slot that already has a character is skipped, so repeated taps fill slots in order
			// until all five are taken.
			if (PhotonView_Character.GetCharacterDataFromSyncID(syncID) != null)
			{
				continue;
			}
			int[] characterIds = new int[5]
			{
				100040100,
				100050500,
				100060400,
				100300300,
				100530500
			};
			// Picks one of the five character numbers at random and builds it at the user's rank.
			HERO.CharacterData characterData = new HERO.CharacterData(characterIds[UnityEngine.Random.Range(0, characterIds.Length)], HERO.Net.HERONetwork.UserData.Rank);
			SyncData_Character syncCharacter = new SyncData_Character(syncID, characterData);
			syncCharacter.PlayerName = characterData.Name;
			syncCharacter.Mode = 2;
			syncCharacter.Team = 1;
			syncCharacter.TeamIndex = i;
			// Registered before the entry event is sent, so the character can be looked up by its
			// sync ID.
			PhotonView_Character.CharacterList[syncCharacter.SyncID] = syncCharacter;
			string name = $"Player{syncCharacter.TeamIndex}";
			FieldPoint point = FieldManager.GetPoint(name);
			if (point != null)
			{
				// Without a field point named "Player" plus the team index, for example "Player3",
				// the character is registered but no entry event is sent.
				PhotonView_Stage.Send_StageEventCharacterEntry(syncCharacter.SyncID, point.Position, point.Rotation);
			}
			// Stops after the first empty slot whether or not the entry event was sent.
			break;
		}
	}

	private void MenuStageCharacterSelect(Action<SyncData_Character> m_didTap)
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuStage();
		});
		foreach (KeyValuePair<int, SyncData_Character> characterlist in PhotonView_Character.CharacterList)
		{
			SyncData_Character characterData = characterlist.Value;
			if (characterData.IsEnabled)
			{
				AddListItem(characterData.Name, delegate
				{
					m_didTap(characterData);
				});
			}
		}
	}

	private void MenuStagePassiveSkillSelect(Action<SyncData_PassiveSkill> m_didTap)
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuStage();
		});
		List<SyncData_PassiveSkill> list = new List<SyncData_PassiveSkill>();
		// Walks every SkillEffectType value and builds a test skill only for the listed cases; all
		// other values add nothing.
		foreach (SkillEffectType skillEffectType in Enum.GetValues(typeof(SkillEffectType)))
		{
			switch (skillEffectType)
			{
			case SkillEffectType.Floating:
			case SkillEffectType.Frozen:
			case SkillEffectType.Shock:
			case SkillEffectType.Sleep:
			case SkillEffectType.Blood:
			case SkillEffectType.Wei:
			case SkillEffectType.Mogi:
			case SkillEffectType.Cellophane:
			case SkillEffectType.StopMove:
			case SkillEffectType.Eraserhead:
			case SkillEffectType.StopAttack:
			{
				// Status effects share one setup: TargetType 3, ActivateType 20 and ActivateValue
				// 100.
				SyncData_PassiveSkill debuffSkill = new SyncData_PassiveSkill((int)skillEffectType, 0f, 3f, 0f);
				debuffSkill.TargetType = 3;
				debuffSkill.ActivateType = 20;
				debuffSkill.ActivateValue = 100f;
				debuffSkill.EffectPath = "Fx_debuff";
				debuffSkill.IconPath = "PassiveIcon_01";
				list.Add(debuffSkill);
				break;
			}
			case SkillEffectType.DotAcid:
			case SkillEffectType.DotBurning:
			{
				SyncData_PassiveSkill dotSkill = new SyncData_PassiveSkill((int)skillEffectType, 1f, 3f, 1f);
				dotSkill.TargetType = 3;
				dotSkill.ActivateType = 20;
				dotSkill.ActivateValue = 100f;
				dotSkill.EffectPath = "Fx_debuff";
				dotSkill.IconPath = "PassiveIcon_01";
				list.Add(dotSkill);
				break;
			}
			case SkillEffectType.BoostNormalDamage:
			case SkillEffectType.BoostDefNormal:
			{
				// Boosts use the two-argument constructor with 100 and ActivateType 0, the same
				// type the status view lists as active.
				SyncData_PassiveSkill boostSkill = new SyncData_PassiveSkill((int)skillEffectType, 100f);
				boostSkill.TargetType = 1;
				boostSkill.ActivateType = 0;
				boostSkill.ActivateValue = 0f;
				boostSkill.EffectPath = "Fx_debuff";
				boostSkill.IconPath = "PassiveIcon_01";
				list.Add(boostSkill);
				break;
			}
			}
		}
		foreach (SyncData_PassiveSkill item in list)
		{
			SyncData_PassiveSkill skillSync = item;
			AddListItem(skillSync.Name, delegate
			{
				m_didTap(skillSync);
			});
		}
	}

	public static IEnumerator KillAllEnemy(float waitTime)
	{
		// A wait of zero or less skips the delay and applies the change in the same frame the
		// coroutine starts.
		if (waitTime > 0f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		foreach (SyncData_Character characterData in PhotonView_Character.CharacterList.Values)
		{
			// Sets HP to 0 only for characters this client owns that are enabled and have Mode 1.
			if (characterData.IsOwner && characterData.IsEnabled && characterData.Mode == 1)
			{
				characterData.HP = 0;
			}
		}
	}

	private void MenuTop()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		// Passes the method group directly; the info popup needs no menu rebuild.
		AddListItem("アプリ情報", MenuApplicationInfo);
		AddListItem("Server切り替え", delegate
		{
			MenuServerSelect();
		});
		AddListItem("ユーザー削除", delegate
		{
			// Deletes the local save file and blanks the stored credential keys, resets both
			// follow markers to "First", then reboots.
			PopupManager.Create<PopupYN>("PopupYN").Init("ユーザーを削除しますか？", delegate
			{
				File.Delete(ClientDefine.PermanentDirectoryPath + "/00000001.dat");
				ObscuredPrefs.SetString("id", string.Empty);
				ObscuredPrefs.SetString("pass", string.Empty);
				ObscuredPrefs.SetString("GUID", string.Empty);
				ObscuredPrefs.SetString("PassWord", string.Empty);
				ObscuredPrefs.SetString("HERO2_Follow_Update", "First");
				ObscuredPrefs.SetString("HERO2_Follower_Update", "First");
				SceneLoader_Reboot.Load();
			}, delegate
			{
			});
			// Runs as soon as the popup is created, before the user answers it.
			MenuInit();
		});
		AddListItem("キャッシュクリア", delegate
		{
			PopupManager.Create<PopupYN>("PopupSystemErrorYN").Init("キャッシュをクリアしますか？\nアセットの再ダウンロードを行うため時間がかかります", delegate
			{
				// Deletes the master data and the local asset list, then reboots.
				MasterDataManager.SharedInstance.DebugDeleteAllMasterData();
				LocalSaveDataManager.SharedInstance.DeleteLocalAssetList();
				SceneLoader_Reboot.Load();
			}, delegate
			{
			});
			MenuInit();
		});
		AddListItem("Scene", delegate
		{
			MenuScene();
		});
		AddListItem("Tutorial", delegate
		{
			MenuTutorial();
		});
		AddListItem("GoToStage", delegate
		{
			MenuGoToStage();
		});
		AddListItem("API", delegate
		{
			MenuAPI();
		});
		AddListItem("キャラクター切り替え", delegate
		{
			MenuChacterSelect(delegate(string path)
			{
				// Changes the model path of the character at position 1 of main team 1; for
				// example path "A" becomes "Character/A.prefab". Nothing changes if that position
				// is empty.
				TeamData dataFromMain = HERONetwork.TeamInfo.GetDataFromMain(1);
				CharacterData characterDataFromPosition = dataFromMain.GetCharacterDataFromPosition(1);
				if (characterDataFromPosition != null)
				{
					characterDataFromPosition.UpdateModelAssetPath($"Character/{path}.prefab");
				}
				MenuInit();
			});
		});
		AddListItem("Log", delegate
		{
			string text = "*** LoadAssetList ***";
			AssetBundle[] allLoadedAssetBundles = AssetBundle.GetAllLoadedAssetBundles();
			foreach (AssetBundle assetBundle in allLoadedAssetBundles)
			{
				// Unnamed bundles are left out; a name with no known path is logged with "*** None
				// ***".
				if (!string.IsNullOrEmpty(assetBundle.name))
				{
					text += "\n";
					string pathFromName = AssetBundleManager.GetPathFromName(assetBundle.name);
					if (pathFromName == null)
					{
						text += $"{assetBundle.name}:*** None ***";
					}
					else
					{
						text += $"{assetBundle.name}:{pathFromName}";
					}
				}
			}
			UnityEngine.Debug.Log(text);
		});
		AddListItem("UnloadAllAssetBundles true", delegate
		{
			AssetBundleManager.UnloadAllAssetBundles(true);
		});
		AddListItem("UnloadAllAssetBundles false", delegate
		{
			AssetBundleManager.UnloadAllAssetBundles(false);
		});
		AddListItem("チュートリアル全スキップ", delegate
		{
			// Runs on this component, so the coroutine stops if this object is destroyed.
			StartCoroutine(TutorialAllSkip());
		});
		AddListItem("アセットダウンロード中ファイル", delegate
		{
			string[] loadingFiles = AssetBundleManager.GetLoadingFiles();
			PopupManager.Create<PopupOK>("PopupOK").Init(string.Join("\n", loadingFiles));
		});
		AddListItem("ACall Push通知 デバッグ (サスペンド5秒後にセット)", delegate
		{
			NotificationManager.SharedInstance.DebugPushACall();
		});
		AddListItem("アカウントセーブ", delegate
		{
			MenuUserSave();
		});
		AddListItem("アカウントロード", delegate
		{
			MenuUserLoad();
		});
		AddListItem("ストア誘導", delegate
		{
			string url = "market://details?id=com.example.hiroacast";
			Application.OpenURL(url);
		});
		AddListItem("解像度確認", delegate
		{
			// Shows the sizes kept in AppUtil next to the live Screen size.
			string text = $"original:({AppUtil.ScreenWidth}, {AppUtil.ScreenHeight}), current:{Screen.width}, {Screen.height}";
			PopupManager.Create<PopupOK>("PopupOK").Init(text);
		});
		AddListItem("非表示", delegate
		{
			// Removes the whole menu object, entries included.
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	private IEnumerator TutorialAllSkip(bool isLoad = false)
	{
		foreach (object value in Enum.GetValues(typeof(Tutorial)))
		{
			// Waits for each tutorial's save to finish before starting the next, so only one
			// request runs at a time.
			yield return StartCoroutine(ReqTutorialSave((Tutorial)value));
		}
		// With isLoad the popup returns to the title scene once dismissed; the default only
		// reports completion.
		if (isLoad)
		{
			PopupManager.Create<PopupOK>("PopupOK").Init("チュートリアルスキップが完了しました。\nタイトルに戻ります。", delegate
			{
				SceneLoader_Title.Load();
			});
		}
		else
		{
			PopupManager.Create<PopupOK>("PopupOK").Init("チュートリアルスキップが完了しました。");
		}
	}

	private void MenuApplicationInfo()
	{
		string text = string.Empty;
		text += $"●ServerURL\n・{NetworkManager.CurrentServerURL}";
		text += "\n";
		text += $"●AssetBundleURL\n・{NetworkManager.CurrentAssetURL}";
		text += "\n";
		text += $"●ServerTime\n・{NetworkManager.ServerTime}";
		text += "\n";
		text += $"●ClientVersion\n・{ClientDefine.ClientVersion}";
		text += "\n";
		// Reports whether NeverSleepManager is enabled; otherwise the device's own sleep setting
		// applies.
		text += $"●Sleep Setting \n・{(NeverSleepManager.SharedInstance.IsEnabled ? "Never Sleep" : "System Setting")}";
		text += "\n";
		PopupManager.Create<PopupOK>("PopupSystemLog").Init(text);
	}

	private void MenuUserSave()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		for (int i = 1; i <= 7; i++)
		{
			// The copy is needed because a for loop shares one variable across iterations; without
			// it every entry would see the final value.
			int index = i;
			string savedName = ObscuredPrefs.GetString($"Name_{index}");
			// A stored name is shown in parentheses after the slot number.
			if (savedName != string.Empty)
			{
				savedName = "(" + savedName + ")";
			}
			string text = $"Slot{index}  {savedName}";
			AddListItem(text, delegate
			{
				string key = "GUID_" + index;
				string key2 = "PassWord_" + index;
				// Copies the current GUID and password into this slot's numbered keys, overwriting
				// whatever the slot held.
				ObscuredPrefs.SetString(key, ObscuredPrefs.GetString("GUID"));
				ObscuredPrefs.SetString(key2, ObscuredPrefs.GetString("PassWord"));
				// The name key is written only when a user name exists, so a slot can keep an
				// older name.
				if (HERONetwork.UserData.Name != null)
				{
					string key3 = "Name_" + index;
					ObscuredPrefs.SetString(key3, HERONetwork.UserData.Name);
				}
			});
		}
	}

	private void MenuUserLoad()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		for (int i = 1; i <= 7; i++)
		{
			int index = i;
			string savedName = ObscuredPrefs.GetString($"Name_{index}");
			if (savedName != string.Empty)
			{
				savedName = "(" + savedName + ")";
			}
			string text = $"Slot{index}  {savedName}";
			AddListItem(text, delegate
			{
				string key = "GUID_" + index;
				string key2 = "PassWord_" + index;
				// Copies the slot back into the active keys, then reboots so the app starts with
				// that account.
				ObscuredPrefs.SetString("GUID", ObscuredPrefs.GetString(key));
				ObscuredPrefs.SetString("PassWord", ObscuredPrefs.GetString(key2));
				SceneLoader_Reboot.Load();
			});
		}
	}

	private void MenuServerSelect()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		AddListItem("初期設定に戻す", delegate
		{
			// Blanking ServerURL and rebooting clears any server chosen below.
			ObscuredPrefs.SetString("ServerURL", string.Empty);
			SceneLoader_Reboot.Load();
		});
		var array = new[]
		{
			new { clientVersion = 0, name = "now", url = "http://hero2-lb.example/hero2" },
			new { clientVersion = 1, name = "dev1", url = "https://hero2-dev01.example/sp/hero2" },
			new { clientVersion = 1, name = "dev2", url = "https://hero2-dev02.example/sp/hero2" },
			new { clientVersion = 1, name = "dev3", url = "https://hero2-dev03.example/sp/hero2" },
			new { clientVersion = 1, name = "staging", url = "https://hero2-staging.example/sp/hero2" },
			new { clientVersion = 0, name = "loc", url = "http://172.31.9.171/hero2" },
			new { clientVersion = 0, name = "vagrant", url = "http://192.168.33.20/hero2" }
		};
		foreach (var info in array)
		{
			// Only servers whose clientVersion equals ClientDefine.ClientVersion are listed;
			// picking one stores its URL and reboots.
			if (info.clientVersion == ClientDefine.ClientVersion)
			{
				AddListItem(info.name, delegate
				{
					ObscuredPrefs.SetString("ServerURL", info.url);
					SceneLoader_Reboot.Load();
				});
			}
		}
	}

	private IEnumerator ReqTutorialSave(Tutorial tutorial)
	{
		// Tutorials already cleared send no request and end the coroutine at once.
		if (TutorialManager.IsClear(tutorial))
		{
			yield break;
		}
		HERO.Net.ReqTutorialSave req = new HERO.Net.ReqTutorialSave();
		req.tutorial_no = (int)tutorial;
		req.OnFinishEvent += delegate(bool error)
		{
		};
		NetworkManager.ConnectBy(req);
		// Polls each frame until NetworkManager reports no request running, which is how
		// TutorialAllSkip orders the saves.
		while (NetworkManager.IsExec)
		{
			yield return null;
		}
	}

	private void MenuTutorial()
	{
		InitListItem();
		AddListItem("Back", delegate
		{
			MenuInit();
		});
		// One entry per Tutorial value, labelled with its enum name.
		foreach (Tutorial item in Enum.GetValues(typeof(Tutorial)))
		{
			Tutorial tutorial = item;
			AddListItem(tutorial.ToString(), delegate
			{
				// Starts the tutorial with no completion callback.
				TutorialManager.Play(tutorial, null);
				MenuInit();
			});
		}
	}
}
