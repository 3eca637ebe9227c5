/*
 * Draws a radar of the enabled characters around the player character. Each Update adds the sync
 * IDs of newly enabled characters to m_radarList with a null item. For each key it then removes
 * the item of a disabled character, creates a listitemRaderEnemyPint item on first use, and places
 * the item by the character's position in a helper object's local space. The helper moves to the
 * player and turns to the camera's yaw, so the radar turns with the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.EventSystems;

/**
 * レーダー
 */
public class StageRadar : UIBase
{
	private static StageRadar m_instance = null;

	private Dictionary<int, StageRadarListItem>	m_radarList = null;

	private GameObject m_radarObject = null;

	void Awake()
	{
		if(m_instance != null)
		{
			Destroy(this);
			return;
		}

		m_instance = this;

		// Child helper whose transform defines radar space for worldToLocalMatrix below.
		m_radarObject = new GameObject();
		m_radarObject.transform.SetParent(transform, false);
	}

	// Use this for initialization
	void Start()
	{
	}

	void Update()
	{
		SyncData_Character player = PhotonView_Character.PlayerCharacter;
		if(player == null)
		{
			return;
		}

		UpdateCharacterList();

		if(m_radarList.Count <= 0)
		{
			return;
		}

		m_radarObject.transform.position = player.Position;
		m_radarObject.transform.rotation = Quaternion.Euler(0.0f,StageCameraManager.Transform.localEulerAngles.y,0.0f);
		
		Matrix4x4 localTest = new Matrix4x4();
		localTest.SetTRS(player.Position, Quaternion.Euler(0, 0, 0), Vector3.one);

		// The keys are copied so entries can be removed inside the loop.
		List<int> m_radarListKey = new List<int>(m_radarList.Keys);
		foreach(int key in m_radarListKey)
		{

			SyncData_Character character = PhotonView_Character.GetCharacterDataFromSyncID(key);
			StageRadarListItem radarListItem = m_radarList[key];

			if(!character.IsEnabled)
			{
				if(radarListItem != null)
				{
					Destroy(radarListItem.gameObject);
				}

				m_radarList.Remove(key);
				continue;
			}

			if( radarListItem == null )
			{
				radarListItem = this.InstantiatePrefab(this.gameObject, "listitemRaderEnemyPint").AddComponent<StageRadarListItem>();
				m_radarList[key] = radarListItem;
			}

			// Example: a character 5 units ahead along the camera's yaw sits at local z 5, which
			// the doubling turns into 10; height differences are doubled the same way.
			radarListItem.UpdatePosition( m_radarObject.transform.worldToLocalMatrix.MultiplyPoint(character.Position) * 2.0f);
		}
	}

	void UpdateCharacterList()
	{
		if(m_radarList == null)
		{
			m_radarList = new Dictionary<int, StageRadarListItem>();
		}

		foreach(SyncData_Character data in PhotonView_Character.CharacterList.Values)
		{
			if(!data.IsEnabled)
			{
				continue;
			}

			ObscuredInt id = data.SyncID;
			if(m_radarList.ContainsKey(id))
			{
				continue;
			}

			// Null placeholder; Update creates the list item on that key's first pass.
			m_radarList[id] = null;
		}
	}
}
