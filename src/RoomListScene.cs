/*
 * Shows Photon lobby rooms as prefab rows in a scroll view, keyed by room name. UpdateRoomList
 * matches the dictionary to the current room list in two passes, marking every row and then
 * removing the unmarked ones. OnReceivedRoomListUpdate only logs each room's name and custom
 * properties. Awake stores the instance in a static field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class RoomListScene : UIBase
{
	private static RoomListScene m_instance;

	int m_raidCN = 0;
	int m_teamNo = 0;
	int m_teamIndex = 0;

	Dictionary<string, MatchingPlayerListItem> m_playerList;
	Dictionary<string, MatchingRoomListItem> m_roomList;

	void Awake()
	{
		m_instance = this;
	}

	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void OnReceivedRoomListUpdate()
	{
		Debug.Log("***OnReceivedRoomListUpdate");
		foreach (RoomInfo game in PhotonNetwork.GetRoomList())
		{
			Debug.Log("***RoomName:" + game.Name);

			foreach (System.Collections.DictionaryEntry prop in game.CustomProperties)
			{
				Debug.Log("******Key:" + prop.Key);
				Debug.Log("******Val:" + prop.Value);
			}
		}
	}
	private void UpdateRoomList()
	{
		if(m_roomList == null)
		{
			m_roomList = new Dictionary<string, MatchingRoomListItem>();
		}

		// Every existing row starts as absent and is marked present only if its room name is still
		// listed. New names get one row, created and initialized once.
		foreach (var item in m_roomList.Values)
		{
			item.IsExists = false;
		}

		foreach (RoomInfo game in PhotonNetwork.GetRoomList())
		{
			string roomName = game.Name;
			if(!m_roomList.ContainsKey(roomName))
			{
				var gameObj = InstantiatePrefab(GetComponentFromName<ScrollRect>("@ScrollView").content.gameObject, "MatchingRoomListItem");

				var roomListItem = gameObj.AddComponent<MatchingRoomListItem>();
				roomListItem.Init(game);

				m_roomList[roomName] = roomListItem;
			}
			m_roomList[roomName].IsExists = true;
		}

		// The keys are copied first, because removing entries while enumerating the dictionary
		// itself would throw.
		foreach (var key in new List<string>(m_roomList.Keys))
		{
			if(m_roomList[key].IsExists)
			{
				continue;
			}

			// The row of a room that is gone has its GameObject destroyed and its entry removed.
			GameObject.Destroy(m_roomList[key].gameObject);
			m_roomList.Remove(key);
		}
	}
}
