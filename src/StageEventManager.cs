/*
 * Plays stage event sequences (the start and wave banners, Plus Ultra, boss appearance, character
 * entry, special moves, relation cutins, victory, defeat and the finish camera) as coroutines on a
 * single scene instance. Static entry points reach that instance through a field set in Awake, and
 * they do nothing or return null when it is missing. Plus Ultra and entry requests are queued and
 * run one at a time by the loop in Start; the other events start at once, and several of them
 * first wait for m_bPlaying to clear so they do not overlap. The Plus Ultra, entry and
 * special-move events hide the stage UI, set the event time scale to 0 and pause other characters'
 * renderers, then restore them at the end. Plus Ultra and entry set a player sync flag when
 * requested, lower it when their cutin ends, and wait on PhotonView_Player.WaitForSyncFlag before
 * resuming.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class StageEventManager : UIBase
{
    /// <summary>
    /// Set by Awake to the most recently awakened manager. Every static member reads the scene
    /// instance through it and treats null as no manager, so it returns false or null or does
    /// nothing.
    /// </summary>
    static StageEventManager instance = null;

    /// <summary>
    /// True while an event holds the stage. The Plus Ultra, entry, special-move, victory, lose and
    /// relation coroutines set it, and coroutines that wait for it check it once per frame until it
    /// is false.
    /// </summary>
    bool m_bPlaying = false;
    /// <summary>
    /// Set only while IECharacterSpecialMove runs, and read through IsCharacterSpecialMove.
    /// </summary>
    bool m_bCharacterSpecialMove = false;

    /// <summary>
    /// プレイ中フラグ
    /// </summary>
    public static bool IsPlaying
	{
        get
        {
            if (instance == null)
            {
                return false;
            }

            if (instance.m_bPlaying)
            {
                return true;
            }
			
			// Queued events count as playing before the Start loop begins them, so a Plus Ultra or
			// entry request reports busy from the moment it is added.
			if (instance.m_eventList.Count > 0)
            {
                return true;
            }

            return false;
        }
	}

    public static bool IsCharacterSpecialMove
	{
        get
        {
            if (instance == null)
            {
                return false;
            }

            // Goes through IsPlaying, so the special-move flag counts only while the play flag is
            // set or an event is queued.
            if (IsPlaying == false)
            {
                return false;
            }
			
			return instance.m_bCharacterSpecialMove;
        }
	}

    //イベント再生リスト
    List<IEnumerator> m_eventList = new List<IEnumerator>();

    void Awake()
    {
        // Assigned in Awake, which Unity runs before any Start, so static calls made from other
        // objects' Start already find the manager. A second manager would replace the first.
        instance = this;
    }

    /// <summary>
    /// Because Start returns IEnumerator, Unity runs it as a coroutine for the life of this
    /// component, and it polls the queue once per frame.
    /// </summary>
    IEnumerator Start()
    {
        while (true)
        {
            if (m_eventList.Count <= 0)
            {
                yield return null;
                continue;
            }

            // Runs the head event to completion before it looks at the next one, so queued events
            // never overlap. With a Plus Ultra and an entry queued, the entry starts as soon as
            // the Plus Ultra coroutine returns.
            yield return StartCoroutine(m_eventList[0]);
            // The head is removed only after it finishes, so the list stays non-empty, and
            // IsPlaying stays true, for the whole event.
            m_eventList.RemoveAt(0);
        }
    }

    #region ステージ開始イベント
    public static Coroutine PlayStart()
    {
        if (instance == null)
        {
            return null;
        }
        // Started directly instead of queued, so it can overlap a queued event. Callers may yield
        // the returned Coroutine to wait for the banner to end.
        return instance.StartCoroutine(instance.IEStart());
    }

	IEnumerator IEStart()
    {
		//STAGE-STARTイベント
		UIBase obj = InstantiatePrefab(gameObject, "StageStartEvent").AddComponent<UIBase>();
		// The banner's Animation sits on a child named anim. The loop polls isPlaying each frame
		// and destroys the banner once the clip stops.
		obj.GetComponentFromName<Animation>("anim").Play("StageStart");
		while (obj.GetComponentFromName<Animation>("anim").isPlaying)
		{
            yield return null;
		}
		Destroy(obj.gameObject);
	}
    #endregion

    #region WAVE開始イベント
    public static Coroutine PlayWave(int waveNow, int waveMax)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IEWave(waveNow, waveMax));
    }

    /// <summary>
    /// Parents the banner under the child Canvas, unlike the start banner, which is created under
    /// this object.
    /// </summary>
    IEnumerator IEWave(int waveNow, int waveMax)
    {
        //WAVE-XXイベント
        UIBase obj = InstantiatePrefab(GetComponentFromName<Canvas>("Canvas").gameObject, "StageWaveEvent").AddComponent<UIBase>();
        // Unity rich text shrinks the total. waveNow 2 and waveMax 5 give "2 <size=48>/5</size>",
        // shown as 2 followed by a smaller /5.
        obj.GetComponentFromName<Text>("@WAVE").text = string.Format("{0} <size=48>/{1}</size>", waveNow, waveMax);
        // Here the Animation is looked up by the instance's own name rather than by a fixed child
        // name.
        obj.GetComponentFromName<Animation>(obj.name).Play("StageWave");
        while (obj.GetComponentFromName<Animation>(obj.name).isPlaying)
        {
            yield return null;
        }
        Destroy(obj.gameObject);
    }
    #endregion

    #region プラスウルトラ
    /// <summary>
    /// Plays nothing itself. It raises the "PL" sync flag for the owning player and queues
    /// IEPlusUltra, which lowers the flag later. Calls made outside a running stage, or before
    /// owner player data exists, are dropped without calling didEnd.
    /// </summary>
    public static void PlayPlusUltra(SyncData_Character characterSync, System.Action didEnd = null)
    {
        if (instance == null)
        {
            return;
        }

        //ステージ中以外の処理は無効
        if (StageManager.IsStart == false)
        {
            return;
        }

        if (PhotonView_Player.OwnerPlayerData == null)
        {
            return;
        }

        //uniqueID含めお互いで取りたいので一旦プレイヤーデータの方で取る
        string syncKey = "PL";
        // IEPlusUltra lowers this flag once its cutin ends and then waits on it with
        // WaitForSyncFlag.
        PhotonView_Player.OwnerPlayerData.SetSyncFlag(syncKey, true);

        instance.m_eventList.Add(instance.IEPlusUltra(characterSync, didEnd));
    }
    IEnumerator IEPlusUltra(SyncData_Character characterSync, System.Action didEnd = null)
    {
        // Must match the key raised in PlayPlusUltra.
        string syncKey = "PL";
        // Set here and not at request time. Until this point only the queued entry keeps IsPlaying
        // true.
        m_bPlaying = true;

        // Stops whatever the character was playing before the standing playable is bound and
        // started.
        characterSync.CharacterController.CurrentPlayable.Stop();
        PlayableDirector stand = characterSync.CharacterController.GetPlayable("0000");
        if (stand == null)
        {
            // Leaving here clears m_bPlaying and the "PL" flag.
            PhotonView_Player.OwnerPlayerData.SetSyncFlag(syncKey, false);
            m_bPlaying = false;
            yield break;
        }
        characterSync.CharacterController.Bind(stand);//ステージスタート画面の影響で一時的にマスター側から再バインドされているので
        characterSync.CharacterController.UnMute(stand);
        stand.Play();
        // One frame passes with the stance playing before the UI is hidden and time is frozen.
        yield return null;

        //UI非表示にする
        StageUIManager.IsEnabled = false;

        //時間止める
        StageTimeScaleManager.EventTimeScale = 0f;

        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            // Stays here until the stage character exists, and the rest of the queue and the
            // frozen time wait with it.
            yield return null;
        }

        //キャラのレンダラー停止（トゥーン外線が残るので要素と本体キャラのレンダラーだけ停止させる）
        //
        //コンポーネント取得がすごく重いので一旦ポーズした後にコンポーネント参照するようにしている（GCallocが多いので同じ処理を二回行うことでガベージがほぼなくなる）
        Pauser pauser = new Pauser();
        // Each enabled, ready character other than the Plus Ultra user is handed to the Pauser.
        // The user is left out so it keeps rendering during the cutin.
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.IsEnabled == false)
            {
                continue;
            }
            if (c.IsReady == false)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }
            pauser.PauseRenderer(c.CharacterController.gameObject);
        }

        SEManager.Play("se437");
        // Looked up after the others are paused, so the missing-playable path below must resume
        // them.
        PlayableDirector playable = characterSync.CharacterController.GetPlayable("0025");

        if (playable == null)
        {
            // Without the cutin playable the flag is still lowered and waited on. Pause, time
            // scale, UI and m_bPlaying are then restored, and didEnd is not called on this path.
            PhotonView_Player.OwnerPlayerData.SetSyncFlag(syncKey, false);
            yield return PhotonView_Player.WaitForSyncFlag(syncKey);
            pauser.Resume();
            StageTimeScaleManager.EventTimeScale = 1f;
            StageUIManager.IsEnabled = true;
            m_bPlaying = false;
            yield break;
        }

        //エフェクト
        GameObject effect = null;
        // The callback fills effect. If the load fails, effect stays null and nothing is destroyed
        // for it later.
        AssetBundleManager.GetAssetSync("Effect/Fx_plus_ultra.prefab",
            (asset, error) =>
        {
            // Unity's overloaded == reports a destroyed manager as null, so a late callback does
            // nothing.
            if (this == null)
            {
                return;
            }
            if (error)
            {
                return;
            }
            effect = Instantiate(asset) as GameObject;
            // Parented under the character's root node with worldPositionStays false, so the
            // prefab's local position, rotation and scale are kept.
            effect.transform.SetParent(characterSync.CharacterController.RootNode, false);
            effect.AddComponent<ParticleSystemIgnoreTimeScale>();
        });

        characterSync.CharacterController.Bind(playable);
        characterSync.CharacterController.UnMute(playable);
        // Drives this director from unscaled game time instead of scaled game time; the standing
        // playable above keeps its own setting.
        playable.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
        playable.Play();

        //UI
        UIBase obj = InstantiatePrefab(gameObject, "StagePlusUltra_event").AddComponent<UIBase>();
        // The UI cutin and the character playable run together. The UI is waited on and destroyed
        // first, and the director is waited on after it.
        obj.GetComponentFromName<Animation>("anim").Play("StagePlusUltra");
        while (obj.GetComponentFromName<Animation>("anim").isPlaying)
        {
            yield return null;
        }
        Destroy(obj.gameObject);

        // Waits until the director leaves the Playing state, either by reaching its end or by
        // being stopped elsewhere.
        while (playable.state == PlayState.Playing)
        {
            yield return null;
        }

        playable.Stop();

        //プレイヤー毎に同じタイミングで戻さないといけないので止めとく
        PhotonView_Player.OwnerPlayerData.SetSyncFlag(syncKey, false);
        // Renderers are resumed, the effect is destroyed and time restarts only after this wait.
        yield return PhotonView_Player.WaitForSyncFlag(syncKey);
        pauser.Resume();

        if (effect != null)
        {
            Destroy(effect);
        }

        //時間再開
        StageTimeScaleManager.EventTimeScale = 1f;

        StageUIManager.IsEnabled = true;

        // Cleared before the follow-up text and chain update. IsPlaying can still be true because
        // the queue entry is removed only when this coroutine returns.
        m_bPlaying = false;

        //テキスト
        StageInfo.PlusUltraCutin(characterSync);

        //特殊ゲージリセット
        if (characterSync.IsOwner)
        {
            // Only the owning client sets this flag on the character.
            characterSync.IsDuringPlusUltra = true;
        }

        //プラウル連鎖
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master client updates the room chain count. With IsPlusUltra true and a
            // count of 2 the count becomes 3 and the chain text shows. With IsPlusUltra false the
            // count restarts at 1 and no text shows.
            if (PhotonView_Room.RoomData.IsPlusUltra)
            {
                PhotonView_Room.RoomData.PlusUltraChainCount += 1;

                StageInfo.PlusUltraChain();
            }
            else
            {
                PhotonView_Room.RoomData.PlusUltraChainCount = 1;
            }
        }

        // didEnd runs only on this full path, after time and UI are restored; the early exits
        // above skip it.
        if (didEnd != null)
        {
            didEnd.Invoke();
        }
    }
    #endregion

    #region ボス出現
    public static Coroutine PlayBoss(SyncData_Character characterSync)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IEBoss(characterSync));
    }

    /// <summary>
    /// Runs without setting m_bPlaying or freezing time. It only pauses other characters' renderers
    /// for the length of the boss playable.
    /// </summary>
    IEnumerator IEBoss(SyncData_Character characterSync)
    {
        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        //キャラクターコントローラーの生成待ち
        while (characterSync.StageCharacter.CharacterController == null)
        {
            yield return null;
        }

        // Reached only once both the stage character and its controller exist. With no playable
        // under this key, nothing is paused or shown.
        PlayableDirector playable = characterSync.CharacterController.GetPlayable("0024");
        if (playable == null)
        {
            yield break;
        }

        //キャラのレンダラー停止（トゥーン外線が残るので要素と本体キャラのレンダラーだけ停止させる）
        //
        //コンポーネント取得がすごく重いので一旦ポーズした後にコンポーネント参照するようにしている（GCallocが多いので同じ処理を二回行うことでガベージがほぼなくなる）
        Pauser pauser = new Pauser();
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.IsEnabled == false)
            {
                continue;
            }
            if (c.IsReady == false)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }
            pauser.PauseRenderer(c.CharacterController.gameObject);
        }

        // Created after the pause and before Play, with the boss name written into @Name. It is
        // destroyed after the director finishes and renderers resume.
        UIBase obj = InstantiatePrefab(gameObject, "StageBoss").AddComponent<UIBase>();
        obj.GetComponentFromName<Animation>(obj.name).Play("StageBoss");
        obj.GetComponentFromName<Text>("@Name").text = characterSync.Name;

        playable.Play();
        while (playable.state == PlayState.Playing)
        {
            yield return null;
        }

        pauser.Resume();

        Destroy(obj.gameObject);
    }
    #endregion

    #region 湧き演出
    /// <summary>
    /// Each syncID gets a start key "CS"+id and an end key "CE"+id; syncID 12 gives "CS12" and
    /// "CE12". A call is ignored if either key is already set for this player, so a pending entry
    /// for the same ID cannot be queued twice.
    /// </summary>
    public static void CharacterEntry(int syncID, Vector3 position, Quaternion rotation)
    {
        if (instance == null)
        {
            return;
        }

        //ステージ中以外の処理は無効
        if (StageManager.IsStart == false)
        {
            return;
        }

        if (PhotonView_Player.OwnerPlayerData == null)
        {
            return;
        }

        string startSyncKey = "CS" + syncID;
        string endSyncKey = "CE" + syncID;
        if (PhotonView_Player.OwnerPlayerData.GetSyncFlag(startSyncKey))
        {
            return;
        }
        if (PhotonView_Player.OwnerPlayerData.GetSyncFlag(endSyncKey))
        {
            return;
        }

        //uniqueID含めお互いで取りたいので一旦プレイヤーデータの方で取る
        PhotonView_Player.OwnerPlayerData.SetSyncFlag(startSyncKey, true);
        // Both keys are raised before queuing. The coroutine lowers the end key after the cutin
        // and waits on it. In this class the start key is lowered only on the stage-clear skip.
        PhotonView_Player.OwnerPlayerData.SetSyncFlag(endSyncKey, true);

        instance.m_eventList.Add(instance.IECharacterEntry(syncID, position, rotation));
    }

    IEnumerator IECharacterEntry(int syncID, Vector3 position, Quaternion rotation)
    {
        string startSyncKey = "CS" + syncID;
        string endSyncKey = "CE" + syncID;

        //ステージクリア中はスキップ
        if (StageManager.IsClear)
        {
            // A queued entry that reaches the front after the stage is cleared lowers both keys
            // and plays nothing, leaving m_bPlaying, time and UI untouched.
            PhotonView_Player.OwnerPlayerData.SetSyncFlag(startSyncKey, false);
            PhotonView_Player.OwnerPlayerData.SetSyncFlag(endSyncKey, false);
            yield break;
        }

        // From here the event holds the stage: the play flag is on, the UI is hidden and the event
        // time scale is 0.
        m_bPlaying = true;

        StageUIManager.IsEnabled = false;
        StageTimeScaleManager.EventTimeScale = 0f;

        //キャラクターデータの生成待ち
        while (PhotonView_Character.GetCharacterDataFromSyncID(syncID) == null)
        {
            // The character data may arrive after the request, so this polls by syncID each frame
            // and re-reads the data below once it exists.
            yield return null;
        }

        SyncData_Character characterSync = PhotonView_Character.GetCharacterDataFromSyncID(syncID);

        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        //参加演出待ちを解除
        {
            // Releases the owning player's entry wait as soon as the stage character exists,
            // before the cutin plays. The character's own IsEntryWait is cleared later, after the
            // sync wait.
            SyncData_Player playerSync = characterSync.PlayerSync;
            if (playerSync != null)
            {
                playerSync.IsEntryWait = false;
            }
        }

        //キャラのレンダラー停止（トゥーン外線が残るので要素と本体キャラのレンダラーだけ停止させる）
        //
        //コンポーネント取得がすごく重いので一旦ポーズした後にコンポーネント参照するようにしている（GCallocが多いので同じ処理を二回行うことでガベージがほぼなくなる）
        Pauser pauser = new Pauser();
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.IsEnabled == false)
            {
                continue;
            }
            if (c.IsReady == false)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }
            pauser.PauseRenderer(c.CharacterController.gameObject);
        }

        // The braces only scope the cutin's objects. Activation, placement and playable binding
        // happen right after the fade call.
        FadeManager.FadeIn(0.3f);
        {
            // The stage character is activated and moved to the requested spawn position and
            // rotation before its entry playable is bound.
            characterSync.StageCharacter.gameObject.SetActive(true);
            characterSync.StageCharacter.transform.position = position;
            characterSync.StageCharacter.transform.rotation = rotation;

            characterSync.StageCharacter.CharacterController.CurrentPlayable.Stop();

            // The EntryHero prefab is created under the stage character, and its PlayableDirector
            // is bound to the character controller. Both are removed after the sync wait.
            GameObject obj = InstantiatePrefab(characterSync.StageCharacter.gameObject, "EntryHero");
            PlayableDirector playable = obj.GetComponent<PlayableDirector>();
            characterSync.CharacterController.Bind(playable);
            playable.Play();

            UIBase cutin = InstantiatePrefab(gameObject, "StagePenetration").AddComponent<UIBase>();
            cutin.GetComponentFromName<Animation>(cutin.name).Play("StagePenetration");
            //SE
            SEManager.Play("se123");
            //名前
            cutin.GetComponentFromName<Text>("@Name").text = characterSync.PlayerName;
            //ライン
            var lineData = HERO.Net.Master.MasterDataManager.Master.m_line.GetDataFromCN((int)characterSync.CharacterCN, 6000);
            // Master line data is looked up by character number with 6000. When no entry exists,
            // the line text and the voice are skipped and the cutin keeps its prefab text.
            if (lineData != null)
            {
                cutin.GetComponentFromName<Text>("@Serif").text = lineData.line_text;
                //VO
                VOManager.Play(lineData.VoicePath);
            }
            //アイコン
            cutin.GetComponentFromName<RawImage>("@Icon").gameObject.SetActive(false);
            // The icon stays hidden until the async load succeeds. The callback checks both this
            // manager and the cutin, since either may be destroyed before it runs.
            AssetBundleManager.GetAssetAsync(characterSync.BigIconAssetPath,
                (asset, error) =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    if (error)
                    {
                        return;
                    }
                    if (cutin != null)
                    {
                        cutin.GetComponentFromName<RawImage>("@Icon").gameObject.SetActive(true);
                        cutin.GetComponentFromName<RawImage>("@Icon").texture = asset as Texture;
                    }
                });

            // The entry sync flag is lowered only after the cutin animation ends.
            while (cutin.GetComponentFromName<Animation>(cutin.name).isPlaying)
            {
                yield return null;
            }

            PhotonView_Player.OwnerPlayerData.SetSyncFlag(endSyncKey, false);
            // Renderers resume, and the entry playable and cutin are destroyed, only once
            // WaitForSyncFlag returns for the "CE" key.
            yield return PhotonView_Player.WaitForSyncFlag(endSyncKey);
            characterSync.IsEntryWait = false;
            pauser.Resume();

            playable.Stop();
            Destroy(obj);
            Destroy(cutin.gameObject);
        }

        //時間再開
        StageTimeScaleManager.EventTimeScale = 1f;

        StageUIManager.IsEnabled = true;

        m_bPlaying = false;
    }
    #endregion

    #region キャラ固有必殺技
    public static Coroutine CharacterSpecialMove(SyncData_Character characterSync, SyncData_ActiveSkill skillSync, System.Action didEnd = null)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IECharacterSpecialMove(characterSync, skillSync, didEnd));
    }
    /// <summary>
    /// Started directly instead of queued; it waits until m_bPlaying is false and then claims it.
    /// Two special moves requested together therefore play one after the other.
    /// </summary>
    IEnumerator IECharacterSpecialMove(SyncData_Character characterSync, SyncData_ActiveSkill skillSync, System.Action didEnd)
    {
        //リザルト中ならスキップ
        while (m_bPlaying)
        {
            yield return null;
        }

        m_bPlaying = true;
        // Marks the special-move window read through IsCharacterSpecialMove. Both flags are
        // cleared together at the end.
        m_bCharacterSpecialMove = true;

        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        //衝撃波エフェクト再生
        if (skillSync.SkillData.IsShockWave)
        {
            // The shockwave runs before time is frozen. Each enabled character on another team
            // with HP above 0 and a stage character gets Damage(), then the effect is removed
            // after the wait.
            GameObject effect = EffectManager.Play("Fx_skill_burst", characterSync.StageCharacter.gameObject);

            foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
            {
                if (c.IsEnabled == false)
                {
                    continue;
                }
                if (c.HP <= 0)
                {
                    continue;
                }
                if (c.Team == characterSync.Team)
                {
                    continue;
                }
                if (c.StageCharacter == null)
                {
                    continue;
                }
                c.StageCharacter.Damage();
            }

            // WaitForSeconds counts scaled time; the event time scale is set to 0 only after this
            // wait.
            yield return new WaitForSeconds(0.5f);

            if (effect != null)
            {
                Destroy(effect);
            }
        }

        //UI非表示にする
        StageUIManager.IsEnabled = false;

        //時間止める
        StageTimeScaleManager.EventTimeScale = 0f;

        int loadingCount = 0;

        //参加イベントUI（同時に参加したモブを表示する）
        List<UIBase> relationObjectList = new List<UIBase>();

        //参加イベントオブジェクトのロード後にキャラの参照を解除したいので
        List<SyncData_Character> relationCharacterList = new List<SyncData_Character>();

        //ガベコレを繰り返すと謎の島とかオブジェクトが戻ってくることがあるので、なんか安定しなかったらガベコレとかで読んであげてください
        yield return Resources.UnloadUnusedAssets();
        // Unused assets are unloaded first. The order collect, wait for finalizers, collect lets
        // the second pass reclaim objects whose finalizers ran in between.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        //キャラのレンダラー停止（トゥーン外線が残るので要素と本体キャラのレンダラーだけ停止させる）
        //
        //コンポーネント取得がすごく重いので一旦ポーズした後にコンポーネント参照するようにしている（GCallocが多いので同じ処理を二回行うことでガベージがほぼなくなる）
        Pauser pauser = new Pauser();
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.IsEnabled == false)
            {
                continue;
            }
            if (c.IsReady == false)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }
            pauser.PauseRenderer(c.CharacterController.gameObject);
        }

        //特殊必殺技の演出
        UIBase obj = InstantiatePrefab(characterSync.StageCharacter.gameObject, "SpecialMoveCutin").AddComponent<UIBase>();
        // The cutin animation root starts inactive. It is switched on only after the card has
        // finished downloading and the Ultimate or Dramatic branch is chosen.
        obj.GetComponentFromName<Transform>("@CutinAnimation").gameObject.SetActive(false);

        //キャラクターマスタカードは生成し直す
        CommonCard card = InstantiatePrefab(null, "CommonCard_V").GetComponent<CommonCard>();
        // A fresh card is placed under CommonCard_in_V with worldPositionStays false, so it keeps
        // its local values, then filled from the skill's energy data.
        card.transform.SetParent(obj.GetComponentFromName<Transform>("CommonCard_in_V"), false);
        card.Init(skillSync.EnergyData);
        // Polls the card's download state each frame while the stage stays frozen.
        while (card.IsDownloading)
        {
            yield return null;
        }

        //エフェクト生成待ち
        while (loadingCount > 0)
        {
            yield return null;
        }

        // IsUltimate shows 02_Ultimate and hides 03_Dramatic; otherwise the reverse, so exactly
        // one branch is active when the animation plays.
        if (skillSync.SkillData.IsUltimate)
        {
            obj.GetComponentFromName<Transform>("02_Ultimate").gameObject.SetActive(true);
            obj.GetComponentFromName<Transform>("03_Dramatic").gameObject.SetActive(false);
        }
        else
        {
            obj.GetComponentFromName<Transform>("02_Ultimate").gameObject.SetActive(false);
            obj.GetComponentFromName<Transform>("03_Dramatic").gameObject.SetActive(true);
        }
        obj.GetComponentFromName<Transform>("@CutinAnimation").gameObject.SetActive(true);
        obj.GetComponentFromName<Animation>("anim").Play();
        //SE
        SEManager.Play("se405");
        while (obj.GetComponentFromName<Animation>("anim").isPlaying)
        {
            yield return null;
        }

        //参加成功した場合繋いで出現
        foreach (UIBase relationObject in relationObjectList)
        {
            relationObject.gameObject.SetActive(true);
            relationObject.GetComponentFromName<Animation>(relationObject.name).Play();

            while (relationObject.GetComponentFromName<Animation>(relationObject.name).isPlaying)
            {
                yield return null;
            }
        }

        // The cutin is destroyed before renderers resume and time restarts, and didEnd is invoked
        // last.
        Destroy(obj.gameObject);

        pauser.Resume();

        //時間再開
        StageTimeScaleManager.EventTimeScale = 1f;

        StageUIManager.IsEnabled = true;

        m_bPlaying = false;
        m_bCharacterSpecialMove = false;

        if (didEnd != null)
        {
            didEnd.Invoke();
        }
    }
    #endregion

    #region 勝利演出
    public static Coroutine CharacterVictory(SyncData_Character characterSync, System.Action didEnd = null)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IECharacterVictory(characterSync, didEnd));
    }
    /// <summary>
    /// Waits for m_bPlaying to clear, claims it and hides the UI; unlike the Plus Ultra and
    /// special-move events it never sets the event time scale.
    /// </summary>
    IEnumerator IECharacterVictory(SyncData_Character characterSync, System.Action didEnd)
    {
        //リザルト中ならスキップ
        while (m_bPlaying)
        {
            yield return null;
        }

        m_bPlaying = true;

        StageUIManager.IsEnabled = false;

        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        // Each character with a controller, except the winner, has its current playable stopped.
        // One frame is then yielded before pausing.
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.CharacterController == null)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }
            c.CharacterController.CurrentPlayable.Stop();
        }
        yield return null;//ステージ終了画面より先に再生

        //キャラのレンダラー停止（トゥーン外線が残るので要素と本体キャラのレンダラーだけ停止させる）
        //
        //コンポーネント取得がすごく重いので一旦ポーズした後にコンポーネント参照するようにしている（GCallocが多いので同じ処理を二回行うことでガベージがほぼなくなる）
        Pauser pauser = new Pauser();
        // Particle systems are paused on every character with a controller, the winner included.
        // Renderers are paused only on the others.
        foreach (SyncData_Character c in PhotonView_Character.CharacterList.Values)
        {
            if (c.CharacterController == null)
            {
                continue;
            }

            pauser.PauseParticleSystem(c.CharacterController.gameObject);

            if (c == characterSync)
            {
                continue;
            }
            pauser.PauseRenderer(c.CharacterController.gameObject);
        }

        //フェード演出
        FadeManager.FadeIn(1f);

        //BGM
        BGMManager.Play("2", true);

        // The winner's state playable is started under a fixed key and polled through IsPlaying
        // until it ends. After that m_bPlaying is released and didEnd runs.
        characterSync.CharacterController.Play("0017", CharacterController.PlayableTag.State);
        while (characterSync.CharacterController.IsPlaying())
        {
            yield return null;
        }

        m_bPlaying = false;

        if (didEnd != null)
        {
            didEnd.Invoke();
        }
    }
    #endregion

    #region プレイヤー敗北
    public static Coroutine PlayLose()
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IELose());
    }

    IEnumerator IELose()
    {
        //リザルト中ならスキップ
        while (m_bPlaying)
        {
            yield return null;
        }

        // Waits for m_bPlaying to clear and claims it, and the UI is hidden before the defeat
        // banner plays.
        m_bPlaying = true;

        StageUIManager.IsEnabled = false;
        //STAGE-LOSEイベント
        UIBase obj = InstantiatePrefab(gameObject, "StageLoseEvent").AddComponent<UIBase>();
        obj.GetComponentFromName<Animation>("anim").Play("StageLose");
        while (obj.GetComponentFromName<Animation>("anim").isPlaying)
        {
            yield return null;
        }
        Destroy(obj.gameObject);
    }
    #endregion

    #region キャラ参加エフェクト

    /// <summary>
    /// Returns null without starting anything when there is no manager or the character is null or
    /// disabled.
    /// </summary>
    public static Coroutine Relation(SyncData_Character characterSync, System.Action didEnd = null)
    {
        if (instance == null)
        {
            return null;
        }
        if(characterSync == null)
        {
            return null;
        }
        if (characterSync.IsEnabled == false)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IERelation(characterSync, didEnd));
    }
    /// <summary>
    /// Waits for the play flag and builds the relation cutin. It then rolls each teammate's
    /// relation skill and plays one animation per success once all icons have loaded.
    /// </summary>
    IEnumerator IERelation(SyncData_Character characterSync, System.Action didEnd)
    {
        //リトライで同様の処理を行った時にモブ側の演出予約が残ったままだとバグに繋がるのでスキップしない

        //リザルト中ならスキップ
        while (m_bPlaying)
        {
            yield return null;
        }

        m_bPlaying = true;

        //ステージキャラクターの生成待ち
        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        // Counts pending icon loads. It is incremented before each request and decremented first
        // in each callback, even on error, so the wait below ends once every callback has run.
        int loadingCount = 0;

        //参加イベントUI（同時に参加したモブを表示する）
        List<UIBase> relationObjectList = new List<UIBase>();
        //参加イベント用台詞
        List<HERO.Net.Master.MstLine.Data> lineList = new List<HERO.Net.Master.MstLine.Data>();

        //参加イベントオブジェクトのロード後にキャラの参照を解除したいので
        List<SyncData_Character> relationCharacterList = new List<SyncData_Character>();

        //ガベコレを繰り返すと謎の島とかオブジェクトが戻ってくることがあるので、なんか安定しなかったらガベコレとかで読んであげてください
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        // The relation cutin is created under the triggering stage character.
        UIBase obj = InstantiatePrefab(characterSync.StageCharacter.gameObject, "RelationCutin").AddComponent<UIBase>();

        // Team positions 1 to 3 are checked. A position is skipped if it is empty, disabled, at 0
        // HP or the triggering character itself, or if its character or relation master data is
        // missing.
        for (int i = 1; i <= 3; i++)
        {
            SyncData_Character c = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
            if (c == null)
            {
                continue;
            }
            if (c.IsEnabled == false)
            {
                continue;
            }
            if (c.HP <= 0)
            {
                continue;
            }
            if (c == characterSync)
            {
                continue;
            }

            var charData_m = HERO.Net.HERONetwork.CharInfo.GetDataFromCN((int)characterSync.CharacterCN);
            if (charData_m == null)
            {
                continue;
            }

            var relCharData_m = HERO.Net.HERONetwork.CharInfo.GetDataFromCN((int)c.CharacterCN);
            if (relCharData_m == null)
            {
                continue;
            }

            var relData_m = charData_m.GetRelationDataFromCN((int)c.CharacterCN);
            if (relData_m == null)
            {
                continue;
            }

            HERO.SkillData relSkillData = new HERO.SkillData(relCharData_m.SkillCN, relData_m.Rank);
            if (relSkillData == null)
            {
                continue;
            }

            // The roll over 0 to 100 is compared with the activation value as a percent. With
            // ActivateValue 30, a roll of 45.2 skips this teammate and a roll of 12 lets the
            // relation fire.
            if (Random.Range(0f, 100f) > relSkillData.ActivateValue)
            {
                continue;
            }

            // The first success uses the anim_Relation01 object and every later success uses
            // anim_Relation02; each gets a UIBase added.
            UIBase relationObject = relationObjectList.Count > 0 ? obj.GetComponentFromName<Animation>("anim_Relation02").gameObject.AddComponent<UIBase>() : obj.GetComponentFromName<Animation>("anim_Relation01").gameObject.AddComponent<UIBase>();
            relationObjectList.Add(relationObject);

            //参加台詞取得
            var relationLine = LineManager.GetLineData(4300, (int)c.CharacterCN, (int)characterSync.CharacterCN);
            // lineList stays index-aligned with relationObjectList. The line may be null, which
            // the playback loop checks.
            lineList.Add(relationLine);

            // Each success adds a passive skill marked IsRelation to the triggering character
            // right away, before any animation plays.
            SyncData_PassiveSkill passiveSync = new SyncData_PassiveSkill(relSkillData);
            passiveSync.IsRelation = true;
            characterSync.AddPassiveSkillData(passiveSync);

            //アイコン類は生成し直す
            relationObject.GetComponentFromName<RawImage>("@icon").gameObject.SetActive(false);
            loadingCount++;
            AssetBundleManager.GetAssetAsync(c.BigIconAssetPath,
                (asset, error) =>
                {
                    loadingCount--;
                    if (this == null)
                    {
                        return;
                    }
                    if (error)
                    {
                        return;
                    }
                    if (relationObject == null)
                    {
                        return;
                    }
                    relationObject.GetComponentFromName<RawImage>("@icon").gameObject.SetActive(true);
                    relationObject.GetComponentFromName<RawImage>("@icon").texture = asset as Texture;
                });
            // The relation detail text is written at once, while the icon appears only when its
            // load finishes.
            relationObject.GetComponentFromName<Text>("@Relation").text = relSkillData.RelationDetail;
        }

        //ポイント合わせ
        {
            // The target group is set to a single target: the triggering character's look-at point
            // with its radius and weight 1.
            CinemachineTargetGroup targetGroup = obj.GetComponentFromName<CinemachineTargetGroup>("@TargetGroup");
            List<CinemachineTargetGroup.Target> targetList = new List<CinemachineTargetGroup.Target>();
            CinemachineTargetGroup.Target target = new CinemachineTargetGroup.Target();
            target.target = characterSync.CharacterController.LookAt;
            target.radius = characterSync.CharacterController.Radius;
            target.weight = 1f;
            targetList.Add(target);
            targetGroup.m_Targets = targetList.ToArray();
        }

        //イベント用のプレイアブル情報取得
        PlayableDirector playable = obj.GetComponentFromName<PlayableDirector>("@ReadyPlayable");
        // The ready playable is bound to the triggering character and started before the icon
        // wait, while the cutin animation root stays hidden.
        characterSync.CharacterController.Bind(playable);

        {
            playable.Play();

            //読み込み前は呼び出し無しにする
            obj.GetComponentFromName<Transform>("@CutinAnimation").gameObject.SetActive(false);

            //エフェクト生成待ち
            while (loadingCount > 0)
            {
                yield return null;
            }

            obj.GetComponentFromName<Transform>("@CutinAnimation").gameObject.SetActive(true);

            //参加成功した場合繋いで出現
            for (int i = 0; i < relationObjectList.Count; i++)
            {
                //台詞再生
                HERO.Net.Master.MstLine.Data lineData = lineList[i];
                // Each success voices its line, if it has one, then plays its animation to the end
                // before the next one begins.
                if (lineData != null)
                {
                    VOManager.Play(lineData.VoicePath);
                }

                UIBase objectData = relationObjectList[i];

                objectData.gameObject.SetActive(true);
                objectData.GetComponentFromName<Animation>(objectData.name).Play();

                while (objectData.GetComponentFromName<Animation>(objectData.name).isPlaying)
                {
                    yield return null;
                }
            }

            Destroy(obj.gameObject);
        }

        // m_bPlaying is released before didEnd runs.
        m_bPlaying = false;

        if (didEnd != null)
        {
            didEnd.Invoke();
        }
    }
    #endregion

    #region ステージクリア演出

    public static Coroutine StageFinish(Transform target1, Transform target2)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.StartCoroutine(instance.IEStageFinish(target1, target2));
    }

    /// <summary>
    /// Waits for m_bPlaying but never claims it, so other events can start while the finish camera
    /// runs.
    /// </summary>
    IEnumerator IEStageFinish(Transform target1, Transform target2)
    {
        //リトライで同様の処理を行った時にモブ側の演出予約が残ったままだとバグに繋がるのでスキップしない

        //リザルト中ならスキップ
        while (m_bPlaying)
        {
            yield return null;
        }

        //発動したカメラの相対位置に出現
        UIBase obj = InstantiatePrefab(gameObject, "StageFinish").AddComponent<UIBase>();
        // The finish object is placed at the active Cinemachine brain's position, and its virtual
        // camera copies the brain's rotation, so the shot begins from the current view.
        obj.transform.position = CinemachineCore.Instance.GetActiveBrain(0).transform.position;
        obj.GetComponentFromName<CinemachineVirtualCamera>("CM vcam1").transform.rotation = CinemachineCore.Instance.GetActiveBrain(0).transform.rotation;

        // Both targets are framed with radius 0.2 and weight 1.
        List<CinemachineTargetGroup.Target> targetList = new List<CinemachineTargetGroup.Target>();
        CinemachineTargetGroup.Target target1_ = new CinemachineTargetGroup.Target();
        target1_.target = target1;
        target1_.radius = 0.2f;
        target1_.weight = 1f;
        targetList.Add(target1_);
        CinemachineTargetGroup.Target target2_ = new CinemachineTargetGroup.Target();
        target2_.target = target2;
        target2_.radius = 0.2f;
        target2_.weight = 1f;
        targetList.Add(target2_);
        obj.GetComponentFromName<CinemachineTargetGroup>("TargetGroup1").m_Targets = targetList.ToArray();

        //演出設定
        PlayableDirector playable = obj.GetComponentFromName<PlayableDirector>(obj.name);
        // Each output track whose binding type is CinemachineBrain is rebound to the active brain,
        // so the timeline drives the camera already in use.
        foreach (var bind in playable.playableAsset.outputs)
        {
            if (bind.sourceBindingType == typeof(CinemachineBrain))
            {
                playable.SetGenericBinding(bind.sourceObject, CinemachineCore.Instance.GetActiveBrain(0));
            }
        }

        // The event time scale is halved for as long as the playable runs. It is set back to 1
        // when the playable stops, and the object is then destroyed.
        StageTimeScaleManager.EventTimeScale = 0.5f;
        playable.Play();
        while (playable.state == PlayState.Playing)
        {
            yield return null;
        }
        StageTimeScaleManager.EventTimeScale = 1f;

        Destroy(obj.gameObject);
    }
	#endregion
}
