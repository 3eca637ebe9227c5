/*
 * Gives each eligible character in VS battles a name label and keeps those labels in step with the
 * characters. UpdateCharacterList registers the SyncID of each enabled VS character with a null
 * placeholder, leaving out the locally owned player character. Update then turns each placeholder
 * into an instantiated "PlayerName" item. It destroys and unregisters labels whose character is
 * disabled, and refreshes every remaining label. No work is done until StageCameraManager.Camera
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayerNameの表示/非表示管理
/// </summary>
public class PlayerNameManager : UIBase
{
    //	Instance.
    public static PlayerNameManager instance;

    /// <summary>
    /// キャラクター管理辞書
    /// </summary>
    private Dictionary<int, PlayerName> m_characterList;


    private void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently awakened instance is
        // the one exposed.
        instance = this;
    }

    void Update()
    {
        //	ステージカメラセッティングが出来ていないときはスキップ
        if (StageCameraManager.Camera == null)
        {
            // Returning here also postpones the lazy creation of m_characterList until the first
            // frame with a camera.
            return;
        }

        //	Update character list.
        UpdateCharacterList();

        //	Create or destroy.
        List<int> keys = new List<int>(m_characterList.Keys);
        // The keys are copied into a list because the loop removes and reassigns dictionary
        // entries, and changing a Dictionary while enumerating it directly throws
        // InvalidOperationException.
        foreach (int key in keys)
        {
            var character = PhotonView_Character.GetCharacterDataFromSyncID(key);
            var item = m_characterList[key];
            // A disabled character loses its label and its key. If it is enabled again,
            // UpdateCharacterList re-registers it and a fresh label is created.
            if (character.IsEnabled == false)
            {
                if (item != null)
                    Destroy(item.gameObject);
                m_characterList.Remove(key);
                continue;
            }

            // A null value means the character was registered but has no label yet. The label is
            // built on the first Update after registration.
            if (item == null)
            {
                item = InstantiatePrefab(this.gameObject, "PlayerName").AddComponent<PlayerName>();
                item.Init(character);
                m_characterList[key] = item;
            }

            item.UpdateView();
        }
    }

    /// <summary>
    /// キャラクター情報の一覧を更新する.
    /// </summary>
    private void UpdateCharacterList()
    {
        if (m_characterList == null)
        {
            m_characterList = new Dictionary<int, PlayerName>();
        }

        // This only adds entries; removal happens in Update when a character becomes disabled.
        foreach (var character in PhotonView_Character.CharacterList.Values)
        {
            //	条件に合わなかったらスキップ.
            if (character.IsEnabled == false)
            {
                continue;
            }
            if (character.Mode != HERO.STAGE.BATTLE_MODE.VS)
            {
                continue;
            }
            // NPCs always pass this filter, while player characters pass only when not owned
            // locally, so the local player gets no label.
            if (character.IsNpc == false)
            {
                if (character.IsOwner == true)
                {
                    continue;
                }
            }
            
            // An existing key is skipped so that a live label is not replaced by a null
            // placeholder.
            if (m_characterList.ContainsKey(character.SyncID) == true)
            {
                continue;
            }

            m_characterList[character.SyncID] = null;
        }
    }
}
