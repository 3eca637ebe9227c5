/*
 * Switches a Cinemachine virtual camera on while the local player character is inside this trigger
 * volume, aiming it at the player's LookAt point. Enter and exit events record per sync ID whether
 * a StageCharacter is inside, and Update reads the player's entry every frame.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class StageCameraTrigger : MonoBehaviour {
	public CinemachineVirtualCamera m_cmVirtualCamera;
	private Dictionary<int ,bool> m_characterList;

	private void Awake () {
		// Starts off so the camera activates only after the player enters.
		m_cmVirtualCamera.enabled = false;
		m_characterList = new Dictionary<int, bool>();
	}
	private void OnTriggerEnter(Collider other){
		StageCharacter character = other.gameObject.GetComponent<StageCharacter>();
		if(character == null)return;
		m_characterList[(int)character.CharacterSync.SyncID] = true;
	}
	private void OnTriggerExit(Collider other){
		StageCharacter character = other.gameObject.GetComponent<StageCharacter>();
		if(character == null)return;
		m_characterList[(int)character.CharacterSync.SyncID] = false;
	}
	private void Update () {
		if(m_cmVirtualCamera == null)return;
		if(PhotonView_Character.PlayerCharacter == null)return;
		if(PhotonView_Character.PlayerCharacter.CharacterController == null)return;
		if(IsTrigger()){
			m_cmVirtualCamera.enabled = true;
			m_cmVirtualCamera.Follow = PhotonView_Character.PlayerCharacter.CharacterController.LookAt;
			m_cmVirtualCamera.LookAt = PhotonView_Character.PlayerCharacter.CharacterController.LookAt;
		}else{
			m_cmVirtualCamera.enabled = false;
		}
	}
	private bool IsTrigger(){
		if(PhotonView_Character.PlayerCharacter == null)return false;
		var syncID = PhotonView_Character.PlayerCharacter.SyncID;
		// An ID that has never entered this trigger counts as outside.
		if(!m_characterList.ContainsKey(syncID))return false;
		return m_characterList[syncID];
	}
}
