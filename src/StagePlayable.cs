/*
 * Plays a Timeline staging sequence with the live characters in the scene. One of the PlayerInit
 * overloads must run before Play, because it builds m_characterList, which Bind reads. PlayerInit
 * fills numbered slots, warps each character onto a named marker child, starts its "0000" state
 * and, in the party overload, rebuilds the Cinemachine target group. Play binds the timeline's
 * CinemachineBrain outputs to the active brain and each CharacterPlayable track to the character
 * in the matching slot, then starts the director found in Awake. GetDuration and IsPlaying report
 * 0 and false when no director was found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Cinemachine;

/// <summary>
/// ステージ演出専用プレイヤブル
/// </summary>
public class StagePlayable : MonoBehaviour
{       
    // ここだけPublicでシーンにセットしてもらう 
    public CinemachineTargetGroup m_cmTargetGroup;

    private PlayableDirector m_playableDirector;
    /// <summary>
    /// Maps a slot number from 1 to 5 to a character; slots are filled in discovery order, not by
    /// TeamIndex.
    /// </summary>
    private Dictionary<int, SyncData_Character> m_characterList;

		public float GetDuration()
		{
			if(m_playableDirector == null)
				return 0;

			return (float)m_playableDirector.duration;
		}

		/// <summary>
		/// 再生中？
		/// </summary>
		public bool IsPlaying()
		{
			if(m_playableDirector == null)
				return false;
			
			return m_playableDirector.state == PlayState.Playing;
		}


		/// <summary>キャラクタ配置等初期化</summary>
		public void PlayerInit(bool bPlayerOnly=false)
        {
					// Rebuilt on every call, so slots from an earlier call are discarded.
					m_characterList = new Dictionary<int, SyncData_Character>();

					// 起動時に呼び出し
					// Playerがプレイヤーであることを前提とする
					// 自動でキャラクタ一覧から味方キャラクタを最大5つ見つける
					int indexNum = 1;	// player1からはじめる
					var targetGroup = new List<CinemachineTargetGroup.Target>();
					
					// 先にパーティメンバーを見つける
					foreach (var item in PhotonView_Character.CharacterList.Values)
					{
							// Disabled characters, characters waiting to enter and characters
							// without a controller are never placed.
							if (item.IsEnabled == false) continue;
							if (item.IsEntryWait) continue;
							if (item.CharacterController == null) continue;

							// プレイヤーキャラだけにする場合(イベント用)はプレイヤーだけを取り出してそれ以外は表示しない
							if (bPlayerOnly == true)
							{
								// Every character except the player is hidden and left out, so
								// only slot 1 is filled.
								if (item.SyncID != PhotonView_Character.PlayerCharacter.SyncID)
								{
									// プレイヤー以外のキャラクタは非表示にする
									item.CharacterController.gameObject.SetActive(false);
									continue;
								}
							}
							else
							{
								// 操作キャラがいる場合は操作キャラ以外(威嚇用ボイスのため)
								if (item.Mode == SyncData_Character.CharacterMode.Boss) continue;

								// NPCは対象外
								if (item.IsNpc == true) continue;
							} 

							// The slot is written before the marker lookup; if that lookup fails,
							// indexNum is not advanced and the next accepted character overwrites
							// this slot.
							m_characterList[indexNum] = item;


							// 　オブジェクト [ Player1～5 ]の座標位置に操作ポイントを設置
							var obj = AppUtil.FindObjectFromName<Transform>(this.gameObject, "Player" + item.TeamIndex);
							if (obj == null) continue;
		
							item.StageCharacter.Warp(obj);
							item.CharacterController.Play("0000", CharacterController.PlayableTag.State);

							// 注視点をターゲットグループに追加
							var t = new CinemachineTargetGroup.Target()
							{
								target = item.StageCharacter.LookAt,
								weight = 1.0f,
								radius = 0.2f
							};
							targetGroup.Add(t);
		
							indexNum++;
							// After the fifth placed character indexNum becomes 6 and the loop
							// stops, so at most five are placed.
							if(indexNum > 5)break;
					}
	
				// 見つかったキャラクタをターゲットグループに追加
				if(m_cmTargetGroup != null)
				{
         	 	// Replaces the whole target list, so characters from a previous call no longer
         	 	// attract the camera.
         	 	m_cmTargetGroup.m_Targets = targetGroup.ToArray();
        }
		}

		/// <summary>キャラクタ配置等初期化</summary>
		public void PlayerInit(SyncData_Character characterSync)
    {
			m_characterList = new Dictionary<int, SyncData_Character>();

			// 起動時に呼び出し
			int indexNum = 1;	// player1からはじめる
			
			m_characterList[indexNum] = characterSync;
		
			// This overload uses the single marker named "Player", always fills slot 1 and leaves
			// the target group unchanged.
			var obj = AppUtil.FindObjectFromName<Transform>(this.gameObject, "Player");
			if (obj == null) return;

			characterSync.StageCharacter.Warp(obj);
			characterSync.CharacterController.Play("0000", CharacterController.PlayableTag.State);
		}

    /// <summary>再生開始</summary>
    public void Play()
    {
        if(m_playableDirector == null) return;

        // Binding happens on every Play, so the timeline uses whatever characters the latest
        // PlayerInit placed.
        Bind(m_playableDirector);

        m_playableDirector.Play();
    }

    /// <summary>再生停止</summary>
    public void Stop()
    {
        if(m_playableDirector == null) return;

        m_playableDirector.Stop();
    }

    private void Awake()
    {
        m_playableDirector = AppUtil.FindObjectFromName<PlayableDirector>(gameObject);
    }
    private void Bind(PlayableDirector director)
    {
        if(director == null) return;

        //  CinemachineBrainをバインドする
        foreach(var item in director.playableAsset.outputs)
        {
            if(item.sourceBindingType == typeof(CinemachineBrain))
            {
                // Routes every Cinemachine track to the first active brain, whichever camera that
                // currently is.
                director.SetGenericBinding(item.sourceObject, CinemachineCore.Instance.GetActiveBrain(0));
            }
        }

        var asset = director.playableAsset as TimelineAsset;
        foreach(var item in asset.GetOutputTracks())
        {
            // "CharacterPlayable" and "CharacterPlayable1" both bind slot 1; tracks with other
            // names stay unbound.
            if(item.name.Equals("CharacterPlayable"))
            {
                BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(1));
						}
						else if(item.name.Equals("CharacterPlayable1"))
						{
							BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(1));
						}
            else if(item.name.Equals("CharacterPlayable2"))
            {
                BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(2));
            }
            else if(item.name.Equals("CharacterPlayable3"))
            {
                BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(3));
            }
            else if (item.name.Equals("CharacterPlayable4"))
            {
                BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(4));
						}
						else if (item.name.Equals("CharacterPlayable5"))
						{
								BindCharacterPlayable(director, item, GetCharacterSyncDataFromIndex(5));
						}
        }
    }
    private void BindCharacterPlayable(PlayableDirector director, TrackAsset track, SyncData_Character characterSync)
    {
        if(characterSync == null) return;

        var controller = characterSync.StageCharacter.CharacterController;
        if(controller == null) return;

        foreach(var clip in track.GetClips())
        {
            // Each clip's display name selects a playable on the character's controller; clips
            // with no match are skipped.
            var playable = controller.GetPlayable(clip.displayName);
            if(playable == null) continue;

            var ctrl = clip.asset as ControlPlayableAsset;
            // Sets the clip's exposed reference so the control clip drives the character's own
            // playable object.
            var name = ctrl.sourceGameObject.exposedName;
            director.SetReferenceValue(name, playable.gameObject);
        }
    }

    private SyncData_Character GetCharacterSyncDataFromIndex(int index)
    {
        // An empty slot yields null, which makes BindCharacterPlayable skip the track.
        if(!m_characterList.ContainsKey(index)) return null;

        return m_characterList[index];
    }

		//-----------------------------------------
		// Debug用
		private void OnDrawGizmos()
		{
			// Draws a blue sphere at the object and a 0.6-unit ray along its forward direction
			// ending in a smaller sphere, showing where and which way the stage faces in the
			// editor.
			Vector3 pos = transform.position + new Vector3(0, 0.0f, 0);

			Gizmos.color = Color.blue;
			Gizmos.DrawRay(pos, transform.forward * 0.6f);

			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(pos + (transform.forward * 0.6f), 0.1f);

			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(pos, 0.3f);
		}
		//-----------------------------------------

}
