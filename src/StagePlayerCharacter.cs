/*
 * Drives a stage HUD that shows up to three party characters. Slot 1 is the controlled character
 * and slots 2 and 3 are reserves. A static instance set in Awake receives the static calls (Init,
 * GetCharacterSyncFromIndex, ChangeCharacter), so those calls do nothing until Awake has run. A
 * slot-to-team-position map decides which synced character appears in which slot. A swap exchanges
 * map entries, destroys and rebuilds the status items and special-move buttons, and sets
 * PhotonView_Character.PlayerCharacter to slot 1's character. Init must run once before Update and
 * OnEnable do any work, because both check the init flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HERO;
using System.Linq;
using Object = UnityEngine.Object;
using CodeStage.AntiCheat.ObscuredTypes;

public class StagePlayerCharacter : UIBase
{
	/// <summary>
	/// Holds the first instance to wake; later instances leave it unchanged.
	/// </summary>
	private static StagePlayerCharacter m_instance;
	private bool m_bInit;
	/// <summary>
	/// Maps each HUD slot (1 to 3) to the team position whose synced data it shows. _Init starts it
	/// as the identity, and swaps only exchange values, so the keys stay 1, 2 and 3.
	/// </summary>
	private Dictionary<int, int> m_characterSyncIDList = new Dictionary<int, int>();

	/// <summary>
	/// Snapshot of a RectTransform's anchored position, pivot and scale, restored before the view
	/// is rebuilt.
	/// </summary>
	class RectTransformSaveData{
		private Vector2 m_anchoredPosition;
		private Vector2 m_pivot;
		private Vector3 m_localScale;
		private RectTransform m_rectTransform;
		
		public RectTransformSaveData(RectTransform rectTransform) {
			m_rectTransform = rectTransform; 
			m_anchoredPosition = rectTransform.anchoredPosition;
			m_pivot = rectTransform.pivot;
			m_localScale = rectTransform.localScale;
		}
		
		public void RectTransformLoadData() {
			// Skips the restore when the saved RectTransform is missing or destroyed (Unity null).
			if(m_rectTransform == null)
				return;
			
			m_rectTransform.anchoredPosition = m_anchoredPosition;
			m_rectTransform.pivot = m_pivot;
			m_rectTransform.localScale = m_localScale;
		}
	}
	/// <summary>
	/// Filled in _Init with the three character roots; UpdateView restores all of them before
	/// rebuilding.
	/// </summary>
	private List<RectTransformSaveData> m_rectTransformSaveList = new List<RectTransformSaveData>();

	public static void Init()
	{
		if(m_instance == null)
			return;

		m_instance._Init();
	}

	private void _Init()
	{
		// Starts as the identity, so slot N shows team position N.
		m_characterSyncIDList[1] = 1;
		m_characterSyncIDList[2] = 2;
		m_characterSyncIDList[3] = 3;

        // Captures the three character roots' layout before any swap animation can move them, so
        // later restores return to this state.
        RectTransformSave(GetComponentFromName<RectTransform>("Chara01", true));
        RectTransformSave(GetComponentFromName<RectTransform>("Chara02", true));
        RectTransformSave(GetComponentFromName<RectTransform>("Chara03", true));

		// The left button brings slot 2 into slot 1 and the right button brings slot 3. Update
		// hides each button while its slot has no living character.
		GetComponentFromName<Button>("@BtnL", true).onClick.AddListener(() => { ChangeCharacter(2); });
		GetComponentFromName<Button>("@BtnR", true).onClick.AddListener(() => { ChangeCharacter(3); });
		
		UpdateView();
		UpdateSkill();
		
		// Set last, so Update and OnEnable stay idle until the first full build is done.
		m_bInit = true;
	}
	
	public static SyncData_Character GetCharacterSyncFromIndex(int key)
	{
		if(m_instance == null)
			return null;
		
		return m_instance._GetCharacterSyncFromIndex(key);
	}

	private SyncData_Character _GetCharacterSyncFromIndex(int key)
	{
		// Returns null for a slot key outside the map. Otherwise it resolves the mapped team
		// position through PhotonView_Character, which may also yield null.
		if(!m_characterSyncIDList.ContainsKey(key))
			return null;
		
		int id = m_characterSyncIDList[key];
        return PhotonView_Character.GetCharacterDataFromTeamPosition(id);
	}

	private Animation ChangeAnimation{
		get {
			// Finds the Animation on the object that shares this GameObject's name; it plays the
			// swap clips.
			return GetComponentFromName<Animation>(name, true);
		}
	}
	
	public static void ChangeCharacter(int index)
	{
		if(m_instance == null)
			return;
		
		m_instance._ChangeCharacter(index);
	}

	private void _ChangeCharacter(int index)
	{
		// While the HUD is inactive, the swap happens at once with no animation and no HP or slot
		// checks, and PlayerCharacter updates immediately. OnEnable rebuilds the view when the HUD
		// is shown again.
		if(!gameObject.activeInHierarchy){
			int tmp = m_characterSyncIDList[1];
			m_characterSyncIDList[1] = m_characterSyncIDList[index];
			m_characterSyncIDList[index] = tmp;
			
			PhotonView_Character.PlayerCharacter = GetCharacterSyncFromIndex(1);
			return;
		}
		
		// Ignores a new swap while the previous swap animation is still playing.
		if(ChangeAnimation.isPlaying)
			return;
		
		SyncData_Character characterSync = GetCharacterSyncFromIndex(index);
		
		if(characterSync == null){
			return;
		}
			
		// A reserve with HP of 0 or less cannot be brought in.
		if((int)characterSync.HP <= 0){
			return;
		}
			
		// Only slots 2 and 3 have swap clips; any other index returns before the map changes.
		if(index == 2) ChangeAnimation.Play("Stage_CharaChange_L");
		else if(index == 3) ChangeAnimation.Play("Stage_CharaChange_R");
		else return;
		
		// Example: with the map {1:1, 2:2, 3:3} and index 3, the map becomes {1:3, 2:2, 3:1}, so
		// the old active character moves to the right reserve slot.
		int tmp2 = m_characterSyncIDList[1];
		m_characterSyncIDList[1] = m_characterSyncIDList[index];
		m_characterSyncIDList[index] = tmp2;
		
		// Old items are removed now, and the rebuild runs in the callback, so two sets never
		// coexist.
		RemoveItems<StagePlayerCharacterInfo>();
		RemoveItems<StagePlayerCharacterSkill>();
		
		// The rebuild and the PlayerCharacter change run, in that order, only when StageUIManager
		// invokes this callback.
		StageUIManager.CharacterChangeAnimation(ChangeAnimation, () => {
			UpdateView();
			UpdateSkill();
			PhotonView_Character.PlayerCharacter = GetCharacterSyncFromIndex(1);
		});
	}
	
	private void UpdateView()
	{
		// Restores the saved layouts first, undoing positions left by the swap animation.
		RectTransformload();
		
		SyncData_Character playerSync = GetCharacterSyncFromIndex(1);
		
		// For each slot, a status item is created under "StageStatusNN_in" (NN is the key as two
		// digits, e.g. 02) only when the slot has a character. The slot's view is initialised in
		// every case, with null for an empty slot.
		foreach(KeyValuePair<int, int> kv in m_characterSyncIDList)
		{
			int key = kv.Key;
			int id = kv.Value;
			
            SyncData_Character characterSync = PhotonView_Character.GetCharacterDataFromTeamPosition(id);
			bool isPlayerCharacter = false;
			
			if(characterSync != null)
			{
				RectTransform rectTransform = GetComponentFromName<RectTransform>(string.Format("StageStatus{0}_in", key.ToString("d2")), true);
				
				if(rectTransform != null)
				{
					// Highlights the view whose character number matches slot 1's character.
					if(playerSync != null && playerSync.CharacterCN == characterSync.CharacterCN){
						isPlayerCharacter = true;
					}
					
					GameObject prefab = InstantiatePrefab(rectTransform.gameObject, "listitem_StageStatus");
					StagePlayerCharacterInfo stagePlayerCharacterInfo = prefab.GetComponent<StagePlayerCharacterInfo>();
					stagePlayerCharacterInfo.Init(characterSync);
				}
			}
			
			StagePlayerCharacterView stagePlayerCharacterView = GetStagePlayerCharacterView(key);
			stagePlayerCharacterView.Init(characterSync, isPlayerCharacter);
		}
	}
	
	private bool IsChacterExistsFromIndex(int index)
	{
		// True only when the slot holds a character with HP above 0; Update uses this to show or
		// hide the swap buttons.
		SyncData_Character characterSync = StagePlayerCharacter.GetCharacterSyncFromIndex(index);
		
		if(characterSync == null){
			return false;
		}
			
		if((int)characterSync.HP <= 0){
			return false;
		}
		
		return true;
	}
	
	private void UpdateSkill()
	{
		// Builds one button per special move 1 to 3 of slot 1's character, under "BtnSpAttack_01"
		// to "_03". Moves with no skill data are skipped.
		SyncData_Character characterSync = GetCharacterSyncFromIndex(1);
		
		if(characterSync == null){
			return;
		}
		
		for(int i = 1;i <= 3; i++){
			int index = i;
			
			SkillData data = characterSync.GetSpecialMoveSkillData(index);
			
			if(data == null)
				continue;
			
			RectTransform rectTransform = GetComponentFromName<RectTransform>(string.Format("BtnSpAttack_{0}", i.ToString("d2")), true);
			
            StagePlayerCharacterSkill skillItem = InstantiatePrefab(rectTransform.gameObject, "StagePlayerCharacterSkill").GetComponent<StagePlayerCharacterSkill>();
			
			// A tap fires the move on slot 1's StageCharacter, using the index stored in the
			// button.
			skillItem.Init(characterSync, index, (item) => { 
				characterSync.StageCharacter.AttackSpecialMove(item.Index);
			});
		}
	}

	void Awake()
	{
		if(m_instance != null)
			return;
		
		m_instance = this;
	}
	
	void Update()
	{
		if(m_bInit == false)
			return;
		
		// Visibility is refreshed every frame because a reserve's HP can change at any time.
		GetComponentFromName<RectTransform>("@BtnL", true).gameObject.SetActive(IsChacterExistsFromIndex(2));
		GetComponentFromName<RectTransform>("@BtnR", true).gameObject.SetActive(IsChacterExistsFromIndex(3));
	}

	void OnEnable()
	{
		if(m_bInit == false)
			return;
		
		// Rebuilds on re-enable so that swaps made while the HUD was hidden appear.
		RemoveItems<StagePlayerCharacterInfo>();
		RemoveItems<StagePlayerCharacterSkill>();
		
		UpdateView();
		UpdateSkill();
	}
	
	private StagePlayerCharacterView GetStagePlayerCharacterView(int key)
	{
		return GetComponentFromName<StagePlayerCharacterView>(string.Format("Chara{0}", key.ToString("d2")), true);
	}

    public void RectTransformSave(RectTransform rectTransform)
    {
        // Entries are only ever added, so each call adds another snapshot.
        m_rectTransformSaveList.Add(new RectTransformSaveData(rectTransform));
    }

    public void RectTransformload()
    {
        foreach (RectTransformSaveData data in m_rectTransformSaveList)
        {
            data.RectTransformLoadData();
        }
    }
}
