/*
 * Runs a multiplayer battle stage. Start builds sixteen ring cameras and starts the stage. It then
 * launches a coroutine that may add an NPC guest, waits for finish or game over, and loads the
 * next scene. Each LateUpdate while connected updates all characters and the battle UI, pushes
 * room, stage, player and character sync data, and turns the player, target and zoom virtual
 * cameras on or off. Losing focus, pausing or quitting marks the local player as leaving and
 * disconnects, and an unplanned disconnect switches play to offline mode. Static properties reach
 * the single instance set in Awake and fall back to defaults when none exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using HERO;
using HERO.Net;
using Cinemachine;
using System.Collections;
using UnityEngine.AI;

public class StageScene : UIBase
{
	/// <summary>
	/// Selects which characters the target-group camera frames; Max has no entry in the builder
	/// table, so choosing it leaves the group's targets as they were.
	/// </summary>
	public enum StageCameraMode
	{
		PlayerAndTargetEnemy,
		AllAlliesAndPlayerTargetEnemy,
		AllCharacters,
		Max
	}
	#region Singleton
	/// <summary>
	/// Set in Awake; every static accessor below checks it for null and returns a default or does
	/// nothing when it is missing.
	/// </summary>
	public static StageScene m_instance;
	#endregion

	public CinemachineVirtualCamera m_cmPlayerCamera;
	public CinemachineVirtualCamera m_cmTargetCamera;
	public CinemachineTargetGroup m_cmTargetGroup;
	public CinemachineVirtualCamera m_cmEventCamera;
	public CinemachineTargetGroup m_cmEventGroup;

	[SerializeField]
	StageCameraMode _putAlliesInCamera;

	/// <summary>
	/// Maps each camera mode to a static builder of target-group entries; UpdateCamera_Target calls
	/// the builder for the current mode and copies its list into the group.
	/// </summary>
	readonly Dictionary<StageCameraMode, Func<List<CinemachineTargetGroup.Target>>> getCameraTargetListfunc =
		new Dictionary<StageCameraMode, Func<List<CinemachineTargetGroup.Target>>>()
	{
		{ StageCameraMode.PlayerAndTargetEnemy, GetCameraTargetList_PlayerAndTargetEnemy },
		{ StageCameraMode.AllAlliesAndPlayerTargetEnemy, GetCameraTargetList_AllAlliesAndPlayerTargetEnemy },
		{ StageCameraMode.AllCharacters, GetCameraTargetList_AllCharacters },
	};

	/// <summary>
	/// With no instance, reads return PlayerAndTargetEnemy and writes are dropped.
	/// </summary>
	public static StageCameraMode PutAlliesInCamera
	{
		get
		{
			if (m_instance == null)
			{
				return StageCameraMode.PlayerAndTargetEnemy;
			}
			return m_instance._putAlliesInCamera;
		}
		set
		{
			if (m_instance == null)
			{
				return;
			}
			m_instance._putAlliesInCamera = value;
		}
	}

	private float m_updateEventCameraDelay = 0.0f;
	/// <summary>
	/// Parent of the sixteen cameras made in Start; deactivating it in LateUpdate disables all of
	/// them at once.
	/// </summary>
	private GameObject m_cameraRoot;
	private List<CinemachineVirtualCamera> m_cameraList;
	/// <summary>
	/// Null with no instance, and also until Start has built the list.
	/// </summary>
	public static List<CinemachineVirtualCamera> CameraList
	{
		get { return m_instance == null ? null : m_instance.m_cameraList; }
	}

	/// <summary>
	/// Spreads the cameras evenly on a 40-unit ring around cameraPosition, each one step of 360 /
	/// Count degrees further round, then lifts each by 3 units.
	/// </summary>
	public static void UpdateCameraList(Vector3 cameraPosition)
	{
		if (CameraList == null)
		{
			return;
		}

		for (int i = 0, max = CameraList.Count; i < max; ++i)
		{
			Matrix4x4 matrix = default(Matrix4x4);
			// Rotation about the Y axis only; with 16 cameras, i = 4 gives 90 degrees and turns
			// the forward offset (0, 0, 40) into (40, 0, 0).
			matrix.SetTRS
				(
					Vector3.zero,
					Quaternion.Euler(0.0f, 360.0f * i / max, 0.0f),
					Vector3.one
				);

			var moveVec = matrix.MultiplyVector(new Vector3(0.0f, 0.0f, 40.0f));

			var pos = cameraPosition + moveVec;

			// If the NavMesh ray from the centre toward the ring point stops early, using the area
			// mask given, the camera is pulled back to where it stopped.
			if (NavMesh.Raycast(cameraPosition, pos, out var hitInfo, 1 << 10))
			{
				pos = hitInfo.position;
			}

			CameraList[i].transform.position = pos + new Vector3(0.0f, 3.0f, 0.0f);
		}
	}

	private bool m_isCameraZoom = false;
	/// <summary>
	/// Minimum time in seconds the zoom stays on; UpdateCamera_Zoom counts it down.
	/// </summary>
	private float m_cameraZoomTime = 0.0f;
	public static bool IsCameraZoom
	{
		get { return m_instance == null ? false : m_instance.m_isCameraZoom; }
		// Any assignment, true or false, restarts the 3-second window. Turning zoom off from
		// UpdateCamera_Zoom therefore leaves the timer full for the next time zoom is turned on.
		set
		{
			if (m_instance == null)
			{
				return;
			}
			m_instance.m_isCameraZoom = value;
			m_instance.m_cameraZoomTime = 3.0f;
		}
	}

	void OnApplicationFocus(bool focus)
	{
		// Losing focus, pausing and quitting all lead to ChangeOfflineMode; regaining focus and
		// resuming do nothing.
		if (focus)
		{
			return;
		}
		this.ChangeOfflineMode();
	}

	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			return;
		}
		this.ChangeOfflineMode();
	}

	void OnApplicationQuit()
	{
		this.ChangeOfflineMode();
	}

	/// <summary>
	/// Acts only while online and connected. The local player's data is sent with IsLeaving set
	/// before Disconnect, so the other clients receive the departure while the connection still
	/// exists.
	/// </summary>
	private void ChangeOfflineMode()
	{
		if (PhotonNetwork.offlineMode)
		{
			return;
		}

		if (!PhotonNetwork.connected)
		{
			return;
		}

		if (PhotonView_Player.OwnerPlayerData != null)
		{
			PhotonView_Player.OwnerPlayerData.IsLeaving = true;
			PhotonView_Player.Send_PlayerData
				(
					PhotonView_Player.OwnerPlayerData.SyncID,
					PhotonView_Player.OwnerPlayerData.ToDictionary(false)
				);
		}
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Ignores a disconnect after the stage finished, after game over, or while already offline;
	/// otherwise the stage carries on locally. Start also calls it when there is no connection at
	/// launch.
	/// </summary>
	void OnDisconnectedFromPhoton()
	{
		if (StageManager.IsFinish)
		{
			return;
		}

		if (StageManager.IsGameOver)
		{
			return;
		}


		if (PhotonNetwork.offlineMode)
		{
			return;
		}
		// In offline mode JoinRandomRoom gives a local room, so code that reads the room keeps
		// working.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.JoinRandomRoom();

		// Every other enabled player is marked as leaving; the local player is skipped.
		foreach(var player in PhotonView_Player.PlayerList.Values)
		{
			if (!player.IsEnabled)
			{
				continue;
			}

			if(player == PhotonView_Player.OwnerPlayerData)
			{
				continue;
			}

			player.IsLeaving = true;
		}

		// The popup time scale stays at 0 while the notice is open, and the OK callback sets it
		// back to 1.
		StageTimeScaleManager.PopupTimeScale = 0.0f;
		var popup = PopupManager.Create<PopupOK>("PopupSystemErrorOK");
		popup.Init(Localization.Get("ChangeOfflineMode"), () =>
		{
			StageTimeScaleManager.PopupTimeScale = 1.0f;
		});
	}

	#region MonoBehaviour main

	void Awake()
	{
		StageScene.m_instance = this;
	}

	void LateUpdate()
	{
		if (!PhotonNetwork.connected)
		{
			return;
		}

		// UpdateBattle runs before the four SyncData calls, so the room values it writes this
		// frame are in place when they run.
		this.UpdateBattle();

		PhotonView_Room.SyncData();
		PhotonView_Stage.SyncData();
		PhotonView_Player.SyncData();
		PhotonView_Character.SyncData();

		if(PhotonView_Character.PlayerCharacter == null)
		{
			return;
		}

		// Each virtual camera is active only while its update method returns true. camera_root is
		// switched off here, hiding the sixteen ring cameras whenever the player character is
		// enabled.
		if (PhotonView_Character.PlayerCharacter.IsEnabled)
		{
			m_cmPlayerCamera.gameObject.SetActive(this.UpdateCamera_Player());
			m_cmTargetCamera.gameObject.SetActive(this.UpdateCamera_Target());
			m_cmEventCamera.gameObject.SetActive(this.UpdateCamera_Zoom());
			m_cameraRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Runs as a coroutine for the whole stage, from setup to loading the next scene.
	/// </summary>
	IEnumerator Start()
	{
		if (!PhotonNetwork.connected)
		{
			OnDisconnectedFromPhoton();
		}

		this.gameObject.AddComponent<StageLog>();

		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Stage>();
		// Without a stage loader the coroutine ends here, before the cameras are built or the
		// stage is played.
		if (loader == null)
		{
			yield break;
		}
		int questType = loader.GetInt("QuestType");
		int questCN = loader.GetInt("QuestCN");
		StageLog.Acall = loader.GetInt("Acall");

		m_cameraRoot = new GameObject("camera_root");
		m_cameraRoot.transform.SetParent(transform, false);
		m_cameraList = new List<CinemachineVirtualCamera>();
		// Sixteen copies of the event camera, parented under camera_root, form the list that
		// UpdateCameraList arranges in a ring.
		for (int i = 0; i < 16; ++i)
		{
			var obj = GameObject.Instantiate(m_cmEventCamera.gameObject);
			obj.SetActive(true);
			obj.transform.SetParent(m_cameraRoot.transform, false);

			var component = obj.GetComponent<CinemachineVirtualCamera>();
			m_cameraList.Add(component);
		}

		yield return null;

		StageManager.Play(gameObject, loader.GetString("StageText"));

		// Online stages start IERelief, which may add a preset NPC; offline stages start
		// IEAssemble, which builds the guest from the cached Acall answer.
		if (!PhotonNetwork.offlineMode)
		{
			StartCoroutine("IERelief");
		}
		else
		{
			StartCoroutine("IEAssemble");
		}

		// Polls once per frame; the only exits are finish and game over.
		while (true)
		{
			if (StageManager.IsFinish)
			{
				break;
			}
			if (StageManager.IsGameOver)
			{
				break;
			}
			yield return null;
		}

		StageConfigScreen.Close();
		PopupStrategyChange.Close();
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}

		// The tutorial flag takes precedence over a clear, and a clear over game over. The final
		// else is reached only when the stage finished without a clear and without game over, and
		// returns to town.
		if (loader.GetBool("IsTutorial"))
		{
			TutorialManager.SetFlag("StageFinish", true);
		}
		else if (StageManager.IsClear)
		{
			// Time is frozen before the result scene loads; the third argument is 1 for a clear
			// and 0 for game over.
			Time.timeScale = 0.0f;
			SceneLoader_Result.Load(questType, questCN, 1);
		}
		else if (StageManager.IsGameOver)
		{
			// Waits for the lose event. If the game-over tutorial is not yet cleared, it then
			// waits until the tutorial's callback clears bWait.
			yield return StageEventManager.PlayLose();

			if(!TutorialManager.IsClear(Tutorial.GameOver))
			{
				bool bWait = true;
				TutorialManager.Play
					(
						Tutorial.GameOver,
						() =>
						{
							bWait = false;
						}
					);
				while (bWait)
				{
					yield return null;
				}
			}

			Time.timeScale = 0.0f;
			SceneLoader_Result.Load(questType, questCN, 0);
		}
		else
		{
			Time.timeScale = 0.0f;
			SceneLoader_Town.Load();
		}
	}
	#region NPC Entry
	/// <summary>
	/// Returns false when the room has no "S3" property. A value of exactly 0x3E admits any
	/// character; otherwise the bit at the character's Attr must be set. For example, Attr 3 tests
	/// mask 8, so a value of 12 passes and 6 fails.
	/// </summary>
	private bool IsEntryRoomAttribute(RoomInfo room, HERO.CharacterData characterData)
	{
		if (!room.CustomProperties.ContainsKey("S3"))
		{
			return false;
		}

		int value = (int)room.CustomProperties["S3"];

		if(value == 0x3E)
		{
			return true;
		}

		if((value & (1 << characterData.Attr)) == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// After 60 seconds it waits frame by frame until a room with properties exists, NPC entry is
	/// allowed and this client is master client, ending early on finish or game over. It then adds
	/// at most one NPC guest in team 1, slot 5.
	/// </summary>
	IEnumerator IERelief()
	{

		float wait_time = 60.0f;
		yield return new WaitForSeconds(wait_time);

		while (true)
		{
			if (StageManager.IsFinish)
			{
				yield break;
			}

			if (StageManager.IsGameOver)
			{
				yield break;
			}

			if (PhotonNetwork.room == null)
			{
				yield return null;
				continue;
			}

			if (PhotonNetwork.room.CustomProperties == null)
			{
				yield return null;
				continue;
			}

			if (!StageManager.IsEntryNPC)
			{
				yield return null;
				continue;
			}

			if (PhotonNetwork.isMasterClient)
			{
				break;
			}

			yield return null;
		}

		// OnDisconnectedFromPhoton may have switched to offline mode during the wait.
		if (PhotonNetwork.offlineMode)
		{
			yield break;
		}

		// The "P5" room property is written with "NPC01" below; any non-empty value stops here, so
		// the NPC is added only once per room.
		string key = string.Concat("P", 5);
		if (PhotonNetwork.room.CustomProperties.ContainsKey(key))
		{
			if (!string.IsNullOrEmpty((string)PhotonNetwork.room.CustomProperties[key]))
			{
				yield break;
			}
		}

		// Also stops if a character already exists under the NPC sync ID.
		int syncID = PhotonView_Character.CharacterSyncID_Npc01;
		var characterSync = PhotonView_Character.GetCharacterDataFromSyncID(syncID);
		if (characterSync != null)
		{
			yield break;
		}

		int[] character_cn_list = new[]
		{
			100040100,
			100050200,
			100060400,
			100300300,
			100530500
		};

		List<HERO.CharacterData> character_data_list = new List<HERO.CharacterData>();

		// Candidates are built at the user's rank and kept only if the room's attribute filter
		// admits them.
		foreach(var cn in character_cn_list)
		{
			var characterData = new HERO.CharacterData(cn, HERONetwork.UserData.Rank);
			if (!this.IsEntryRoomAttribute(PhotonNetwork.room, characterData))
			{
				continue;
			}

			character_data_list.Add(characterData);
		}

		if(character_data_list.Count > 0)
		{
			// With int bounds Random.Range excludes the upper bound, so the index runs from 0 to
			// Count - 1.
			HERO.CharacterData characterData = character_data_list[UnityEngine.Random.Range(0, character_data_list.Count)];
			characterSync = new SyncData_Character(syncID, characterData);
			characterSync.PlayerName = characterData.Name;
			characterSync.Mode = (int)SyncData_Character.BattleMode.Guest;
			characterSync.Team = 1;
			characterSync.TeamIndex = 5;
			characterSync.IsEntryWait = true;
			// TeamIndex 5 gives the spawn point name "Player5".
			var pointName = string.Format("Player{0}", characterSync.TeamIndex);
			var fieldPoint = FieldManager.GetPoint(pointName);
			// The character is registered locally and broadcast, with its entry event, only when
			// that point exists; the room property is written either way.
			if (fieldPoint != null)
			{
				characterSync.Position = fieldPoint.Position;
				characterSync.Rotation = fieldPoint.Rotation;

				PhotonView_Character.CharacterList[characterSync.SyncID] = characterSync;
				PhotonView_Character.Send_CharacterData(characterSync.SyncID, characterSync.ToDictionary());
				PhotonView_Stage.Send_StageEventCharacterEntry(characterSync.SyncID, fieldPoint.Position, fieldPoint.Rotation);
			}

			PhotonNetwork.room.SetCustomProperties(
				new ExitGames.Client.Photon.Hashtable()
				{
					{key,"NPC01" },
				});
		}
	}

	/// <summary>
	/// Offline counterpart of IERelief. It waits a random 10 to 60 seconds, then polls the same way
	/// but ends at once if the NPC sync ID is already in use. The guest keeps the cached user's ID,
	/// name and attribute and is placed at Player5; no room property is set.
	/// </summary>
	IEnumerator IEAssemble()
	{

		float wait_time = UnityEngine.Random.Range(10.0f, 60.0f);
		yield return new WaitForSeconds(wait_time);

		int syncID;
		while (true)
		{
			if (StageManager.IsFinish)
			{
				yield break;
			}
			if (StageManager.IsGameOver)
			{
				yield break;
			}

			syncID = PhotonView_Character.CharacterSyncID_Npc01;
			if (PhotonView_Character.GetCharacterDataFromSyncID(syncID) != null)
			{
				yield break;
			}

			if (!StageManager.IsEntryNPC)
			{
				yield return null;
				continue;
			}

			if (PhotonNetwork.isMasterClient)
			{
				break;
			}

			yield return null;
		}

		// Without a cached answer, or an answer entry inside it, no guest is added.
		ResDAcallAnswer acallList = NetworkManager.RecentResponseCache.d_acall_answer;
		if (acallList == null)
		{
			yield break;
		}

		ResDAcallAnswer.AcallAnswer acallData = acallList.AcallAnswers;
		if (acallData == null)
		{
			yield break;
		}
		var characterData = new HERO.CharacterData(acallData);
		var characterSync = new SyncData_Character(syncID, characterData);
		characterSync.UserID = acallData.user_id;
		characterSync.PlayerName = acallData.name;
		characterSync.Mode = (int)SyncData_Character.BattleMode.Guest;
		characterSync.Team = 1;
		characterSync.TeamIndex = 5;
		characterSync.IsEntryWait = true;
		characterSync.Attr = acallData.attr;
		var pointName = string.Format("Player{0}", characterSync.TeamIndex);
		var fieldPoint = FieldManager.GetPoint(pointName);
		if (fieldPoint != null)
		{
			characterSync.Position = fieldPoint.Position;
			characterSync.Rotation = fieldPoint.Rotation;

			PhotonView_Character.CharacterList[characterSync.SyncID] = characterSync;
			PhotonView_Character.Send_CharacterData(characterSync.SyncID, characterSync.ToDictionary());
			PhotonView_Stage.Send_StageEventCharacterEntry(characterSync.SyncID, fieldPoint.Position, fieldPoint.Rotation);
		}
	}

	#endregion
	#region CharacterSync
	private void UpdateBattle()
	{
		// Skipped outside battle and while a stage event plays.
		if (!StageManager.IsDuringBattle)
		{
			return;
		}

		if (StageEventManager.IsPlaying)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		int enemyCount = 0;
		float plusUltraTime = 0.0f;
		foreach (var characterSync in PhotonView_Character.CharacterList.Values)
		{
			if (!characterSync.IsEnabled)
			{
				continue;
			}
			// Characters waiting to enter are not updated. One owned by this client stops waiting
			// when its owner's player data is gone or leaving, so it is updated from the next
			// frame.
			if (characterSync.IsEntryWait)
			{
				if (characterSync.IsOwner)
				{
					var player = PhotonView_Player.GetPlayerDataFromID(characterSync.OwnerID);
					if (player == null)
					{
						characterSync.IsEntryWait = false;
					}
					else if (player.IsLeaving)
					{
						characterSync.IsEntryWait = false;
					}
				}
				continue;
			}
			if (characterSync.StageCharacter == null)
			{
				continue;
			}
			characterSync.StageCharacter.UpdateCharacter(deltaTime);

			// The enemy count covers only living characters in Remote mode.
			if (characterSync.HP > 0 && characterSync.Mode == (int)SyncData_Character.BattleMode.Remote)
			{
				++enemyCount;
			}
			// The chain time is the largest PlusUltra among characters in Plus Ultra; for example
			// 2.5 and 4.0 give 4.0 and IsPlusUltra true, and none gives 0 and false.
			if (characterSync.IsDuringPlusUltra)
			{
				plusUltraTime = Mathf.Max(plusUltraTime, characterSync.PlusUltra);
			}
		}

		PhotonView_Room.RoomData.PlusUltraChainTime = plusUltraTime;
		PhotonView_Room.RoomData.IsPlusUltra = (plusUltraTime > 0.0f);

		StageInfo.UpdatePlusUltra();
		StageInfo.SetWaveInfo(StageManager.WaveNow, StageManager.WaveMax);
		StageInfo.SetEnemyInfo(enemyCount);

		// Runs once per frame, after every character has been updated.
		ActionController.Reset();
	}
	#endregion
	#region CameraTransform
	/// <summary>
	/// Returns false, which turns the camera off, when the player, its stage character or its
	/// controller is missing. Otherwise the camera follows and looks at the character's LookAt
	/// transform.
	/// </summary>
	private bool UpdateCamera_Player()
	{
		SyncData_Character player = PhotonView_Character.PlayerCharacter;
		if (player == null)
		{
			return false;
		}
		StageCharacter stageCharacter = player.StageCharacter;
		if (stageCharacter == null)
		{
			return false;
		}
		CharacterController controller = stageCharacter.CharacterController;
		if (controller == null)
		{
			return false;
		}

		m_cmPlayerCamera.LookAt = stageCharacter.LookAt;
		m_cmPlayerCamera.Follow = stageCharacter.LookAt;

		return true;
	}

	/// <summary>
	/// Off during wave moves or when there is no current wave. The target camera keeps a fixed
	/// 20-degree pitch and no roll, and takes only the yaw of the wave's camera rotation.
	/// </summary>
	private bool UpdateCamera_Target()
	{
		if (StageManager.IsDuringWaveMove)
		{
			return false;
		}
		
		if (FieldManager.CurrentWave == null)
		{
			return false;
		}

		m_cmTargetCamera.transform.rotation = Quaternion.Euler(20.0f, FieldManager.CurrentWave.CameraRotation.eulerAngles.y, 0.0f);

		// A mode without a builder keeps the previous targets, but the camera stays active.
		if (getCameraTargetListfunc.ContainsKey(_putAlliesInCamera))
		{
			var list = getCameraTargetListfunc[_putAlliesInCamera]();
			m_cmTargetGroup.m_Targets = list.ToArray();
		}

		return true;
	}

	/// <summary>
	/// Each framed character adds two entries, its top and bottom look-at points, both with weight
	/// 1 and the controller's radius. The enemy is added only when the player has a target with a
	/// controller.
	/// </summary>
	private static List<CinemachineTargetGroup.Target> GetCameraTargetList_PlayerAndTargetEnemy()
	{
		var list = new List<CinemachineTargetGroup.Target>();

		SyncData_Character player = PhotonView_Character.PlayerCharacter;
		if (player != null && player.CharacterController != null)
		{
			list.Add(new CinemachineTargetGroup.Target()
			{
				target = player.CharacterController.LookAtTop,
				radius = player.CharacterController.Radius,
				weight = 1.0f,
			});
			list.Add(new CinemachineTargetGroup.Target()
			{
				target = player.CharacterController.LookAtBottom,
				radius = player.CharacterController.Radius,
				weight = 1.0f,
			});

			StageCharacter stageCharacter = player.StageCharacter;
			if (stageCharacter != null)
			{
				SyncData_Character target = stageCharacter.TargetCharacterSync;
				if (target != null && target.CharacterController != null)
				{
					list.Add(new CinemachineTargetGroup.Target()
					{
						target = target.CharacterController.LookAtTop,
						radius = target.CharacterController.Radius,
						weight = 1.0f,
					});
					list.Add(new CinemachineTargetGroup.Target()
					{
						target = target.CharacterController.LookAtBottom,
						radius = target.CharacterController.Radius,
						weight = 1.0f,
					});
				}
			}
		}
		return list;
	}
	/// <summary>
	/// Adds every non-enemy character with a controller, then the player's current target; three
	/// allies and one target give eight entries.
	/// </summary>
	private static List<CinemachineTargetGroup.Target> GetCameraTargetList_AllAlliesAndPlayerTargetEnemy()
	{
		var list = new List<CinemachineTargetGroup.Target>();
		foreach (var pair in PhotonView_Character.CharacterList)
		{
			var character = pair.Value;
			if (character == null)
			{
				continue;
			}
			if (character.CharacterController == null)
			{
				continue;
			}
			if (character.IsEnemy)
			{
				continue;
			}

			list.Add(new CinemachineTargetGroup.Target()
			{
				target = character.CharacterController.LookAtTop,
				radius = character.CharacterController.Radius,
				weight = 1.0f,
			});
			list.Add(new CinemachineTargetGroup.Target()
			{
				target = character.CharacterController.LookAtBottom,
				radius = character.CharacterController.Radius,
				weight = 1.0f,
			});
		}

		SyncData_Character player = PhotonView_Character.PlayerCharacter;
		if (player != null)
		{
			StageCharacter stageCharacter = player.StageCharacter;
			if (stageCharacter != null)
			{
				SyncData_Character target = stageCharacter.TargetCharacterSync;
				if (target != null)
				{
					if (target.CharacterController != null)
					{
						list.Add(new CinemachineTargetGroup.Target()
						{
							target = target.CharacterController.LookAtTop,
							radius = target.CharacterController.Radius,
							weight = 1.0f,
						});
						list.Add(new CinemachineTargetGroup.Target()
						{
							target = target.CharacterController.LookAtBottom,
							radius = target.CharacterController.Radius,
							weight = 1.0f,
						});
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Adds every character with a controller, enemies included.
	/// </summary>
	private static List<CinemachineTargetGroup.Target> GetCameraTargetList_AllCharacters()
	{
		var list = new List<CinemachineTargetGroup.Target>();
		foreach (var pair in PhotonView_Character.CharacterList)
		{
			var character = pair.Value;
			if (character == null)
			{
				continue;
			}
			if (character.CharacterController == null)
			{
				continue;
			}

			list.Add(new CinemachineTargetGroup.Target()
			{
				target = character.CharacterController.LookAtTop,
				radius = character.CharacterController.Radius,
				weight = 1.0f,
			});
			list.Add(new CinemachineTargetGroup.Target()
			{
				target = character.CharacterController.LookAtBottom,
				radius = character.CharacterController.Radius,
				weight = 1.0f,
			});
		}
		return list;
	}

	/// <summary>
	/// Zoom needs the flag on, a player and its target both with stage characters, no wave move and
	/// a current wave; any failure turns the event camera off. Unlike the target camera, it copies
	/// the full wave camera rotation.
	/// </summary>
	private bool UpdateCamera_Zoom()
	{
		if (!IsCameraZoom)
		{
			return false;
		}

		SyncData_Character player = PhotonView_Character.PlayerCharacter;
		if (player == null)
		{
			return false;
		}
		StageCharacter playerStageCharacter = player.StageCharacter;
		if (playerStageCharacter == null)
		{
			return false;
		}

		SyncData_Character target = playerStageCharacter.TargetCharacterSync;
		if (target == null)
		{
			return false;
		}
		StageCharacter targetStageCharacter = target.StageCharacter;
		if (targetStageCharacter == null)
		{
			return false;
		}

		if (StageManager.IsDuringWaveMove)
		{
			return false;
		}

		if (FieldManager.CurrentWave == null)
		{
			return false;
		}

		m_cmEventCamera.transform.rotation = FieldManager.CurrentWave.CameraRotation;

		// The zoom holds for the first 3 seconds after IsCameraZoom is set. After that it lasts
		// only while the player is attacking, and it ends by clearing the flag.
		if (m_cameraZoomTime > 0.0f)
		{
			m_cameraZoomTime -= Time.deltaTime;
		}
		else
		{
			if (!playerStageCharacter.IsDuringAttack)
			{
				IsCameraZoom = false;
				return false;
			}
		}

		// Although a target is required, the event group frames only the player's top and bottom
		// points.
		var list = new List<CinemachineTargetGroup.Target>();
		list.Add(new CinemachineTargetGroup.Target()
		{
			target = player.CharacterController.LookAtTop,
			radius = player.CharacterController.Radius,
			weight = 1.0f,
		});
		list.Add(new CinemachineTargetGroup.Target()
		{
			target = player.CharacterController.LookAtBottom,
			radius = player.CharacterController.Radius,
			weight = 1.0f,
		});
		m_cmEventGroup.m_Targets = list.ToArray();

		return true;
	}

	private bool UpdateCamera_Event()
	{
		return false;
	}
	#endregion
	#endregion
}
