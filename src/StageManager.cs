/*
 * Runs a stage in the game scene: it loads one or more stage script text assets, splits them into
 * one command per line, and steps through those lines in a coroutine that keeps each client in
 * step with a stage-wide command line over the network. Init reads the stage settings and the
 * enemy team from the scene loader and master data, IEStage loads and parses the scripts, and
 * IEPlay first joins the room and then runs commands such as waves, fades, cinemas and
 * enemy-defeat waits. Side coroutines started by the start command create character models, wait
 * until they are ready, and watch for game over with a continue popup. The static properties read
 * the single instance registered in Awake and return defaults when there is none, so Awake must
 * run before Play.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;

using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// StageManager
/// ゲームシーンでのゲーム進行を管理するクラス
/// 
/// Stageスクリプトを読み込み、コマンドを実行していきます
/// サーバー経由でマルチプレイ時の同期も行っています
/// 
/// </summary>
public class StageManager : MonoBehaviour
{
    //------------------------------------------
    // Static

    /// <summary>
    /// instance
    /// シーン上の自身のインスタンス
    /// </summary>
    static StageManager instance;
    /// <summary>
    /// True from a wave start command until the enemy-defeat wait ends, and also set or cleared by
    /// those two commands in skip mode; false when no instance exists.
    /// </summary>
    public static bool IsDuringBattle
    {
        get { return (instance == null) ? false : instance.m_isDuringBattle; }
    }

    /// <summary>
    /// True only while the wave move command is running IEWaveMove.
    /// </summary>
    public static bool IsDuringWaveMove
    {
        get { return (instance == null) ? false : instance.m_isWaveMove; }
    }

    /// <summary>
    /// Set once the start command finishes, cleared around the wave move, the exit effect and the
    /// boss entrance, and cleared when IEStage ends; the setter does nothing without an instance.
    /// </summary>
    public static bool IsPlaying
    {
        get { return (instance == null) ? false : instance.m_isPlaying; }
        set
        {
            if (instance == null)
            {
                return;
            }
            instance.m_isPlaying = value;
        }
    }

    /// <summary>
    /// Set when IEPlay returns to IEStage; IEPlay itself stops before its next command once this is
    /// set, and IEGameOver idles while it is set.
    /// </summary>
    public static bool IsFinish
    {
        get { return (instance == null) ? false : instance.m_isFinish; }
        set
        {
            if (instance == null)
            {
                return;
            }
            instance.m_isFinish = value;
        }
    }

    /// <summary>
    /// Set by IEGameOver when the player cannot or will not continue; IEPlay then stops before
    /// running its next command.
    /// </summary>
    public static bool IsGameOver
    {
        get { return (instance == null) ? false : instance.m_isGameOver; }
        set
        {
            if (instance == null)
            {
                return;
            }
            instance.m_isGameOver = value;
        }
    }

    /// <summary>
    /// True only while the enemy-defeat wait is counting enemies.
    /// </summary>
    public static bool IsEntryNPC
    {
        get { return (instance == null) ? false : instance.m_isEntryNPC; }
    }

    /// <summary>
    /// Set when the enemy-defeat wait finishes on the last wave; it stops IEUpdateCharacter and
    /// makes IEGameOver idle.
    /// </summary>
    public static bool IsClear
    {
        get { return (instance == null) ? false : instance.m_isClear; }
    }

    /// <summary>
    /// Counts the ●WAVE commands run so far; IEStage resets it to 0 before play.
    /// </summary>
    public static int WaveNow
    {
        get { return (instance == null) ? 0 : instance.m_waveNow; }
    }
    /// <summary>
    /// Highest Wave value found in the enemy list after parsing, 0 without an instance.
    /// </summary>
    public static int WaveMax
    {
        get { return (instance == null) ? 0 : instance.m_waveMax; }
    }

    /// <summary>
    /// Set when the start command completes, so a second start line is skipped.
    /// </summary>
    public static bool IsStart
    {
        get { return (instance == null) ? false : instance.m_isStart; }
        set
        {
            if (instance == null)
            {
                return;
            }
            instance.m_isStart = value;
        }
    }
    /// <summary>
    /// Stage root transform; IEUpdateCharacter parents every character model to it.
    /// </summary>
    public static Transform Root
    {
        get { return (instance == null) ? null : instance.transform; }
    }

    /// <summary>
    /// Reports Single when no instance exists.
    /// </summary>
    public static HERO.StageMode StageMode
    {
        get { return (instance == null) ? HERO.StageMode.Single : instance.m_stageMode; }
    }


    /// <summary>
    /// Play
    /// ステージを開始
    /// </summary>
    public static StageManager Play(GameObject parent, string path)
    {
        // A single path is wrapped into a one-element array.
        return Play(parent, new string[] { path });
    }
    /// <summary>
    /// Only works once an instance has registered itself in Awake; Init then starts IEStage. Both
    /// paths return null, so callers reach the running stage through the static properties.
    /// </summary>
    public static StageManager Play(GameObject parent, string[] path)
    {
        if (instance == null)
        {
            return null;
        }

        instance.Init(path);

        return null;
    }



    //--------------------------
    // End classes
    private class EnemyData
    {
        /// <summary>
        /// Wave number the enemy belongs to; GetEnemyDataAllFromWave matches it against m_waveNow.
        /// </summary>
        public int Wave;
        /// <summary>
        /// Point name from a ■敵登録 line; the ●WAVE command spawns at Enemy{index} points instead of
        /// using it.
        /// </summary>
        public string Point;
        /// <summary>
        /// Enemy identifier passed on to CreateCharacter_Enemy.
        /// </summary>
        public int Enemy;
        /// <summary>
        /// Level passed to CreateCharacter_Enemy; 0 for script-registered enemies.
        /// </summary>
        public int Level;
        /// <summary>
        /// Copied to the character's IsBoss, which GetCharacterDataFromBoss and the boss gauge rely
        /// on.
        /// </summary>
        public bool Boss;

        /// <summary>
        /// Used for ■敵登録 lines; Level stays 0 and Boss stays false.
        /// </summary>
        public EnemyData(int wave, string point, int enemy)
        {
            this.Wave = wave;
            this.Point = point;
            this.Enemy = enemy;
        }

        /// <summary>
        /// Used for master enemy team rows; Point stays null.
        /// </summary>
        public EnemyData(int wave, int enemy, int level, bool boss)
        {
            this.Wave = wave;
            this.Enemy = enemy;
            this.Level = level;
            this.Boss = boss;
        }


    }


    //------------------------------------------
    // Field
    bool m_bMasterClientSwitched = false;

    /// <summary>
    /// command
    /// ステージコマンドを格納するリスト
    /// </summary>
    List<string> m_commandList;

    /// <summary>
    /// register
    /// 予約キーを格納するリスト
    /// </summary>
    Dictionary<string, object> m_registerList;

    /// <summary>
    /// Read from the stage loader in Init; Single when the loader is missing.
    /// </summary>
    HERO.StageMode m_stageMode = HERO.StageMode.Single;
    /// <summary>
    /// Team number passed to CreateCharacter_Player for each party slot.
    /// </summary>
    int m_teamNo;
    /// <summary>
    /// Quest type handed to the continue popup.
    /// </summary>
    int m_questType;
    /// <summary>
    /// Continues used so far; reset to 0 in Init and raised after each accepted continue.
    /// </summary>
    int m_retryCountNow;
    /// <summary>
    /// Allowed continues from the loader; a negative value means no limit in IsContinue.
    /// </summary>
    int m_retryCountMax;

    /// <summary>
    /// Incremented by each ●WAVE command before its enemies are looked up.
    /// </summary>
    int m_waveNow = 0;
    /// <summary>
    /// Set from the enemy list after parsing, so it only counts waves that have enemy entries.
    /// </summary>
    int m_waveMax = 0;

#pragma warning disable 0414
    bool m_isDuringBattle = false;
    bool m_isWaveMove = false;
    bool m_isPlaying = false;
    bool m_isFinish = false;
    /// <summary>
    /// Tutorial mode loads a fixed party and keeps the player's HP from running out instead of
    /// offering continues.
    /// </summary>
    bool m_isTutorial = false;
    /// <summary>
    /// Chooses Multi or Single mode for the player characters created in PlayerCharacterLoad.
    /// </summary>
    bool m_isOnlineMode = false;
    bool m_isGameOver = false;
    bool m_isEntryNPC = false;
    bool m_isClear = false;
    bool m_isStart = false;
#pragma warning restore 0414

    /// <summary>
    /// Created on the first IELoadAsset call and keyed by asset path; successful loads stay cached
    /// for the life of this component.
    /// </summary>
    Dictionary<string, UnityEngine.Object> m_cacheAsset = null;
    /// <summary>
    /// Filled from two sources: the master enemy team in Init and ■敵登録 lines parsed in IEStage.
    /// </summary>
    List<EnemyData> m_enemyList;


    //------------------------------------------
    // Method

    /// <summary>
    /// Init
    /// 初期化処理を行います
    /// </summary>
    /// <param name="path">ステージスクリプトパス</param>
    void Init(string[] path)
    {
        // Reset before both sources append, since Init may run again for a new Play call.
        m_enemyList = new List<EnemyData>();

        

        // Without a stage loader every setting keeps its default and only ■敵登録 lines will add
        // enemies.
        SceneLoader_Stage loader = SceneLoader.GetLoader<SceneLoader_Stage>() as SceneLoader_Stage;
        if (loader != null)
        {
            m_stageMode = loader.GetStageMode("StageMode");

            m_teamNo = loader.GetInt("TeamNo");
            m_questType = loader.GetInt("QuestType");
            m_retryCountNow = 0;
            m_retryCountMax = loader.GetInt("RetryCount");
            m_isTutorial = loader.GetBool("IsTutorial");
            m_isOnlineMode = loader.GetBool("IsOnlineMode");

            int enemyTeam = loader.GetInt("EnemyTeam");
            int enemyLevel = loader.GetInt("EnemyLevel");

            // Each team row expands into num identical entries; e.g. a row with wave 2, num 3 adds
            // three wave-2 enemies, all at the loader's EnemyLevel.
            List<MstEnemy.EnemyTeam> enemyTeamList = MasterDataManager.Master.m_enemy.GetTeamListFromCN(enemyTeam);
            foreach (var enemyTeamData in enemyTeamList)
            {
                for (int i = 0; i < enemyTeamData.num; i++)
                {
                    m_enemyList.Add(new EnemyData(enemyTeamData.wave, enemyTeamData.enemy_cn, enemyLevel, enemyTeamData.boss != 0));
                }
            }
        }

        // The string form of StartCoroutine passes the path array as its one argument.
        StartCoroutine("IEStage", path);
    }

    /// <summary>
    /// IEStage
    /// ステージを開始
    /// 各wave毎のコマンドを実行していきます
    /// </summary>
    IEnumerator IEStage(string[] path)
    {
        // The loading screen covers script loading and parsing and is hidden just before IEPlay
        // starts.
        NowLoadingManager.IsEnabled = true;

        string scriptText = string.Empty;
        // Scripts load one after another and their texts are joined in the given order with
        // nothing in between, so a file whose last line has no newline runs into the next file's
        // first line.
        foreach (var scriptPath in path)
        {
            yield return StartCoroutine(IEScript(scriptPath, new Action<string>((ret) =>
            {
                scriptText += ret;
            })));
        }

        ///コマンド列に変換
        m_commandList = new List<string>();
        // Parsing also appends ■敵登録 enemies to m_enemyList, so it has to come before the wave
        // maximum is computed.
        ConvertText2CommandLine(scriptText);

        // WaveMax is the highest wave among all enemy entries; e.g. entries for waves 1, 1 and 3
        // give 3.
        m_waveMax = 0;
        m_waveNow = 0;
        foreach (var i in m_enemyList)
        {
            m_waveMax = Mathf.Max(m_waveMax, i.Wave);
        }

        NowLoadingManager.IsEnabled = false;

        // IEPlay returns when ●終了 is reached outside a wave or when finish or game over stops it;
        // either way the stage is then marked finished.
        yield return StartCoroutine("IEPlay");

        m_isPlaying = false;
        m_isFinish = true;
    }

    /// <summary>
    /// IEScript
    /// Stageスクリプトを読み込み、指定されたコールバック処理に渡します
    /// </summary>
    /// <param name="path">Stageスクリプトパス</param>
    /// <param name="didEnd">コールバック処理</param>
    IEnumerator IEScript(string path, Action<string> didEnd)
    {
        // bWait is polled each frame and cleared by the callback when the asset arrives. On a load
        // error the callback shows a popup that reboots to the title and leaves bWait set, so this
        // coroutine keeps waiting until then.
        string ret = string.Empty;
        bool bWait = true;
        AssetBundleManager.GetAssetAsync(string.Format("Stage/{0}.txt", path), (asset, error) => {
            // Unity's overloaded equality makes this true once the component has been destroyed
            // before the callback fires.
            if (this == null)
            {
                return;
            }
            if (error)
            {
                PopupOK popup = PopupManager.Create<PopupOK>("PopupSystemErrorOK");
                popup.Init(string.Format("ステージスクリプト\n「{0}」\nが読み込みませんでした", path), () =>
                {
                    SceneLoader_Reboot.Load();     // リブートして再接続(タイトルへ戻る)
                }
                );
                return;
            }
            bWait = false;

            // A loaded asset that is not text destroys the whole stage object, which also stops
            // its coroutines.
            TextAsset textAsset = asset as TextAsset;
            if (textAsset == null)
            {
                Destroy(gameObject);
                return;
            }

            ret = textAsset.text;
        }, false);

        while (bWait)
        {
            yield return null;
        }

        // On success the whole script text goes to the callback, which IEStage appends to its
        // buffer.
        if (didEnd != null)
        {
            didEnd(ret);
        }
    }


    //------------------------------------------
    int GetRoomIndex(string userID)
    {
        // Outside a room every user counts as slot 1.
        if (PhotonNetwork.room == null)
        {
            return 1;
        }

        // Room custom properties P1 to P5 each hold a user ID; e.g. if P3 equals userID the result
        // is 3. Missing, empty or non-matching entries are passed over and the fallback is 1.
        for (int idx = 1; idx <= 5; idx++)
        {
            string key = "P" + idx;
            if (!PhotonNetwork.room.CustomProperties.ContainsKey(key))
            {
                continue;
            }
            if (string.IsNullOrEmpty((string)PhotonNetwork.room.CustomProperties[key]))
            {
                continue;
            }
            if (string.Compare((string)PhotonNetwork.room.CustomProperties[key], userID) == 0)
            {
                return idx;
            }
        }

        return 1;
    }
    /// <summary>
    /// Called by the network library when the master changes; the flag makes the join loop resend
    /// at once instead of waiting for its retry timer.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        m_bMasterClientSwitched = true;
    }

    /// <summary>
    /// IEPlay
    /// ステージを進行させるコルーチンです
    /// </summary>
    /// <returns></returns>
    IEnumerator IEPlay()
    {
        // The room slot becomes this client's player ID, which is also the sync ID of the join
        // data below.
        PhotonView_Player.PlayerID = GetRoomIndex(HERONetwork.UserData.UserId);
        // Resumes processing of incoming network messages so the join handshake can receive
        // replies.
        PhotonNetwork.isMessageQueueRunning = true;

        // Only the master can reopen the room; it is closed again when the stage is cleared.
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.open = true;
        }

        m_bMasterClientSwitched = false;

        /// 自身の参加待ち
        float retime = 0;
        // retime starts at 0, so the first pass sends join data at once; each send resets it to 3
        // seconds of unscaled time, so an unanswered join is retried every 3 seconds regardless of
        // time scale. The loop ends when the master sees its own entry or when IsSyncEnteringRoom
        // reports true.
        while(true)
        {
            // The master may leave early as soon as its own player data shows it entering the
            // room.
            if (PhotonNetwork.isMasterClient)
            {
                if (PhotonView_Player.OwnerPlayerData != null)
                {
                    if (PhotonView_Player.OwnerPlayerData.IsEnteringRoom)
                    {
                        break;
                    }
                }
            }

            retime -= Time.unscaledDeltaTime;

            bool bSend = false;
            if (retime <= 0)
            {
                bSend = true;
            }
            else if (m_bMasterClientSwitched)
            {
                bSend = true;
            }
            else if (PhotonNetwork.offlineMode)
            {
                bSend = true;
            }

            // Offline, the join data is sent every frame until the room reports entry.
            if (bSend)
            {
                int syncID = PhotonView_Player.PlayerID;

                var data = new SyncData_Player(syncID);
                data.Name = HERONetwork.UserData.Name;
                data.UserID = HERONetwork.UserData.UserId;
                data.RoomIndex = GetRoomIndex(HERONetwork.UserData.UserId);

                // Non-master clients join flagged as waiting for entry; where
                // OwnerPlayerData.IsEntryWait is set, later commands load the party at the
                // enemy-defeat wait instead of at the start command and skip the intro effects.
                if (PhotonNetwork.isMasterClient)
                {
                    data.IsEntryWait = false;
                }
                else
                {
                    data.IsEntryWait = true;
                }

                PhotonView_Stage.Init();
                PhotonView_Player.Init();
                PhotonView_Character.Init();

                PhotonView_Player.Send_JoinPlayer(data.SyncID, data.ToDictionary(false));
                // リトライ
                retime = 3.0f;

                m_bMasterClientSwitched = false;
            }

            if (PhotonView_Player.IsSyncEnteringRoom())
            {
                break;
            }

            yield return null;
        }


        //ローディング行数
        int loadingStartLine = 0;
        // The last ■開始処理 line in the script ends the loading bar range; -1 comes back when there
        // is none.
        int loadingEndLine = GetLineStartCommand("■開始処理");


        // The bar starts at 0 and is driven by the command line in the loop below.
        NowLoadingManager.IsProgress = true;
        NowLoadingManager.SetProgress(0);

        // Lockstep loop: this client's CommandLine trails the stage-wide CommandLine. While
        // behind, it advances one line per pass and runs that line; when level, it waits until all
        // players report that line and no stage event plays, after which the master raises the
        // stage line by one and every client follows on a later pass.
        while (true)
        {
            /// 全員がロードしたら処理開始
            if (!PhotonView_Player.IsSyncEnteringRoom())
            {
                Debug.Log("***SyncWait:00");
                yield return null;
                continue;
            }

            // The sync gate only applies once this client has caught up; a client still behind
            // advances without waiting for others.
            if (PhotonView_Player.OwnerPlayerData.CommandLine >= PhotonView_Stage.StageData.CommandLine)
            {
                if (!PhotonView_Player.IsSyncComandLine(PhotonView_Stage.StageData.CommandLine))
                {
                    Debug.Log("***SyncWait:10");
                    yield return null;
                    continue;
                }

                if(StageEventManager.IsPlaying)
                {
                    Debug.Log("***SyncWait:Event");
                    yield return null;
                    continue;
                }
            }

            // The line is advanced before it is read, so the command run on this pass is the one
            // at the new value.
            if (PhotonView_Player.OwnerPlayerData.CommandLine < PhotonView_Stage.StageData.CommandLine)
            {
                PhotonView_Player.OwnerPlayerData.CommandLine += 1;
            }
            else
            {
                // Only the master moves the stage line; other clients spin here until the change
                // reaches them.
                if (PhotonNetwork.isMasterClient)
                {
                    PhotonView_Stage.StageData.CommandLine += 1;
                    Debug.Log("***SyncWait:20");
                    yield return null;
                    continue;
                }
                else
                {
                    Debug.Log("***SyncWait:30");
                    yield return null;
                    continue;
                }
            }

            // ロード進捗を進める
            if (NowLoadingManager.IsProgress)
            {
                // プログレスバーをもうすぐ終了するくらいまでにはしとく
                if (PhotonView_Player.OwnerPlayerData.CommandLine > loadingEndLine)
                {
                    NowLoadingManager.IsProgress = false;
                }
                else
                {
                    float rate = (float)(PhotonView_Player.OwnerPlayerData.CommandLine - loadingStartLine) / (float)(loadingEndLine - loadingStartLine);
                    NowLoadingManager.SetProgress(rate);
                }
            }


            string[] command = GetCommandFromLine(PhotonView_Player.OwnerPlayerData.CommandLine);

            // Blank lines split into no fields and lines beginning with // are comments; both are
            // passed over with the line already counted.
            if (command.Length <= 0)
            {
                continue;
            }
            if (command[0].IndexOf("//") == 0)
            {
                continue;
            }
            Debug.Log(string.Format("{0}:***StageCommand:{1}", PhotonView_Player.OwnerPlayerData.CommandLine, command[0]));

            ///スキップモードか
            bool bSkipMode = (PhotonView_Player.OwnerPlayerData.CommandLine < PhotonView_Stage.StageData.CommandLine);

            /// スキップモードの場合は必要なコマンドだけ実行
            if (bSkipMode)
            {
                // Skip mode applies while this client is still behind the stage line, as when
                // joining late. Only wave counting, wave ends, BGM, the start command, scene
                // loading and wave effects run normally; the wave start and defeat-wait commands
                // only set the battle flag, and everything else is skipped.
                if (command[0] == "●WAVE" ||
                    command[0] == "●終了" ||
                    command[0] == "■BGM再生" ||
                    command[0] == "■開始処理" ||
                    command[0] == "■シーン読み込み" ||
                    command[0] == "■WAVE効果")
                {
                }
                else if (command[0] == "■WAVE開始演出")
                {
                    m_isDuringBattle = true;
                    continue;
                }
                else if (command[0] == "■敵撃破待ち")
                {
                    m_isDuringBattle = false;
                    continue;
                }
                else
                {
                    continue;
                }
            }

            // Checked after the skip filter so a finished or lost stage stops before it runs its
            // next command.
            if (IsFinish)
            {
                yield break;
            }
            if (IsGameOver)
            {
                yield break;
            }


            // Inside a wave this only closes the wave; outside one it leaves the loop and ends the
            // stage.
            if (command[0] == "●終了")
            {
                /// ポップアップを開いていたら強制的に閉じる
                PopupStrategyChange.Close();



                if (PhotonView_Stage.StageData.IsDuringWave)
                {
                    /// Waveイベント終了
                    PhotonView_Stage.StageData.IsDuringWave = false;
                }
                else
                {
                    /// 終わり
                    break;
                }
            }
            else if (command[0] == "■秒数待ち")
            {
                // Waits in real time, unaffected by time scale; the argument is parsed directly
                // without a register lookup.
                float sec = float.Parse(command[1]);
                yield return new WaitForSecondsRealtime(sec);
            }
            else if (command[0] == "■フェードイン")
            {
                // Defaults to 0.5 seconds when the line has no argument.
                float duration = (command.Length <= 1) ? 0.5f : GetRegisterFloat(command[1]);
                FadeManager.FadeIn(duration);
            }
            else if (command[0] == "■フェードアウト")
            {
                float duration = (command.Length <= 1) ? 0.5f : GetRegisterFloat(command[1]);
                FadeManager.FadeOut(duration, null, true);
            }
            else if (command[0] == "■フェードカラー")
            {
                // Missing channels default to 0 and alpha is fixed at 1; e.g. "■フェードカラー 1" gives
                // pure red.
                float r = (command.Length <= 1) ? 0.0f : GetRegisterFloat(command[1]);
                float g = (command.Length <= 2) ? 0.0f : GetRegisterFloat(command[2]);
                float b = (command.Length <= 3) ? 0.0f : GetRegisterFloat(command[3]);
                FadeManager.Color = new UnityEngine.Color(r, g, b, 1.0f);
            }
            else if (command[0] == "■タイムスケール")
            {
                // The event time scale takes the argument as given; a missing argument throws when
                // indexing.
                StageTimeScaleManager.EventTimeScale = GetRegisterFloat(command[1]);
            }
            else if (command[0] == "■シネマ再生")
            {
                // The UI is hidden and the loading screen shown while the cinema scene starts; two
                // frames pass before the loading screen is turned off again.
                string chinemaPath = GetRegisterString(command[1]);

                StageUIManager.IsEnabled = false;

                NowLoadingManager.IsEnabled = true;
                var loader = SceneLoader_Cinema.Load(chinemaPath);
                yield return null;
                yield return null;

                NowLoadingManager.IsEnabled = false;

                // The UI comes back only after the loader reference compares equal to null.
                while (loader != null)
                {
                    yield return null;
                }
                StageUIManager.IsEnabled = true;
            }
            else if (string.Compare(command[0], "■BGM再生") == 0)
            {
                // The BGM name is passed as written, without a register lookup.
                BGMManager.Play(command[1], true);
            }
            else if (string.Compare(command[0], "■BGM停止") == 0)
            {
                // The fade-out time defaults to 0 without an argument.
                float fadeOutTime = (command.Length <= 1) ? 0 : GetRegisterFloat(command[1]);
                BGMManager.Stop(fadeOutTime);
            }
            else if (command[0] == "■開始処理")
            {
                // Runs once per stage; any later start line is skipped.
                if (IsStart)
                {
                    continue;
                }

                /// FieldManagerの初期化
                FieldManager.Init();

                /// キャラクター更新
                StartCoroutine("IEUpdateCharacter");


                // Clients waiting for entry skip loading their party here and load it at the
                // enemy-defeat wait.
                if (!PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    PlayerCharacterLoad();
                }

                /// 全員ロード
                yield return StartCoroutine("IECharacterAllReadyWait");
                // One more frame passes after every model exists before the game-over watcher
                // starts and play begins.
                yield return null;


                /// ゲームオーバーコルーチン開始
                StartCoroutine("IEGameOver");

                /// スタート
                m_isPlaying = true;
                IsStart = true;
            }
            else if (command[0] == "●WAVE")
            {
                // waveState goes to FieldManager.UpdateWave; because m_waveNow counts ●WAVE lines,
                // the n-th ●WAVE selects enemies whose Wave is n.
                int waveState = GetRegisterInt(command[1]);

                {
                    /// 実行WAVEキャラクター生成
                    m_waveNow++;
                }

                // A wave without enemies jumps to its matching ●終了; the master moves the stage
                // line there too so every client jumps. IsDuringWave stays false, and the next
                // pass moves past the ●終了 without running it.
                List<EnemyData> enemyDataAll = GetEnemyDataAllFromWave(m_waveNow);
                if (enemyDataAll.Count <= 0)
                {
                    /// データがなかったら終了位置まで移動

                    var line = GetLineEndCommand(PhotonView_Player.OwnerPlayerData.CommandLine);
                    PhotonView_Player.OwnerPlayerData.CommandLine = line;
                    if (PhotonNetwork.isMasterClient)
                    {
                        PhotonView_Stage.StageData.CommandLine = PhotonView_Player.OwnerPlayerData.CommandLine;
                    }
                }
                else
                {

                    ///Waveイベント開始
                    PhotonView_Stage.StageData.IsDuringWave = true;



                    /// FieldManagerのWave更新
                    FieldManager.UpdateWave(waveState);



                    // Wave state and field updates happen on every client, even in skip mode, but
                    // only the master outside skip mode creates the enemies and sends them out.
                    if (bSkipMode)
                    {
                        continue;
                    }

                    if (!PhotonNetwork.isMasterClient)
                    {
                        continue;
                    }


                    ///Enemyデータを更新
                    int index = 1;

                    foreach (var enemyData in enemyDataAll)
                    {
                        // Enemy sync IDs set bit 30, put the wave number from bit 8 up and the
                        // index in the low byte; e.g. wave 2, index 3 gives 0x40000203. Spawn
                        // points are Enemy1, Enemy2 and so on, by index.
                        int syncID = 0x40000000 | (m_waveNow << 8) | index;
                        int enemyID = enemyData.Enemy;
                        int enemyLevel = enemyData.Level;
                        string enemyPoint = string.Format("Enemy{0}", index);

                        SyncData_Character characterData = PhotonView_Character.CreateCharacter_Enemy(syncID, enemyID, enemyLevel, enemyPoint);
                        characterData.IsBoss = enemyData.Boss;
                        PhotonView_Character.Send_CharacterData(characterData.SyncID, characterData.ToDictionary());

                        index += 1;
                    }
                }
            }
            else if (command[0] == "■WAVE効果")
            {
                int waveState = GetRegisterInt(command[1]);
                string effectName = GetRegisterString(command[2]);

                // Only the 燃焼 effect is handled; height and scale are passed with the flag set
                // only when the line has at least five fields, otherwise zeros go with the flag
                // cleared.
                if (effectName == "燃焼")
                {
                    float setHeight = 0.0f;
                    float setScale = 0.0f;
                    bool setFlag = false;
                    if (command.Length > 4)
                    {
                        setHeight = GetRegisterFloat(command[3]);
                        setScale = GetRegisterFloat(command[4]);
                        setFlag = true;

                    }
                    FieldManager.WaveEffectStart(waveState, 1, setHeight, setScale, setFlag);
                }
            }
            else if (command[0] == "■WAVE移動")
            {
                // Clients still waiting for entry skip the whole move.
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    continue;
                }

                ///前のWAVEのエフェクトを破棄しておく
                var keyList = new List<int>(PhotonView_Character.CharacterList.Keys);
                // Iterates over a copy of the keys, so the dictionary can change during the calls
                // without breaking the loop.
                foreach (var syncID in keyList)
                {
                    var characterSync = PhotonView_Character.GetCharacterDataFromSyncID(syncID);
                    if (characterSync == null)
                    {
                        continue;
                    }
                    if (characterSync.CharacterController == null)
                    {
                        continue;
                    }
                    characterSync.CharacterController.DestroyEffectObj();
                }

                // The battle log is cleared before the move starts.
                StageLogManager.ClearLog();

                StageUIManager.IsEnabled = false;
                m_isPlaying = false;

                // IEWaveMove returns only after every walking character has arrived, so the script
                // does not continue mid-walk.
                m_isWaveMove = true;
                yield return StartCoroutine(IEWaveMove());
                m_isWaveMove = false;
                m_isPlaying = true;

                StageUIManager.IsEnabled = true;
            }
            else if (command[0] == "■WAVE入場演出")
            {
                // Waits until every enabled character has a model and then shows them all.
                yield return StartCoroutine("IECharacterAllReadyWait");

                /// Wave情報表示
                StageInfo.SetWaveInfo(WaveNow, WaveMax);

                var enemyList = GetEnemyDataAllFromWave(m_waveNow);
                StageInfo.SetEnemyInfo(enemyList.Count);

                // Clients waiting for entry skip the entrance playable and only place their own
                // enabled Multi-mode characters on their Player{TeamIndex} points.
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    var playerKeyList = new List<int>(PhotonView_Character.CharacterList.Keys);
                    foreach (var syncID in playerKeyList)
                    {
                        var data = PhotonView_Character.GetCharacterDataFromSyncID(syncID);
                        if (data == null)
                        {
                            continue;
                        }
                        if (!data.IsEnabled)
                        {
                            continue;
                        }
                        if (!data.IsOwner)
                        {
                            continue;
                        }
                        if (data.Mode != (int)StageMode.Multi)
                        {
                            continue;
                        }

                        string pointName = string.Format("Player{0}", data.TeamIndex);
                        FieldPoint fieldPoint = FieldManager.GetPoint(pointName);
                        if (fieldPoint != null)
                        {
                            data.Position = fieldPoint.Position;
                            data.Rotation = fieldPoint.Rotation;

                            data.CharacterController.transform.position = data.Position;
                            data.CharacterController.transform.rotation = data.Rotation;
                        }
                    }
                }
                else
                {
                    /// 演出まで待つ
                    yield return new WaitForSeconds(0.1f);

                    /// 演出
                    FadeManager.ImageFadeIn();

                    // The named playable must exist in the field, as it is used here without a
                    // null check.
                    string playableName = GetRegisterString(command[1]);
                    var playable = FieldManager.GetPlayable(playableName);
                    playable.PlayerInit();
                    playable.Play();
                    // Waits the playable's duration in scaled time, then stops it.
                    yield return new WaitForSeconds(playable.GetDuration());
                    playable.Stop();
                }
            }
            else if (command[0] == "■WAVE退場演出")
            {
                // Play is paused and the UI hidden for the length of the exit playable.
                StageUIManager.IsEnabled = false;
                m_isPlaying = false;

                string playableName = GetRegisterString(command[1]);
                var playable = FieldManager.GetPlayable(playableName);
                playable.PlayerInit();
                playable.Play();
                yield return new WaitForSeconds(playable.GetDuration());
                playable.Stop();

                m_isPlaying = true;
                StageUIManager.IsEnabled = true;
            }


            else if (command[0] == "■WAVE開始演出")
            {
                yield return StartCoroutine("IECharacterAllReadyWait");

                // Clients waiting for entry only mark the battle as running and skip the intro.
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    m_isDuringBattle = true;
                }
                else
                {
                    /// PartnerシンボルスキルはWave開始前に発動させる
                    for (int i = 1; i <= 3; i++)
                    {
                        // Team positions 1 to 3: every enabled relation passive is flagged active
                        // before the relation event plays.
                        var data = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
                        if (data == null)
                        {
                            continue;
                        }
                        foreach (var passiveSkill in data.PassiveSkillList)
                        {
                            if (!passiveSkill.Value.IsEnabled)
                            {
                                continue;
                            }
                            if (!passiveSkill.Value.IsRelation)
                            {
                                continue;
                            }
                            passiveSkill.Value.IsActivate = true;
                        }
                    }

                    // The relation event is played for the leader character.
                    yield return StageEventManager.Relation(PhotonView_Character.LeaderCharacter);


                    ///　タップブロックを有効化
                    TapBlockManager.IsEnabled = true;
                    // The UI is enabled under a tap block, and one frame later its buttons are
                    // disabled until the wave and start effects have played.
                    StageUIManager.IsEnabled = true;

                    yield return null;
                    StageUIManager.BtnInteractable = false;

                    /// Wave情報表示
                    StageInfo.SetWaveInfo(WaveNow, WaveMax);

                    var enemyList = GetEnemyDataAllFromWave(m_waveNow);
                    StageInfo.SetEnemyInfo(enemyList.Count);


                    /// スタート演出
                    yield return StageEventManager.PlayWave(m_waveNow, m_waveMax);
                    yield return StageEventManager.PlayStart();

                    ///　タップブロックを無効化
                    TapBlockManager.IsEnabled = false;
                    StageUIManager.BtnInteractable = true;

                    // The battle counts as running only after the effects, just before wave-start
                    // skills fire.
                    m_isDuringBattle = true;


                    /// WaveStart
                    StageSkillManager.ActivateWaveStart();
                }
            }
            else if (command[0] == "■敵撃破待ち")
            {
                /// オンラインの場合はプレイヤー参加待ち
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    // Late entry: the party loads here, the player character is placed at its
                    // Player{TeamIndex} point and an entry event is sent, then the loop below
                    // waits until that character's IsEntryWait clears.
                    StageUIManager.IsEnabled = true;
                    PlayerCharacterLoad();

                    var characterSync = PhotonView_Character.PlayerCharacter;
                    characterSync.IsEntryWait = true;

                    string pointName = string.Format("Player{0}", characterSync.TeamIndex);
                    FieldPoint fieldPoint = FieldManager.GetPoint(pointName);
                    if (fieldPoint != null)
                    {
                        characterSync.Position = fieldPoint.Position;
                        characterSync.Rotation = fieldPoint.Rotation;
                        PhotonView_Character.Send_CharacterData(characterSync.SyncID, characterSync.ToDictionary());
                        PhotonView_Stage.Send_StageEventCharacterEntry((int)characterSync.SyncID, fieldPoint.Position, fieldPoint.Rotation);
                    }

                    while (characterSync.IsEntryWait)
                    {
                        // Offline, the entry event is sent again every frame until a CS or CE sync
                        // flag for this sync ID is set.
                        if (PhotonNetwork.offlineMode)
                        {
                            if (!PhotonView_Player.OwnerPlayerData.GetSyncFlag("CS" + characterSync.SyncID) &&
                                !PhotonView_Player.OwnerPlayerData.GetSyncFlag("CE" + characterSync.SyncID))
                            {
                                PhotonView_Stage.Send_StageEventCharacterEntry((int)characterSync.SyncID, fieldPoint.Position, fieldPoint.Rotation);
                            }
                        }
                        yield return null;
                    }
                }


                // Marks the span in which enemies are being counted for the defeat wait.
                m_isEntryNPC = true;


                /// ボス待機時にボスゲージ表示
                var characterBoss = PhotonView_Character.GetCharacterDataFromBoss();
                // The boss gauge is set up only when a boss character is present.
                if (characterBoss != null)
                {
                    BossStatus.Init(characterBoss);
                }

                /// カメラターゲットを初期化
                Transform target1 = null;
                // Camera targets for the finish event start on the player and are replaced on each
                // pass by the last living enemy found, so they end on the last enemy counted
                // before the wait ended.
                Transform target2 = null;
                if (PhotonView_Character.PlayerCharacter == null)
                {
                }
                else if (PhotonView_Character.PlayerCharacter.CharacterController != null)
                {
                    target1 = PhotonView_Character.PlayerCharacter.CharacterController.LookAtTop;
                    target2 = PhotonView_Character.PlayerCharacter.CharacterController.LookAtBottom;
                }

                // count is how many enemies may remain; with no argument the wait lasts until no
                // enabled enemy has HP above 0. E.g. count 1 ends when one living enemy is left.
                int count = (command.Length <= 1) ? 0 : GetRegisterInt(command[1]);
                while (true)
                {
                    // Counting is held off while any character waits for entry or while the player
                    // character is missing, has no HP, is dead or has no model.
                    if (PhotonView_Character.IsEntryWait())
                    {
                        yield return null;
                        continue;
                    }

                    if (PhotonView_Character.PlayerCharacter == null)
                    {
                        yield return null;
                        continue;
                    }
                    if (PhotonView_Character.PlayerCharacter.HP <= 0)
                    {
                        yield return null;
                        continue;
                    }
                    if (PhotonView_Character.PlayerCharacter.IsDead)
                    {
                        yield return null;
                        continue;
                    }
                    if (PhotonView_Character.PlayerCharacter.CharacterController == null)
                    {
                        yield return null;
                        continue;
                    }
                    int tmp = 0;
                    foreach (var character in PhotonView_Character.CharacterList.Values)
                    {
                        if (!character.IsEnabled)
                        {
                            continue;
                        }
                        if (character.HP <= 0)
                        {
                            continue;
                        }
                        if (character.Mode != (int)StageMode.Enemy)
                        {
                            continue;
                        }

                        if (character.CharacterController != null)
                        {
                            target1 = character.CharacterController.LookAtTop;
                            target2 = character.CharacterController.LookAtBottom;
                        }
                        tmp++;
                    }
                    if (tmp <= count)
                    {
                        break;
                    }


                    yield return null;
                }

                m_isEntryNPC = false;
                StageUIManager.IsEnabled = false;

                // On the last wave the stage is cleared: the room is closed to new joins and the
                // finish event plays.
                if (m_waveNow >= m_waveMax)
                {
                    m_isClear = true;

                    PhotonNetwork.room.open = false;

                    /// 切断したユーザーを通知
                    if (PhotonNetwork.offlineMode)
                    {
                    }
                    else if (PhotonNetwork.isMasterClient)
                    {
                        // Only the master, and only online, logs the enabled players flagged as
                        // leaving.
                        foreach (var data in PhotonView_Player.PlayerList.Values)
                        {
                            if (!data.IsEnabled)
                            {
                                continue;
                            }
                            if (!data.IsLeaving)
                            {
                                continue;
                            }
                            StageLog.AddDisconnectUser(data.UserID);
                        }
                    }

                    // The finish event is given the camera targets chosen during the wait.
                    yield return StageEventManager.StageFinish(target1, target2);
                    m_isDuringBattle = false;
                }
                else
                {
                    /// 全滅待ち
                    while (true)
                    {
                        // Not the last wave: counts enabled characters not waiting for entry whose
                        // HP is 0 or less, of any mode, and leaves once that count is at most
                        // count.
                        int tmp = 0;
                        foreach (var character in PhotonView_Character.CharacterList.Values)
                        {
                            if (!character.IsEnabled)
                            {
                                continue;
                            }
                            if (character.IsEntryWait)
                            {
                                continue;
                            }
                            if (character.HP > 0)
                            {
                                continue;
                            }
                            tmp++;
                        }
                        if (tmp <= count)
                        {
                            break;
                        }



                        yield return null;
                    }
                    m_isDuringBattle = false;
                }

                ///ウェーブ中に倒れるのを防ぐ
                yield return new WaitForSeconds(0.1f);

                /// プレイヤーキャラクターが生存するまで待つ
                while (true)
                {
                    // After a clear this ends at once; otherwise the script waits until the player
                    // character exists with HP above 0.
                    if (m_isClear)
                    {
                        break;
                    }
                    if (PhotonView_Character.PlayerCharacter == null)
                    {
                        yield return null;
                        continue;
                    }
                    if (PhotonView_Character.PlayerCharacter.HP <= 0)
                    {
                        yield return null;
                        continue;
                    }
                    break;
                }
            }
            else if (command[0] == "■敵死亡待ち")
            {
                // Counts characters in Enemy mode with HP above 0, without checking IsEnabled, and
                // ends once at most count remain.
                int count = (command.Length <= 1) ? 0 : GetRegisterInt(command[1]);
                while (true)
                {
                    int tmp = 0;
                    foreach (var character in PhotonView_Character.CharacterList.Values)
                    {
                        if (character.HP <= 0)
                        {
                            continue;
                        }
                        if (character.Mode != (int)StageMode.Enemy)
                        {
                            continue;
                        }
                        tmp++;
                    }
                    if (tmp <= count)
                    {
                        break;
                    }

                    yield return null;
                }
            }
            else if (command[0] == "■シーン読み込み")
            {
                NowLoadingManager.IsEnabled = true;
                bool bError = false;
                // Loads the named scene through the asset bundle manager behind the loading
                // screen.
                yield return AssetBundleManager.LoadLevelAsync(string.Format("{0}", command[1]), true, isError =>
                {
                    bError = isError;
                });
                NowLoadingManager.IsEnabled = false;
            }
            else if (command[0] == "■チュートリアル再生")
            {
                string name = GetRegisterString(command[1]);
                // The script waits until the named tips sequence has finished.
                yield return TutorialManager.TipsPlay(name);
            }

            else if (command[0] == "■勝利演出")
            {
                // Clients waiting for entry load their party first so the victory has a player
                // character to move.
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    PlayerCharacterLoad();
                }

                string playableName = GetRegisterString(command[1]);
                var playable = FieldManager.GetPlayable(playableName);
                // The player is moved to the playable's transform only if the playable exists; the
                // victory event plays either way.
                if (playable != null)
                {
                    PhotonView_Character.PlayerCharacter.CharacterController.transform.position = playable.transform.position;
                    PhotonView_Character.PlayerCharacter.CharacterController.transform.rotation = playable.transform.rotation;
                }

                yield return StageEventManager.CharacterVictory(PhotonView_Character.PlayerCharacter);
            }

            else if (command[0] == "■ボス登場演出")
            {
                // Clients waiting for entry skip the boss entrance.
                if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
                {
                    continue;
                }

                yield return StartCoroutine("IEBossEnter");
            }





            else
            {
                // Unknown commands, including ■敵登録 lines left in the list, are logged and passed
                // over.
                Debug.Log("***Command NotFound:" + command[0]);
            }
        }
    }

    /// <summary>
    /// プレイヤーキャラクターのロード
    /// </summary>
    void PlayerCharacterLoad()
    {
        // Tutorial: a fixed three-member party is built from the values below, each passed to
        // CharacterData with 100.
        if (m_isTutorial)
        {
            /// チュートリアル
            Dictionary<int, int> playerTutorial = new Dictionary<int, int>()
            {
                { 1, 999999990 },
                { 2, 999999995 },
                { 3, 999999996 },
            };


            for (int i = 1; i < 4; i++)
            {
                if (!playerTutorial.ContainsKey(i))
                {
                    continue;
                }

                var data = new CharacterData((int)playerTutorial[i], 100);
                for (int idx = 1; idx <= 3; idx++)
                {
                    // Each special move in slots 1 to 3 that exists is updated with the energy
                    // attribute master data gives for its skill.
                    SkillData skill = data.GetSpecialMoveSkillData(idx);
                    if (skill != null)
                    {
                        var attr = (EnergyAttr)MasterDataManager.Master.m_energy.GetAttrFromSkillCN(skill.CN);
                        skill.UpdateAttr((int)attr); // コスト変化
                    }
                }


                // Tutorial characters go straight into the list as Player mode, team 1, indexes 1
                // to 3; ActivateEventSpecial and the HP and SP fill below apply only to the normal
                // party.
                var characterSync = new SyncData_Character(PhotonView_Character.GetCharacterSyncIDFromTeamIndex(i), data);
                characterSync.Mode = (int)StageMode.Player;
                characterSync.Team = 1;
                characterSync.TeamIndex = i;
                PhotonView_Character.CharacterList[characterSync.SyncID] = characterSync;
            }
        }
        else
        {
            // Normal party: slots 1 to 3 of the selected team in Multi mode online or Single mode
            // offline; empty slots come back null and are skipped.
            for (int i = 1; i <= 3; i++)
            {
                var characterSync = PhotonView_Character.CreateCharacter_Player(m_teamNo, i, m_isOnlineMode ? (int)StageMode.Multi : (int)StageMode.Single);
                if (characterSync == null)
                {
                    continue;
                }

                // The leader takes the room slot as its TeamIndex; e.g. room slot 2 later places
                // it at point Player2. The other members keep 2 and 3.
                if (i == 1)
                {
                    characterSync.TeamIndex = PhotonView_Player.OwnerPlayerData.RoomIndex;
                }
                else
                {
                    characterSync.TeamIndex = i;
                }
                characterSync.UserID = HERONetwork.UserData.UserId;
                PhotonView_Character.CharacterList[characterSync.SyncID] = characterSync;

                StageSkillManager.ActivateEventSpecial(characterSync);

                // HP and SP are filled after ActivateEventSpecial, so they use HPMax and SPMax as
                // they stand after that call.
                characterSync.HP = characterSync.HPMax;
                characterSync.SP = characterSync.SPMax;
            }
        }

        StagePlayerCharacter.Init();

        // Control starts on the leader character.
        PhotonView_Character.PlayerCharacter = PhotonView_Character.LeaderCharacter;
    }

    /// <summary>
    /// IEUpdateCharacter
    /// キャラクターをロードして、更新するコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator IEUpdateCharacter()
    {
        // Polls the character list every frame until the stage is cleared: disabled characters
        // lose their model and enabled ones without a model get one. Each load is awaited, so
        // models load one at a time.
        while (true)
        {
            if (m_isClear)
            {
                break;
            }

            var keyList = new List<int>(PhotonView_Character.CharacterList.Keys);
            foreach (var syncID in keyList)
            {
                var characterSync = PhotonView_Character.GetCharacterDataFromSyncID(syncID);
                if (characterSync == null)
                {
                    continue;
                }
                if (!characterSync.IsEnabled)
                {
                    if (characterSync.StageCharacter != null)
                    {
                        Destroy(characterSync.StageCharacter.gameObject);
                        characterSync.StageCharacter = null;
                    }
                    continue;
                }
                if (characterSync.StageCharacter != null)
                {
                    continue;
                }

                // The lambda captures this iteration's characterSync; with worldPositionStays
                // false the spawn position and rotation become local values under the stage root.
                yield return StartCoroutine(IELoadAsset(characterSync.ModelAssetPath, asset => {
                    // On a failed load no model is made and StageCharacter stays unset, so a later
                    // pass tries again.
                    if (asset == null)
                    {
                        return;
                    }

                    GameObject newObject = Instantiate(asset, characterSync.Position, characterSync.Rotation) as GameObject;
                    newObject.transform.SetParent(transform, false);

                    // Characters waiting for entry get a hidden model; IECharacterAllReadyWait
                    // later activates every model.
                    if(characterSync.IsEntryWait)
                    {
                        newObject.SetActive(false);
                    }

                    characterSync.UpdateCharacterCtrl(newObject.GetComponent<CharacterController>());
                }) );

            }
            yield return null;
        }
    }

    /// <summary>
    /// ロード
    /// キャッシュつきのアセットバンドルロード
    /// </summary>
    /// <returns></returns>
    IEnumerator IELoadAsset(string path, Action<UnityEngine.Object> didEnd = null)
    {
        // The cache is created on first use.
        if (m_cacheAsset == null)
        {
            m_cacheAsset = new Dictionary<string, UnityEngine.Object>();
        }

        // A cache hit calls back at once without waiting a frame.
        if (m_cacheAsset.ContainsKey(path))
        {
            if (didEnd != null)
            {
                didEnd(m_cacheAsset[path]);
            }
            yield break;
        }

        // Failed loads are not cached, so a later call retries; a success is stored after the
        // callback has run.
        yield return AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            if (this == null)
            {
                return;
            }
            if (error)
            {
                if (didEnd != null)
                {
                    didEnd(null);
                }
                return;
            }
            if (didEnd != null)
            {
                didEnd(asset);
            }
            m_cacheAsset[path] = asset;
        }, false);
    }


    /// <summary>
    /// IEWaveMove
    /// ナビメッシュでWAVE移動させるコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator IEWaveMove()
    {
        // Counts walks in progress: raised for each started walk and lowered by each walk's
        // completion callback; the method ends when it is back at 0.
        int waveMoveCount = 0;
        var keyList = new List<int>(PhotonView_Character.CharacterList.Keys);
        foreach (var syncID in keyList)
        {
            var characterSync = PhotonView_Character.GetCharacterDataFromSyncID(syncID);
            if (characterSync == null)
            {
                continue;
            }
            if (!characterSync.IsEnabled)
            {
                continue;
            }
            if (characterSync.IsEntryWait)
            {
                continue;
            }
            // Only enabled Multi-mode characters that are not waiting for entry and have a
            // Player{TeamIndex} point move; the rest stay where they are.
            if (characterSync.Mode != (int)StageMode.Multi)
            {
                continue;
            }

            string pointName = string.Format("Player{0}", characterSync.TeamIndex);
            FieldPoint fieldPoint = FieldManager.GetPoint(pointName);

            /// 移動地点がなかったらスキップ
            if (fieldPoint == null)
            {
                continue;
            }

            // Waits for the model to exist before reading its transform.
            while (characterSync.StageCharacter == null)
            {
                yield return null;
            }

            // Each team slot has its own nav mesh area, TeamIndex + 10; e.g. TeamIndex 2 gives a
            // path mask of areas 0, 10 and 12, that is 1 | 1024 | 4096 = 5121.
            int meshArea = characterSync.TeamIndex + 10;

            NavMeshPath navMeshPath = new NavMeshPath();
            NavMeshHit wvSrc;

            ///現在位置から動的なベイクされた地面上の最も近いポイントを取得
            if (!NavMesh.SamplePosition(characterSync.CharacterController.transform.position, out wvSrc, 50, 1 << 10))
            {
                // When no area-10 nav mesh point lies within 50 units, or when no path is found
                // below, the character is placed on the target point instead of walking.
                characterSync.Position = fieldPoint.Position;
                characterSync.CharacterController.transform.position = characterSync.Position;
                continue;
            }

            if (!NavMesh.CalculatePath(wvSrc.position, fieldPoint.Position, 1 | (1 << 10) | (1 << meshArea), navMeshPath))
            {
                characterSync.Position = fieldPoint.Position;
                characterSync.CharacterController.transform.position = characterSync.Position;
                continue;
            }

            waveMoveCount += 1;
            // Walks run in parallel, one started per frame; the callback snaps each character to
            // the exact point and rotation when it arrives.
            StartCoroutine(IEWaveMove(characterSync, navMeshPath, () =>
            {
                characterSync.Position = fieldPoint.Position;
                characterSync.Rotation = fieldPoint.Rotation;

                characterSync.CharacterController.transform.position = characterSync.Position;
                characterSync.CharacterController.transform.rotation = characterSync.Rotation;

                waveMoveCount -= 1;
            }));

            yield return null;
        }

        // The wave-move line waits for any line already playing, then plays while the characters
        // walk.
        while (StageSerifManager.IsPlaying)
        {
            yield return null;
        }
        StageSerifManager.Play(LineType.WaveMove, null);

        // Holds until every started walk has called back.
        while (waveMoveCount != 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// IEWaveMove
    /// ナビメッシュでWAVE移動させるコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator IEWaveMove(SyncData_Character characterSync, NavMeshPath navMeshPath, Action didEnd)
    {

        // Passive skill effects are stopped before walking.
        foreach (var data in characterSync.PassiveSkillList.Values)
        {
            data.EffectStop();
        }

        /// WAVE移動
        for (int i = 1; i < navMeshPath.corners.Length; ++i)
        {
            // Segments between corners are walked in turn; a path with a single corner walks
            // nothing and only sets the final state.
            Vector3 prevPoint = navMeshPath.corners[i - 1];
            Vector3 nextPoint = navMeshPath.corners[i];
            UnityEngine.Quaternion rotation = Quaternion.FromToRotation(prevPoint, nextPoint);

            // Default playable name for plain segments; a nav mesh link crossed by the segment
            // supplies its own.
            string playableName = "0002";

            var navMeshLink = FieldManager.GetPassingNavMeshLink(prevPoint, nextPoint);
            if (navMeshLink == null)
            {
            }
            else
            {
                playableName = navMeshLink.PassingPlayableName;
            }

            // 移動アニメ再生

            PlayableDirector playable = characterSync.CharacterController.GetPlayable(playableName);
            characterSync.CharacterController.Play(playableName, CharacterController.PlayableTag.State);
            // Without that playable the character jumps to the next corner through the assignment
            // after the branch.
            if (playable == null)
            {
                /// 普通に移動
            }
            else if (playable.extrapolationMode == DirectorWrapMode.Loop)
            {
                // Looping playable: the character steps toward the corner each frame until the
                // remaining distance fits in one step, replaying the state each pass.
                while (true)
                {
                    Vector3 vec = nextPoint - characterSync.CharacterController.transform.position;
                    Quaternion rot = Quaternion.Euler(0, Mathf.Atan2(vec.x, vec.z) * Mathf.Rad2Deg, 0);

                    {
                        characterSync.CharacterController.Play(playableName, CharacterController.PlayableTag.State);
                    }


                    // 6 units per second; at 60 frames per second that is 0.1 units per frame.
                    float moveSpeed = Time.deltaTime * 6.0f;
                    if (vec.magnitude > moveSpeed)
                    {
                        characterSync.CharacterController.transform.position += vec.normalized * moveSpeed;
                    }
                    else
                    {
                        characterSync.CharacterController.transform.position += vec;
                        break;
                    }


                    // Turns up to 720 degrees per second, toward the travel direction or, on a
                    // link, toward the link's rotation.
                    float turnSpeed = Time.deltaTime * 360.0f * 2.0f;
                    if (navMeshLink == null)
                    {
                        characterSync.CharacterController.transform.rotation = Quaternion.RotateTowards(characterSync.CharacterController.transform.rotation, rot, turnSpeed);
                    }
                    else
                    {
                        characterSync.CharacterController.transform.rotation = Quaternion.RotateTowards(characterSync.CharacterController.transform.rotation, navMeshLink.transform.rotation, turnSpeed);
                    }
                    Vector3 hitVector = new Vector3();
                    // Pushes away from other enabled characters closer than 1 unit: each adds its
                    // direction weighted by 1 minus the distance, and the sum is scaled by 0.1.
                    // E.g. another character 0.4 away pushes 0.06 units this frame.
                    foreach (var chara in PhotonView_Character.CharacterList.Values)
                    {
                        if (!chara.IsEnabled)
                        {
                            continue;
                        }
                        if (chara.CharacterController == null)
                        {
                            continue;
                        }
                        if (chara.SyncID == characterSync.SyncID)
                        {
                            continue;
                        }

                        var no1 = characterSync.CharacterController.transform.position - chara.CharacterController.transform.position;
                        float len = 1.0f - no1.magnitude;
                        if (len <= 0)
                        {
                            continue;
                        }
                        hitVector += no1.normalized * len;
                    }
                    characterSync.CharacterController.transform.position += hitVector * 0.1f;

                    yield return null;
                }
            }
            else
            {
                // A non-looping playable is scrubbed over a time set by segment length: speed =
                // 16·(d/20)^0.8 + 2 and time = d / speed. E.g. d 20 gives speed 18 and about 1.11
                // s; d 5 gives about 7.28 and 0.69 s.
                float distance = Vector3.Distance(nextPoint, prevPoint);
                float power = 16.0f * Mathf.Pow(distance / 20.0f, 0.8f) + 2.0f;
                float time_all = distance / power;
                float time_now = 0.0f;

                // Hold keeps the last frame while the time is set by hand below.
                playable.extrapolationMode = DirectorWrapMode.Hold;
                while (true)
                {
                    time_now += Time.deltaTime;
                    float rate = time_now / time_all;
                    if (rate >= 1.0f)
                    {
                        break;
                    }

                    Vector3 vec = nextPoint - prevPoint;
                    Quaternion rot = Quaternion.Euler(0, Mathf.Atan2(vec.x, vec.z) * Mathf.Rad2Deg, 0);
                    characterSync.CharacterController.transform.position = Vector3.Lerp(prevPoint, nextPoint, rate);


                    float turnSpeed = Time.deltaTime * 360.0f * 2.0f;
                    if (navMeshLink == null)
                    {
                        characterSync.CharacterController.transform.rotation = Quaternion.RotateTowards(characterSync.CharacterController.transform.rotation, rot, turnSpeed);
                    }
                    else
                    {
                        characterSync.CharacterController.transform.rotation = Quaternion.RotateTowards(characterSync.CharacterController.transform.rotation, navMeshLink.transform.rotation, turnSpeed);
                    }

                    // The playable's time follows the progress, so the animation ends as the
                    // segment does.
                    playable.time = playable.duration * rate;

                    yield return null;
                }
            }


            // Snaps exactly onto the corner so rounding from steps or the push does not carry over
            // to the next segment.
            characterSync.CharacterController.transform.position = nextPoint;
        }

        // The final state is set before the completion callback places the character on its point.
        characterSync.CharacterController.Play("0000", CharacterController.PlayableTag.State);

        if (didEnd != null)
        {
            didEnd();
        }
    }

    /// <summary>
    /// IECharacterAllReadyWait
    /// すべてのキャラクターが生成しきるまで待つコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator IECharacterAllReadyWait()
    {
        // Waits until every enabled character has a StageCharacter, then activates every model
        // that exists, including hidden models of characters waiting for entry.
        while (true)
        {
            bool bWait = false;
            foreach (var character in PhotonView_Character.CharacterList.Values)
            {
                if (!character.IsEnabled)
                {
                    continue;
                }
                if (character.StageCharacter != null)
                {
                    continue;
                }
                bWait = true;
                break;
            }

            if (!bWait)
            {
                break;
            }

            yield return null;
        }

        // Activation covers all characters with a controller, disabled ones included.
        foreach (var character in PhotonView_Character.CharacterList.Values)
        {
            if (character.CharacterController == null)
            {
                continue;
            }

            character.CharacterController.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// IEBossEnter
    /// ボスゲージが来たら演出を行う
    /// </summary>
    /// <returns></returns>
    IEnumerator IEBossEnter()
    {
        // Without a boss the command does nothing; otherwise it waits for the boss model and plays
        // the boss event with play paused and the UI hidden.
        var characterSync = PhotonView_Character.GetCharacterDataFromBoss();
        if( characterSync == null)
        {
            yield break;
        }

        while (characterSync.StageCharacter == null)
        {
            yield return null;
        }

        StageUIManager.IsEnabled = false;
        m_isPlaying = false;

        yield return StageEventManager.PlayBoss(characterSync);

        m_isPlaying = true;
        StageUIManager.IsEnabled = true;
    }

    /// <summary>
    /// IEGameOver
    /// 主人公が全滅したら実行されるコルーチン
    /// </summary>
    IEnumerator IEGameOver()
    {
        // Runs every frame for the rest of the stage and idles while cleared, finished, without
        // owner data or while waiting for entry.
        while (true)
        {
            if (m_isClear)
            {
                yield return null;
                continue;
            }
            if (m_isFinish)
            {
                yield return null;
                continue;
            }
            if (PhotonView_Player.OwnerPlayerData == null)
            {
                yield return null;
                continue;
            }


            if (PhotonView_Player.OwnerPlayerData.IsEntryWait)
            {
                yield return null;
                continue;
            }

            // The tutorial branch always continues: when the player is at 30% HP or below, HP is
            // refilled; e.g. 300 of 1000 gives 30 and refills.
            if (m_isTutorial)
            {
                if (PhotonView_Character.PlayerCharacter == null)
                {
                }
                else if (100 * PhotonView_Character.PlayerCharacter.HP / PhotonView_Character.PlayerCharacter.HPMax > 30)
                {
                }
                else
                {
                    PhotonView_Character.PlayerCharacter.HP = PhotonView_Character.PlayerCharacter.HPMax;
                }

                yield return null;
                continue;
            }

            bool bSkip = false;
            // While any party index 1 to 3 is enabled the stage goes on, switching control to it
            // when it is not index 1; only when none is enabled does the continue flow start.
            for(int i = 1; i <= 3; i++)
            {
                var characterSync = StagePlayerCharacter.GetCharacterSyncFromIndex(i);
                if (characterSync == null)
                {
                    continue;
                }
                if (!characterSync.IsEnabled)
                {
                    continue;
                }
                if (i != 1)
                {
                    StagePlayerCharacter.ChangeCharacter(i);
                }
                bSkip = true;
                break;
            }
            if (bSkip)
            {
                yield return null;
                continue;
            }
            


            // With no continues left, or without PayMoney, the loop ends and the stage is lost at
            // once.
            if (!IsContinue())
            {
                break;
            }

            /// お金が足りない場合はコンテニューさせない
            if (!IsEnoughPayMoneyForContinue())
            {
                break;
            }


            // Game time stops while the popup is open and is set back to 1 once it is gone.
            StageTimeScaleManager.SystemTimeScale = 0;
            bool bGameOver = false;

            StageConfigScreen.Close();
            PopupStrategyChange.Close();

            // The popup sits under the stage UI; its first callback allows pausing again and the
            // second records that the player declined.
            var popup = PopupManager.Create<PopupContinue>( "PopupContinue", StageUIManager.BaseNode);
            if (popup != null)
            {
                /// ほかのポップアップがでていたら閉じる
                PopupStrategyChange.Close();

                //このポップアップの close時に呼ばれるデリゲードデータ
                popup.Init(m_questType, m_retryCountNow, m_retryCountMax, () =>
                {
                    StagePause.CanPause = true;
                },
                () =>
                {
                    /// コンティニューせずにゲームオーバー
                    bGameOver = true;
                });
                StagePause.CanPause = false;
            }

            // Holds until the popup reference compares equal to null.
            while (popup != null)
            {
                yield return null;
            }
            StageTimeScaleManager.SystemTimeScale = 1;

            /// ゲームオーバー
            if (bGameOver)
            {
                break;
            }
            /// リトライ回数を増やす
            m_retryCountNow++;

            /// HPを回復させる
            for (int i = 1; i <= 3; i++)
            {
                // On continue the three team positions are revived with full HP and SP,
                // active-type passives get their timers reset to their effect time, and each one's
                // sync position is set to its Player{TeamIndex} point.
                var data = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
                if (data == null)
                {
                    continue;
                }
                data.HP = data.HPMax;
                data.SP = data.SPMax;
                data.IsDead = false;
                data.IsDuringPlusUltra = false;


                foreach (var passiveSkill in data.PassiveSkillList)
                {
                    if (!passiveSkill.Value.IsEnabled)
                    {
                        continue;
                    }
                    if (passiveSkill.Value.ActivateType != (int)Skill.PASSIVE_ACTIVATE_TYPE.ACTIVE)
                    {
                        continue;
                    }

                    passiveSkill.Value.CountTime = passiveSkill.Value.EffectTime;
                }


                string pointName = string.Format("Player{0}", data.TeamIndex);
                FieldPoint fieldPoint = FieldManager.GetPoint(pointName);
                if (fieldPoint != null)
                {
                    // Only the sync data is moved here; the model transform is not touched.
                    data.Position = fieldPoint.Position;
                    data.Rotation = fieldPoint.Rotation;
                }
            }

            // Control returns to party index 1.
            PhotonView_Character.PlayerCharacter = StagePlayerCharacter.GetCharacterSyncFromIndex(1);
        }

        /// 終了させる
        IsGameOver = true;
    }
    /// <summary>
    /// IsContinue
    /// クエストデータによってコンテニューが出来るかを判定する
    /// </summary>
    /// <returns></returns>
    bool IsContinue()
    {
        // A negative maximum means unlimited continues; e.g. a maximum of 2 allows continues while
        // the count is 0 or 1.
        if (m_retryCountMax < 0)
        {
            return true;
        }

        /// コンティニュー可能な回数内なら true
        return (m_retryCountNow < m_retryCountMax);
    }

    /// <summary>
    /// IsEnoughPayMoneyForContinue
    /// コンテニューが出来るだけのお金を消費しているか
    /// </summary>
    /// <returns>true:お金持ってる false:おかねない</returns>
    bool IsEnoughPayMoneyForContinue()
    {
        // At least 1 PayMoney is required; nothing is spent here.
        if (HERONetwork.UserData.PayMoney >= 1)
        {
            return true;
        }

        return false;
    }


    //------------------------------------------
    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Registers the scene instance every static member reads; the register list starts empty
        // here.
        instance = this;
        m_registerList = new Dictionary<string, object>();
    }

    /// <summary>
    /// ConvertText2CommandLine
    /// テキストを1行1コマンドに変換する
    /// </summary>
    /// <param name="text"></param>
    void ConvertText2CommandLine(string text)
    {
        // Splits on \n only, so a trailing \r stays in the line; GetCommandFromText later drops it
        // as a separator.
        string[] lines = text.Split('\n');
        foreach (var line in lines)
        {
            // ■Include anywhere in a line replaces that line with the named Resources text, parsed
            // recursively; the include line itself is not kept.
            if (line.IndexOf("■Include") != -1)
            {
                string[] command = GetCommandFromText(line);
                TextAsset includeTextData = Resources.Load("Game/Field/BattleArea/Cinema/" + command[1]) as TextAsset;
                ConvertText2CommandLine(includeTextData.text);
                continue;
            }
            // ■敵登録 lines add an enemy at parse time and also stay in the command list.
            if(line.IndexOf("■敵登録") != -1)
            {
                string[] command = GetCommandFromText(line);

                // Fields are wave, point and enemy, each resolved through the register list.
                int wave = GetRegisterInt(command[1]);
                string point = GetRegisterString(command[2]);
                int enemy = GetRegisterInt(command[3]);

                m_enemyList.Add(new EnemyData(wave, point, enemy));
            }

            // Each kept line becomes one command index, the numbering that CommandLine and
            // GetLineEndCommand work in.
            m_commandList.Add(line);
        }
    }

    /// <summary>
    /// GetCommandFromText
    /// コマンド配列取得
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    string[] GetCommandFromText(string text)
    {
        // Spaces, commas, tabs and line breaks all separate fields and empty entries are dropped;
        // e.g. "■フェードカラー 1, 0.5" gives three fields.
        char[] Separator = new char[] { ' ', ',', '\t', '\n', '\r' };

        return text.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// GetCommandFromLine
    /// コマンド配列取得
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    string[] GetCommandFromLine(int line)
    {
        // line must lie within the command list; there is no bounds check.
        return GetCommandFromText(m_commandList[line]);
    }

    /// <summary>
    /// GetLineStartCommand
    /// コマンド位置取得
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    int GetLineStartCommand(string command, string param = null)
    {
        // Returns the index of the last line whose first field equals command, and whose second
        // field equals param when one is given, or -1 when none matches.
        int ret = -1;
        for (int i = 0; i < m_commandList.Count; i++)
        {
            string[] cmds = GetCommandFromLine(i);
            if (cmds.Length < 1)
            {
                continue;
            }
            if (!cmds[0].Equals(command))
            {
                continue;
            }
            if (string.IsNullOrEmpty(param))
            {

            }
            else
            {
                if (cmds.Length < 2)
                {
                    continue;
                }
                if (!cmds[1].Equals(param))
                {
                    continue;
                }
            }

            ret = i;
        }

        return ret;
    }

    /// <summary>
    /// GetLineEndCommand
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    int GetLineEndCommand(int line)
    {
        // Scans forward from the line after line to the matching ●終了; any other command containing
        // ● opens a nested block whose own ●終了 is skipped by recursion. E.g. ●WAVE at 10, ●X at 12
        // and ●終了 at 15 and 20 return 20.
        while (true)
        {
            line += 1;
            string[] cmds = GetCommandFromLine(line);
            if (cmds.Length <= 0)
            {
                continue;
            }

            if (cmds[0] == "●終了")
            {
                break;
            }
            // Recursion returns the inner block's ●終了 line, and scanning goes on after it.
            if (cmds[0].IndexOf("●") != -1)
            {
                line = GetLineEndCommand(line);
            }
        }

        return line;
    }

    /// <summary>
    /// Unregistered names resolve to themselves, so literal values in scripts pass through
    /// unchanged.
    /// </summary>
    object GetRegister(string name)
    {
        if (!m_registerList.ContainsKey(name))
        {
            return name;
        }

        return m_registerList[name];
    }
    bool GetRegisterBool(string name)
    {
        // bool.Parse accepts true or false in any letter case and throws on anything else.
        return bool.Parse(GetRegisterString(name));
    }
    int GetRegisterInt(string name)
    {
        // E.g. an unregistered "3" parses to 3; text that is not a number throws FormatException.
        return int.Parse(GetRegisterString(name));
    }
    float GetRegisterFloat(string name)
    {
        // float.Parse uses the current culture's decimal separator.
        return float.Parse(GetRegisterString(name));
    }
    string GetRegisterString(string name)
    {
        if (!m_registerList.ContainsKey(name))
        {
            return name;
        }

        // Only int, float and string values convert; any other registered type falls back to the
        // name itself.
        if (m_registerList[name].GetType() == typeof(int))
        {
            return m_registerList[name].ToString();
        }
        else if (m_registerList[name].GetType() == typeof(float))
        {
            return m_registerList[name].ToString();
        }
        else if (m_registerList[name].GetType() == typeof(string))
        {
            return (string)m_registerList[name];
        }

        return name;
    }
    /// <summary>
    /// Returns null when the name is missing or its value is not a GameObject.
    /// </summary>
    GameObject GetRegisterGameObject(string name)
    {
        if (!m_registerList.ContainsKey(name))
        {
            return null;
        }

        return m_registerList[name] as GameObject;
    }

    /// <summary>
    /// Returns a new list on each call, empty when the wave has no entries.
    /// </summary>
    List<EnemyData> GetEnemyDataAllFromWave(int wave)
    {
        return m_enemyList.FindAll(i => i.Wave == wave);
    }



}
