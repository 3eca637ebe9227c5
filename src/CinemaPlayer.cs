/*
 * Runs a text-scripted cutscene. Play loads the script from an asset bundle and starts Cinema,
 * which splits it into lines (splicing in included files), copies the passed parameters into
 * registers, preloads every image and video the script names, then runs the ●メイン block with
 * PlayCommand and waits for it to finish or be skipped before fading out. PlayCommand reads one
 * comma-separated line at a time; blocks open with a ● line and close with ●終了, and calls, loops
 * and branches run their bodies as nested PlayCommand coroutines. Command fields go through the
 * register table: a name found there is replaced by its stored value, and any other text is used
 * as it stands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// シネマプレイヤー
/// </summary>
public class CinemaPlayer : UIBase
{
	#region Enum and Field

	// 子要素代入用変数
	public static CinemaPlayer SharedInstance;
	/// <summary>
	/// Target for ■スクリーン生成 images, ■ムービー再生 render textures and screen clip animations; ■スクリーン削除
	/// clears its image.
	/// </summary>
	public CinemaScreen m_cinemaScreen;
	/// <summary>
	/// Parent for talk windows; ●セリフ and ■ウインドウ生成 instantiate the prefab named by the window name
	/// under it.
	/// </summary>
	public GameObject CanvasRoot;
	public GameObject[] BalloonList;

	// メンバ変数
	private object[] m_list;
	/// <summary>
	/// Every raw script line after include expansion, blank and comment lines included, so an index
	/// here is the "line" that PlayCommand, GetLineStartCommand and GetLineEndCommand pass around.
	/// </summary>
	private List<string> m_commandList;
	/// <summary>
	/// Named values that commands read through GetRegister*: Play parameters, loop counters,
	/// running task coroutines, random numbers and values from SetRegister. Created once in Awake
	/// and not cleared by Play, so entries carry over between plays.
	/// </summary>
	private Dictionary<string, object> m_registerList;
	/// <summary>
	/// Objects that ■全削除 hides and destroys; that command then replaces the list with an empty one.
	/// </summary>
	private List<GameObject> m_objectList;
	private UnityEngine.SceneManagement.Scene m_activeScene;
	/// <summary>
	/// Set by the skip button; Cinema polls it once per frame.
	/// </summary>
	private bool m_bSkip;
	/// <summary>
	/// Set only when a PlayCommand that began at the ●メイン body reaches its end; Cinema polls it.
	/// </summary>
	private bool m_bFinish;
	/// <summary>
	/// True from Play until Cinema has finished its final fade-out; CinemaScene waits on it through
	/// IsPlaying.
	/// </summary>
	private bool m_bPlaying;
	/// <summary>
	/// Set by the screen button. Tap-waiting commands clear it first and then poll it, so only a
	/// tap made during the wait counts.
	/// </summary>
	private bool m_bScreenTap;
	/// <summary>
	/// Talk windows keyed by window name, which is also the prefab name.
	/// </summary>
	private Dictionary<string, CinemaWindow> m_windowList;
	/// <summary>
	/// Loaded assets keyed by register-resolved name, filled by the preload pass and read by
	/// GetAsset.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> m_assetCache;
	/// <summary>
	/// Balloons keyed by the balloon type field, not by prefab name.
	/// </summary>
	private Dictionary<string, CinemaBalloon> m_balloonList;
	/// <summary>
	/// Character views keyed by position name.
	/// </summary>
	private Dictionary<string, CinemaCharacter> m_characterList;

	#endregion

	#region Property

	/// <summary>
	/// 再生中判定
	/// </summary>
	public bool IsPlaying { get { return m_bPlaying; } }

	/// <summary>
	/// 再生終了
	/// </summary>
	public bool IsFinish { get { return m_bFinish; } }

	#endregion

	#region Public Function

	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="cinemaPath">シネマファイル</param>
	/// <param name="list">受け渡しパラメータ配列</param>
	public void Play( string cinemaPath, object[] list = null )
	{
		// 再生中フラグを立てる
		m_bPlaying = true;

		// リスト初期化
		m_windowList = new Dictionary<string, CinemaWindow>();
		// These four tables are rebuilt on each Play, while the register and object lists made in
		// Awake are kept.
		m_balloonList = new Dictionary<string, CinemaBalloon>();
		m_characterList = new Dictionary<string, CinemaCharacter>();
		m_assetCache = new Dictionary<string, UnityEngine.Object>();

		// ボタンにリスト、終了関数を追加
		GetComponentFromName<Button>("@ScreenButton", true).onClick.AddListener( delegate { m_bScreenTap = true; } );
		// A skip only ends the wait loop in Cinema, which then fades out and clears m_bPlaying;
		// this handler does not stop the PlayCommand coroutine.
		GetComponentFromName<Button>("@SkipButton", true).onClick.AddListener( delegate { m_bSkip = true; SEManager.Play( "se101" ); } );

		// パラメータをセット
		m_list = list;

		// バンドルからアセットを読み込む
		AssetBundleManager.GetAssetAsync( cinemaPath, ( UnityEngine.Object asset, bool error ) =>
		{
			// このクラスが破棄されている場合は何もしない
			if( this == null ) { return; }

			// 読み込んだファイルに失敗した場合は何もしない
			if( error ) { return; }

			// テキストアセットにキャスト
			TextAsset textAsset = asset as TextAsset;

			// シネマ開始
			StartCoroutine( "Cinema", textAsset.text );

		}, false );
	}

	/// <summary>
	/// レジスタにセット
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="value">値</param>
	public void SetRegister( string key, object value ) { m_registerList[key] = value; }

	#endregion

	#region Private Function

	/// <summary>
	/// 起動時
	/// </summary>
	private void Awake()
	{
		// レジスタリスト作成
		m_registerList = new Dictionary<string, object>();

		// オブジェクトリスト作成
		m_objectList = new List<GameObject>();
	}

	/// <summary>
	/// シネマ
	/// </summary>
	private IEnumerator Cinema( string text )
	{
		// コマンドリスト作成
		m_commandList = new List<string>();

		// テキストからコマンドラインに変換
		ConvertText2CommandLine( text );

		// メイン行取得
		int line = GetLineStartCommand( "●メイン" );

		// なければエラー
		if( line == -1 ) { Debug.LogError( "CinemaManager MainNotFoundError" ); yield break; }

		// パラメータ指定があったらレジスタに保存
		if( m_list != null )
		{
			// コマンドに分解
			string[] command = GetCommandFromLine( line - 1 );

			// パラメータの数だけループ
			for( int idx = 1; idx < command.Length; idx++ )
			{
				// GetLineStartCommand returns the line after the header, so line - 1 is the ●メイン
				// line itself, and its fields after the first name the registers. Example:
				// "●メイン,a,b" with list {5, "x"} sets a = 5 and b = "x". Names without a value are
				// left unset, and extra values are ignored.
				if( ( idx - 1 ) >= m_list.Length ) { break; }
				m_registerList[command[idx]] = m_list[idx - 1];
			}
		}

		// This preload pass scans every line, including blocks that may never run, so every image
		// or video a command could use is in the cache before playback starts. The cache key is
		// the register-resolved field text, which is what GetAsset later looks up.
		foreach( string commandLine in m_commandList )
		{
			// A line only has to contain the command text, so commented-out lines are preloaded
			// too. Registers set during playback, such as loop counters, do not exist yet, so a
			// field naming one is loaded under its literal text unless a value from an earlier
			// play is still stored.
			if( commandLine.IndexOf( "■背景変更" ) != -1 )
			{
				// コマンドに分解
				string[] command = GetCommandFromText( commandLine );
				// Example: "■背景変更,bg01" loads "Cinema/bg01.png" and caches it under "bg01", the
				// key that ■背景変更 passes to GetAsset.
				yield return StartCoroutine( LoadAsset( GetRegisterString( command[1] ), string.Format( "Cinema/{0}.png", GetRegisterString( command[1] ) ) ) );
			}
			else if( commandLine.IndexOf( "■ムービー再生" ) != -1 )
			{
				// コマンドに分解
				string[] command = GetCommandFromText( commandLine );
				// Movies use the same key rule with an .mp4 path, and ■ムービー再生 reads the cached
				// clip as a VideoClip.
				yield return StartCoroutine( LoadAsset( GetRegisterString( command[1] ), string.Format( "Cinema/{0}.mp4", GetRegisterString( command[1] ) ) ) );
			}
			else if( commandLine.IndexOf( "■スクリーン生成" ) != -1 )
			{
				// コマンドに分解
				string[] command = GetCommandFromText( commandLine );
				// Screen images share the background path pattern, so the same name used by both
				// is loaded once; LoadAsset returns early for a cached key.
				yield return StartCoroutine( LoadAsset( GetRegisterString( command[1] ), string.Format( "Cinema/{0}.png", GetRegisterString( command[1] ) ) ) );
			}
			else if( commandLine.IndexOf( "■キャラクター生成" ) != -1 )
			{
				// コマンドに分解
				string[] command = GetCommandFromText( commandLine );
				// Field 1 of ■キャラクター生成 is the position, so the image name is field 2.
				yield return StartCoroutine( LoadAsset( GetRegisterString( command[2] ), string.Format( "Cinema/{0}.png", GetRegisterString( command[2] ) ) ) );
			}
		}

		// ローディング非表示
		NowLoadingManager.IsEnabled = false;

		// シネマ開始
		StartCoroutine( "PlayCommand", line );

		// ループ
		while( true )
		{
			// スキップされたら抜ける
			if( m_bSkip ) { break; }

			// 終了したら抜ける
			if( m_bFinish ) { break; }

			// 処理完了待ち
			yield return null;
		}

		// フェードアウトしてプレイ終了
		yield return FadeManager.FadeOut( 1.0f, null, false );
		// Cleared only after the fade-out coroutine has completed, so the screen is dark when
		// CinemaScene unloads.
		m_bPlaying = false;
	}

	/// <summary>
	/// コマンド再生
	/// </summary>
	private IEnumerator PlayCommand( int line )
	{
		// 開始行を保持
		int startLine = line;

		// 行の数だけループ
		while( line < m_commandList.Count )
		{
			// 行をコマンドに変換
			string[] command = GetCommandFromLine( line );

			// 次の行に進める
			line++;

			// 記入がないならスキップ
			if( command.Length <= 0 ) { continue; }

			// コメントならスキップ
			if( command[0].IndexOf( "//" ) == 0 ) { continue; }
			// Every executed command is logged after blank and comment lines are skipped. ●終了
			// leaves the loop normally, so the check at the end can set m_bFinish; ■終了 leaves with
			// yield break, which skips that check.
			Debug.Log( "***CinemaCommand:" + command[0] );

			// 終了ならループを抜ける
			if( command[0] == "●終了" ) { break; }

			// 終了ならループを抜ける
			if( command[0] == "■終了" ) { yield break; }

			// 削除コマンド
			else if( command[0] == "■削除" )
			{
				// レジスタからオブジェクトを取得
				object obj = GetRegister( command[1] );

				// オブジェクトがなければスキップ
				if( obj == null ) { }

				// ゲームオブジェクトなら
				else if( obj.GetType() == typeof( GameObject ) )
				{
					// オブジェクトを削除
					Destroy( obj as GameObject );
				}

				// スクリプトなら
				else
				{
					// オブジェクトを削除
					Destroy( obj as Behaviour );
				}
			}
			else if( command[0] == "■全削除" )
			{
				// リストの数だけループ
				foreach( GameObject obj in m_objectList )
				{
					// 削除済みならスキップ
					if( obj == null ) { continue; }

					// 非表示にしてオブジェクトを削除
					obj.SetActive( false );
					// Entries already destroyed elsewhere show as null through Unity's overloaded
					// equality and are passed over.
					Destroy( obj );
				}

				// リスト初期化
				m_objectList = new List<GameObject>();
			}

			// 関数コール起動
			else if( command[0] == "■コール起動" )
			{
				// コール行取得
				int cmd = GetLineStartCommand( "●コール", command[1] );

				// コールが無かったらスキップ
				if( cmd == -1 ) { continue; }

				// 同期で処理開始
				yield return StartCoroutine( "PlayCommand", cmd );
			}

			// 関数タスク起動
			else if( command[0] == "■タスク起動" )
			{
				// タスク行取得
				int cmd = GetLineStartCommand( "●タスク", command[2] );

				// タスクが無かったらスキップ
				if( cmd == -1 ) { continue; }

				// 非同期で処理開始
				m_registerList[command[1]] = StartCoroutine( "PlayCommand", cmd );
			}

			// 関数タスク停止
			else if( command[0] == "■タスク停止" )
			{
				// レジスタから取得
				Coroutine task = GetRegister( command[1] ) as Coroutine;

				// 処理停止
				if( task != null ) StopCoroutine( task );
			}
			else if( command[0] == "■秒数待ち" )
			{
				// 指定秒数待つ
				float cmd = GetRegisterFloat( command[1] );
				// The field is a register name or a literal number such as "1.5", parsed by
				// float.Parse.
				yield return new WaitForSeconds( cmd );
			}
			else if( command[0] == "■フレーム数待ち" )
			{
				// 指定フレーム数待つ
				int cmd = GetRegisterInt( command[1] );
				// Frames are converted at a fixed 30 per second, so "■フレーム数待ち,45" waits 1.5
				// seconds whatever the real frame rate.
				yield return new WaitForSeconds( cmd / 30.0f );
			}
			else if( command[0] == "■フェードイン" )
			{
				// パラメータが指定されているか
				float time = ( command.Length <= 1 ) ? 0.5f : GetRegisterFloat( command[1] );

				// 指定時間までフェードインさせる
				FadeManager.FadeIn( time, null );
			}
			else if( command[0] == "■フェードアウト" )
			{
				// パラメータが指定されているか
				float time = ( command.Length <= 1 ) ? 0.5f : GetRegisterFloat( command[1] );

				// 指定時間までフェードアウトさせる
				FadeManager.FadeOut( time, null, false );
			}
			else if( command[0] == "■フェードカラー" )
			{
				// パラメータが指定されているか
				float r = ( command.Length <= 1 ) ? 0.0f : GetRegisterFloat( command[1] );
				// Missing channels default to 0 and alpha is always 1, so "■フェードカラー,1" gives
				// opaque red and the bare command gives black.
				float g = ( command.Length <= 2 ) ? 0.0f : GetRegisterFloat( command[2] );
				float b = ( command.Length <= 3 ) ? 0.0f : GetRegisterFloat( command[3] );

				// フェードの色を変更
				FadeManager.Color = new Color( r, g, b, 1.0f );
			}
			else if( string.Compare( command[0], "■BGM再生" ) == 0 )
			{
				// BGMマネージャにキューを指定して再生要求
				BGMManager.Play( command[1], true );
			}
			else if( string.Compare( command[0], "■BGM停止" ) == 0 )
			{
				// パラメータが指定されているか
				float time = ( command.Length <= 1 ) ? 0.0f : GetRegisterFloat( command[1] );

				// 指定時間までBGMを停止させる
				BGMManager.Stop( time );
			}
			else if( string.Compare( command[0], "■SE再生" ) == 0 )
			{
				// SEマネージャにキューを指定して再生要求
				SEManager.Play( command[1] );
			}
			else if( command[0] == "■背景変更" )
			{
				// パラメータからレジスタを参照
				string key = GetRegisterString( command[1] );

				// アセット読み込み
				UnityEngine.Object asset = GetAsset( key );

				// 背景を変更
				GetComponentFromName<RawImage>( "@BaseBG", true ).texture = asset as Texture;
			}
			else if( command[0] == "■スクリーンアニメ再生" )
			{
				// パラメータ取得
				string animeName = GetRegisterString( command[1] );

				// アニメーション取得
				Animation anime = GetComponent<Animation>();

				// シネマ用アニメーションを再生
				anime.Play( animeName );

				// アニメーション完了まで待つ
				while( anime.isPlaying ) { yield return null; }
			}
			else if( command[0] == "■スクリーン生成" )
			{
				// パラメータから画像名を取得
				string imgName = GetRegisterString( command[1] );

				// アセット取得
				Texture tex = GetAsset( imgName ) as Texture;

				// スクリーンにセット
				m_cinemaScreen.ScreenImage = tex;

				// スクリーンにアニメをセット
				if( command.Length > 2 )
				{
					// 読み込みアニメのセット
					string clipName = GetRegisterString( command[2] );
					// The third field is optional; without it only the image is replaced.
					m_cinemaScreen.AnimePlay( clipName );
				}
			}
			else if( command[0] == "■スクリーン削除" )
			{
				// スクリーンのセット解除
				m_cinemaScreen.ScreenImage = null;

				// ふきだしのオブジェクトを削除
				AppUtil.RemoveItems( GetComponentFromName<Transform>( "@BalloonRoot", true ).gameObject );

				// キャラクターのオブジェクトを削除
				AppUtil.RemoveItems( GetComponentFromName<Transform>( "@CharacterRoot", true ).gameObject );
			}
			else if( command[0] == "■キャラクター生成" )
			{
				// コマンドに分解
				string posName = GetRegisterString( command[1] );
				// The position name is both the table key and the layout rule. Only "右" and "左"
				// shift the new view by 180 units, and only when it is created, so a later command
				// at the same position just swaps the image.
				string imgName = GetRegisterString( command[2] );

				// 既に作成済みならインスタンス取得
				CinemaCharacter cinemaCharacter = GetCharacter( posName );

				// 生成済みならスキップ
				if( cinemaCharacter == null )
				{
					// インスタンス化
					cinemaCharacter = InstantiatePrefab( GetComponentFromName<Transform>( "@CharacterRoot", true ).gameObject, "CinemaCharacter" ).AddComponent<CinemaCharacter>();

					// キャラクターに登録
					SetCharacter( posName, cinemaCharacter );

					// 位置調整
					if( posName == "右" ) { cinemaCharacter.transform.localPosition += new Vector3( 180.0f, 0.0f, 0.0f ); }
					else if( posName == "左" ) { cinemaCharacter.transform.localPosition += new Vector3( -180.0f, 0.0f, 0.0f ); }
				}

				// アセット取得
				Texture tex = GetAsset( imgName ) as Texture;

				// インスタンスにキャラクターをセット
				cinemaCharacter.CharacterImage = tex;
			}
			else if( command[0] == "■キャラクター削除" )
			{
				// パラメータから描画位置を取得
				string posName = GetRegisterString( command[1] );

				// インスタンス取得
				CinemaCharacter cinemaCharacter = GetCharacter( posName );

				// インスタンスが存在するなら削除
				if( cinemaCharacter != null )
				{
					// オブジェクトを削除
					Destroy( cinemaCharacter.gameObject );

					// キャラクターを解除
					SetCharacter( posName, null );
				}
			}
			else if( command[0] == "●吹き出し" )
			{
				// コマンドに分解
				string balloonType = GetRegisterString( command[1] );
				string balloonPath = GetRegisterString( command[2] );
				// The name text is optional and becomes empty when the header has only two fields.
				string nameText = ( command.Length <= 3 ) ? string.Empty : GetRegisterString( command[3] );
				string serif = string.Empty;

				// ループ
				while( line < m_commandList.Count )
				{
					// 行をコマンドに変換
					string[] cmd = GetCommandFromLine( line );

					// 次の行に進める
					line++;

					// 記入がないならスキップ
					if( cmd.Length <= 0 ) { serif += "\n"; continue; }

					// 終了ならループを抜ける
					if( cmd[0] == "●終了" ) { break; }

					// セリフを加算
					if( !string.IsNullOrEmpty( serif ) ) { serif += "\n"; }
					// Only the first field of each body line is kept, because GetCommandFromText
					// splits on commas. Example: body lines "Hello", blank, "World", then ●終了 give
					// "Hello\n\nWorld". The loop also moves line past ●終了, so PlayCommand resumes
					// after the block.
					serif += cmd[0];
				}

				// Any type other than "下" uses the top prefab, while the table is still keyed by
				// the raw type text.
				string balloonName = "BalloonTop";
				if( balloonType == "上" ) { balloonName = "BalloonTop"; }
				else if( balloonType == "下" ) { balloonName = "BalloonBottom"; }

				// ビューを取得
				CinemaBalloon balloon = GetBalloon( balloonType );

				// ビューがなければ生成
				if( balloon == null )
				{
					// インスタンス化
					balloon = InstantiatePrefab( GetComponentFromName<Transform>( "@BalloonRoot", true ).gameObject, balloonName ).AddComponent<CinemaBalloon>();

					// ビューリストに登録
					SetBalloon( balloonType, balloon );
				}

				// 初期化
				balloon.Init( balloonPath, nameText, serif );

				// タップ待ち
				m_bScreenTap = false;
				// Playback holds here until the player taps.
				while( !m_bScreenTap ) { yield return null; }

				// After the tap the balloon is destroyed and unregistered, so every ●吹き出し builds a
				// new balloon.
				SEManager.Play( "se103" );

				// 吹き出しの処理完了
				Destroy( balloon.gameObject );

				// インスタンスを解除
				SetBalloon( balloonType, null );
			}
			else if( command[0] == "■吹き出し削除" )
			{
				// パラメータから描画位置を取得
				string posName = GetRegisterString( command[1] );

				// ビュー取得
				CinemaBalloon balloon = GetBalloon( posName );

				// ビューが存在するなら削除する
				if( balloon != null )
				{
					// オブジェクトを削除
					Destroy( balloon.gameObject );

					// ビューを解除
					SetBalloon( posName, null );
				}
			}
			else if( command[0] == "■ムービー再生" )
			{
				// インスタンス作成
				string videoName = GetRegisterString( command[1] );

				// ビデオプレイヤーを作成
				GameObject obj = new GameObject( "CinemaVidePlayer" );
				// Parenting under this object means the player is destroyed with the cinema.
				obj.transform.SetParent( this.transform );
				VideoPlayer videoPlayer = obj.AddComponent<VideoPlayer>();
				// playOnAwake is off so playback starts only after Prepare has finished and the
				// screen holds the render texture.
				videoPlayer.playOnAwake = false;

				// ビデオをセットするレンダーテクスチャを作成
				RenderTexture renderTexture = new RenderTexture( 640, 360, 24 );

				// ビデオプレイヤーにレンダーテクスチャをセットする
				videoPlayer.targetTexture = renderTexture;

				// ビデオプレイヤーに再生クリップ指定
				videoPlayer.clip = GetAsset( videoName ) as VideoClip;

				// オーディオソースを作成
				AudioSource audioSource = obj.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
				// Movie audio goes through the BGM mixer group, so it follows BGM volume settings.
				audioSource.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup( AudioMixerManager.Group.BGM );

				// ビデオプレイヤーにオーディオソースのトラックを１つセットする
				videoPlayer.EnableAudioTrack( 0, true );
				videoPlayer.SetTargetAudioSource( 0, audioSource );

				// セットアップ開始
				videoPlayer.Prepare();

				// セットアップ終了待ち
				while( !videoPlayer.isPrepared ) { yield return null; }

				// 画像にレンダーテクスチャをセット
				m_cinemaScreen.ScreenImage = renderTexture;

				// ビデオ再生開始
				videoPlayer.Play();
				// The fade-in starts one frame after Play and is not awaited, so it runs while the
				// movie plays.
				yield return null; // ←1フレーム待ち
				FadeManager.FadeIn( 1.0f, null );

				// 再生が終わるまで待機
				while( videoPlayer.isPlaying ) { yield return null; }

				// ビデオストップ
				FadeManager.FadeOut( 1.0f, null, true );

				// ムービーの処理完了
				videoPlayer.clip = null;
				// The fade-out is started but not awaited before the player is cleared and
				// destroyed, so the next command runs while the fade is in progress.
				videoPlayer.targetTexture = null;
				Destroy( obj );
			}
			else if( command[0] == "●セリフ" )
			{
				// コマンドに分解
				string windowName = GetRegisterString( command[1] );
				// The window name is both the prefab name and the table key; the character and
				// background fields are passed as they stand to CinemaWindow.Init.
				string characterPath = GetRegisterString( command[2] );
				string BgPath = GetRegisterString( command[3] );
				string serif = string.Empty;

				// ループ
				while( line < m_commandList.Count )
				{
					// 行をコマンドに変換
					string[] cmd = GetCommandFromLine( line );

					// 次の行に進める
					line++;

					// 記入がないならスキップ
					if( cmd.Length <= 0 ) { serif += "\n"; continue; }

					// 終了ならループを抜ける
					if( cmd[0] == "●終了" ) { break; }

					// セリフを加算
					if( !string.IsNullOrEmpty( serif ) ) { serif += "\n"; }
					// Same accumulation as ●吹き出し: blank lines add a newline, and line ends just
					// past ●終了.
					serif += cmd[0];
				}

				// ウインドウを取得
				CinemaWindow talk = GetTalkWindow( windowName );

				// ウインドウがなければ生成
				if( talk == null )
				{
					// ウインドウインスタンス化
					talk = InstantiatePrefab( CanvasRoot, windowName ).AddComponent<CinemaWindow>();

					// ウインドウをリストに登録
					SetTalkWindow( windowName, talk );
				}

				// 初期化
				talk.Init( serif, characterPath, BgPath );

				// タップ待ち
				m_bScreenTap = false;
				// Unlike a balloon, the window stays after the tap; ■セリフ退場 or ■ウインドウ削除 removes it.
				while( !m_bScreenTap ) { yield return null; }
			}
			else if( command[0] == "■セリフ退場" )
			{
				// パラメータから描画位置を取得
				string windowName = GetRegisterString( command[1] );

				// ウインドウ取得
				CinemaWindow talkWindow = GetTalkWindow( windowName );

				// ウインドウが存在するなら削除する
				if( talkWindow != null ) { Destroy( talkWindow.gameObject ); }
				// The table entry stays after Destroy, but Unity's equality reports a destroyed
				// object as null, so a later ●セリフ for this name creates a new window. The
				// one-frame wait lets the deferred Destroy complete first.
				yield return null;
			}
			else if( command[0] == "■ウインドウアニメ再生" )
			{
				// ウインドウをアニメ再生で退場させる

				// パラメータから描画位置とアニメ名を取得
				string windowName = GetRegisterString( command[1] );
				string animeName = GetRegisterString( command[2] );

				// ウインドウ取得
				CinemaWindow talkWindow = GetTalkWindow( windowName );

				// ウインドウが存在するならアニメで退場させる
				if( talkWindow != null ) { talkWindow.AnimePlay( animeName ); }
				// Only one frame passes; the script does not wait for the window animation to end.
				yield return null;
			}
			else if( command[0] == "■ウインドウ生成" )
			{
				// ウインドウを生成、置き換えを行う

				// パラメータから描画位置と背景を取得
				string windowName = GetRegisterString( command[1] );
				// ■ウインドウ生成 is not in the preload pass, so the texture is found only if another
				// preloaded command used the same key; otherwise GetAsset returns null.
				string imgName = GetRegisterString( command[2] );

				// ウインドウ取得
				CinemaWindow talkWindow = GetTalkWindow( windowName );

				// ウインドウが存在しないなら生成
				if( talkWindow == null )
				{
					// ウインドウインスタンス化
					talkWindow = InstantiatePrefab( CanvasRoot, windowName ).AddComponent<CinemaWindow>();

					// ウインドウをリストに登録
					SetTalkWindow( windowName, talkWindow );
				}

				// ウインドウの背景を更新
				talkWindow.UpdateImage( 1, GetAsset( imgName ) as Texture );
			}
			else if( command[0] == "■ウインドウ削除" )
			{
				// ウインドウを削除する

				// パラメータから描画位置を取得
				string windowName = GetRegisterString( command[1] );

				// ウインドウ取得
				CinemaWindow talk = GetTalkWindow( windowName );

				// ウインドウが存在するなら削除する
				if( talk != null )
				{
					// オブジェクトを削除
					Destroy( talk.gameObject );

					// ウインドウを解除
					SetTalkWindow( windowName, null );
				}
			}
			else if( command[0] == "■タップ待ち" )
			{
				// タップ待ち
				m_bScreenTap = false;
				// Bare tap wait with no window or balloon involved.
				while( !m_bScreenTap ) { yield return null; }
			}
			else if( command[0] == "■オブジェクト削除" )
			{
				// レジスタからオブジェクトを取得
				GameObject obj = GetRegisterGameObject( command[1] );

				// オブジェクトが存在するなら削除
				if( obj != null ) { Destroy( obj.gameObject ); }
			}
			else if( command[0] == "■アニメーション読み込み" )
			{
				// ゲームオブジェクト取得
				GameObject obj = GetRegisterGameObject( command[1] );

				// アニメをリソースから読み込む
				string animPath = GetRegisterString( command[2] );
				// This clip comes from Resources, not from the asset bundle cache, and is loaded
				// before the target object is checked.
				AnimationClip animationClip = Resources.Load( animPath ) as AnimationClip;

				// ゲームオブジェクトが存在するなら
				if( obj != null )
				{
					// アニメーション読み込み
					Animation anim = FindObjectFromName<Animation>( obj );
					// A legacy Animation component gets the clip added under the clip's own name;
					// only when there is none does an Animator get a state played.
					if( anim != null )
					{
						if( animationClip == null ) { Debug.Log( "***animLoadError" ); }
						else { anim.AddClip( animationClip, animationClip.name ); }
					}
					else
					{
						// アニメーター再生
						Animator animator = FindObjectFromName<Animator>( obj );
						// The Animator plays a state named by the whole Resources path text.
						if( animator != null ) { animator.Play( animPath ); }
					}
				}
			}
			else if( command[0] == "■アニメーション再生" )
			{
				// ゲームオブジェクト取得
				GameObject obj = GetRegisterGameObject( command[1] );

				// アニメーション取得
				string animName = GetRegisterString( command[2] );

				// 再生速度取得（何もなければ等速）
				float time = 1.0f;
				// The optional fourth field is a speed multiplier; without it the clip plays at
				// normal speed.
				if( command.Length > 3 )
				{
					// マネージャから再生速度を取得する
					time = GetRegisterFloat( command[3] );
				}

				// ゲームオブジェクトが存在するなら
				if( obj != null )
				{
					// アニメーション再生
					Animation anim = FindObjectFromName<Animation>( obj );
					if( anim != null )
					{
						// Stopping all clips first means the requested clip is the only one
						// playing; the speed is set on its state after Play starts it.
						anim.Stop();
						anim.Play( animName );
						anim[animName].speed = time;
					}
					else
					{
						// アニメーター再生
						Animator animator = FindObjectFromName<Animator>( obj );
						if( animator != null ) { animator.Play( animName ); }
					}
				}
			}
			else if( command[0] == "■アニメーション終了待ち" )
			{
				// ゲームオブジェクト取得
				if( command.Length == 2 )
				{
					// ゲームオブジェクト取得
					GameObject objName = GetRegisterGameObject( command[1] );

					// アニメーション取得
					Animation anim = FindObjectFromName<Animation>( objName );
					// With only an object, the wait ends when nothing is playing or when the
					// component's wrap mode is Loop, since a looping clip never stops by itself.
					// An object without an Animation component passes through at once.
					if( anim != null )
					{
						// アニメーション再生が終わるまで待つ
						while( true )
						{
							// アニメーション停止なら抜ける
							if( !anim.isPlaying ) { break; }

							// アニメーションループ中なら抜ける
							if( anim.wrapMode == WrapMode.Loop ) { break; }

							// 毎フレーム待つ
							yield return null;
						}
					}
					else
					{
						// アニメーター取得
						Animator animator = FindObjectFromName<Animator>( objName );

						// アニメーターが存在するなら
						if( animator != null ) { }
					}
				}
				else if( command.Length == 3 )
				{
					// ゲームオブジェクト取得
					GameObject objName = GetRegisterGameObject( command[1] );

					// アニメーション取得
					string animName = GetRegisterString( command[2] );

					// アニメーション取得
					Animation anim = FindObjectFromName<Animation>( objName );
					// With a clip name, the wait ends when that clip alone stops, whatever else is
					// playing.
					if( anim != null )
					{
						// アニメーション再生が終わるまで待つ
						while( true )
						{
							// アニメーション停止なら抜ける
							if( !anim.IsPlaying( animName ) ) { break; }

							// 毎フレーム待つ
							yield return null;
						}
					}
					else
					{
						// アニメーター取得
						Animator animator = FindObjectFromName<Animator>( objName );

						// アニメーターが存在するなら
						if( animator != null ) { }
					}
				}
			}
			else if( command[0] == "■アニメーション時間待ち" )
			{
				// ゲームオブジェクト取得
				GameObject objName = GetRegisterGameObject( command[1] );

				// アニメーション取得
				string animName = GetRegisterString( command[2] );

				// 時間取得
				float time = GetRegisterFloat( command[3] );

				// ゲームオブジェクトが存在するなら
				if( objName != null )
				{
					// アニメーション取得
					Animation anim = FindObjectFromName<Animation>( objName );
					// Ends when the clip stops or its time reaches the given seconds. Example: a
					// time of 0.5 releases the script once the clip is half a second in, even if
					// it runs longer.
					if( anim != null )
					{
						// アニメーション再生が終わるまで待つ
						while( true )
						{
							// アニメーション停止なら抜ける
							if( !anim.IsPlaying( animName ) ) { break; }

							// 指定時間を超えたなら抜ける
							if( anim[animName].time >= time ) { break; }

							// 毎フレーム待つ
							yield return null;
						}
					}
					else
					{
						// アニメーター取得
						Animator animator = FindObjectFromName<Animator>( objName );

						// アニメーターが存在するなら
						if( animator != null ) { }
					}
				}
			}
			else if( command[0] == "■アニメーション再生待ち" )
			{
				// ゲームオブジェクト取得
				GameObject objName = GetRegisterGameObject( command[1] );

				// アニメーション取得
				string animName = GetRegisterString( command[2] );

				// ゲームオブジェクトが存在するなら
				if( objName != null )
				{
					// アニメーション取得
					Animation anim = FindObjectFromName<Animation>( objName );
					// This waits for the named clip to start, not to end; if it never starts, the
					// wait never ends.
					if( anim != null )
					{
						// アニメーション再生が終わるまで待つ
						while( true )
						{
							// アニメーションが再生中なら抜ける
							if( anim.IsPlaying( animName ) ) { break; }

							// 毎フレーム待つ
							yield return null;
						}
					}
					else
					{
						// アニメーター取得
						Animator animator = FindObjectFromName<Animator>( objName );

						// アニメーターが存在するなら
						if( animator != null ) { }
					}
				}
			}
			else if( command[0] == "●条件分岐" )
			{
				// パラメータ取得
				string reg0 = GetRegisterString( command[1] );
				// Both sides are compared as strings after register lookup, so an int register
				// holding 3 equals the literal "3". A true condition runs the body as a nested
				// PlayCommand up to its ●終了; true or not, GetLineEndCommand then moves line past
				// the block. Operators other than == and != never run the body.
				string reg1 = GetRegisterString( command[3] );

				// ==が一致
				if( ( command[2] == "==" ) && ( reg0 == reg1 ) )
				{
					// 同期で処理開始
					yield return StartCoroutine( "PlayCommand", line );
				}

				// !=が不一致
				else if( ( command[2] == "!=" ) && ( reg0 != reg1 ) )
				{
					// 同期で処理開始
					yield return StartCoroutine( "PlayCommand", line );
				}

				// 実行終了までスキップ
				line = GetLineEndCommand( line );
			}
			else if( command[0] == "●ループ" )
			{
				// パラメータ取得、回数指定がなければ無限ループ
				int nloop = -1;
				// Field 1 names the counter register and field 2 the count. "●ループ,i,3" runs the
				// body three times with i = 0, 1 and 2; without a count, nothing in this command
				// ends the loop.
				if( command.Length > 2 ) { nloop = GetRegisterInt( command[2] ); }

				// 開始ループカウントを0に
				int count = 0;

				// ループ
				while( true )
				{
					// 無限ループなら抜けない
					if( nloop == -1 ) { }

					// 指定回数試行したら
					else if( count >= nloop ) { break; }

					// ループ回数をパラメータに格納
					m_registerList[command[1]] = count;

					// 終了コマンドまで処理
					yield return StartCoroutine( "PlayCommand", line );

					// ループ回数加算
					count++;
				}

				// ループの実行終了までスキップ
				line = GetLineEndCommand( line );
			}
			else if( command[0] == "■親変更" )
			{
				// 子となるオブジェクトを取得
				GameObject obj = GetRegisterGameObject( command[1] );

				// 親となるオブジェクトを取得
				GameObject parent = GetRegisterGameObject( command[2] );

				// 親を変更
				obj.transform.SetParent( parent.transform, false );
			}
			else if( command[0] == "■乱数取得" )
			{
				// 格納先へのパラメータ
				// 最小値から最大値未満までの値から
				// ランダムに選ばれた整数値
				int valueMin = GetRegisterInt( command[2] );
				int valueMax = GetRegisterInt( command[3] );
				// Random.Range with int arguments excludes the maximum, so min 1 and max 4 give 1,
				// 2 or 3; the result is stored as an int.
				int randNum = UnityEngine.Random.Range( valueMin, valueMax );

				// 格納
				m_registerList[command[1]] = randNum;
			}

			// コマンドエラー
			else { Debug.Log( "Cinema Command Not Found:" + command[0] ); }
		}

		// 終了フラグを立てる
		if( startLine == GetLineStartCommand( "●メイン" ) ) { m_bFinish = true; }
	}

	/// <summary>
	/// テキストからコマンドラインを作成
	/// </summary>
	private void ConvertText2CommandLine( string text )
	{
		// テキストをコマンドラインに変換
		string[] lines = text.Split( '\n' );
		// Only '\n' is split on here; any trailing '\r' is removed later by GetCommandFromText.
		foreach( string line in lines )
		{
			// インクルードがあった場合
			if( line.IndexOf( "■Include" ) != -1 )
			{
				// コマンドに分解
				string[] command = GetCommandFromText( line );

				// インクルードアセットをリソースから読み込む
				TextAsset textAsset = Resources.Load( string.Format( "Game/Field/BattleArea/Cinema/{0}", command[1] ) ) as TextAsset;
				// The included script is expanded in place, recursively, at the position of the
				// include line, which is itself dropped. The include text only has to appear
				// somewhere in the line, so a commented-out include is still expanded.
				ConvertText2CommandLine( textAsset.text );
			}
			else
			{
				m_commandList.Add( line );
			}
		}
	}

	/// <summary>
	/// テキストから指定行のコマンドを取得
	/// </summary>
	private string[] GetCommandFromText( string text )
	{
		// コマンドラインを分割して文字コードを削除する
		char[] delimiterChars = { ',', '\t', '\n', '\r' };
		// Empty fields are dropped, so "a,,b" gives two fields and shifts later ones down, and a
		// blank or whitespace-only line gives an empty array. Example: "■秒数待ち, 1.5\r" becomes
		// ["■秒数待ち", "1.5"] after trimming.
		string[] command = text.Split( delimiterChars, System.StringSplitOptions.RemoveEmptyEntries );
		for( int idx = 0; idx < command.Length; idx++ ) { command[idx] = command[idx].Trim( ); }
		return command;
	}

	/// <summary>
	/// 指定行のコマンドを取得
	/// </summary>
	private string[] GetCommandFromLine( int line )
	{
		// Lines are reparsed on every call; no parsed form is cached.
		return GetCommandFromText( m_commandList[line] );
	}

	/// <summary>
	/// 指定したコマンドのスタート行を返す
	/// </summary>
	private int GetLineStartCommand( string command, string param = null )
	{
		// Returns the index after the matching header, which is where the block body starts, or -1
		// when nothing matches. The search does not stop at a match, so when several headers
		// match, the last one wins. Field 1 must equal param exactly.
		int row = -1;

		// 全行を検索
		for( int idx = 0; idx < m_commandList.Count; idx++ )
		{
			// 指定行のコマンドを取得
			string[] line = GetCommandFromLine( idx );

			// 行のサイズが1以上
			if( line.Length < 1 ) { continue; }

			// 指定コマンドか
			if( !line[0].Equals( command ) ) { continue; }

			// パラメータが一致しているか
			if( string.IsNullOrEmpty( param ) ) { /* nop */ }
			else
			{
				// 行のサイズが2以上
				if( line.Length < 2 ) { continue; }

				// 指定コマンドか
				if( !line[1].Equals( param ) ) { continue; }
			}

			// 処理開始行を指定
			row = idx + 1;
		}

		return row;
	}

	/// <summary>
	/// 指定したコマンドの終りの行を返す
	/// </summary>
	private int GetLineEndCommand( int line )
	{
		// Starts inside a block and returns the index just past its closing ●終了. Any other line
		// containing ● (a loop, branch, balloon or dialogue header) opens a nested block, which is
		// skipped by recursion so its ●終了 is not taken for the outer one. With no closing ●終了,
		// line runs past the list and the indexer throws.
		while( true )
		{
			// 行をコマンドに変換
			string[] cmd = GetCommandFromLine( line );

			// 次の行に進める
			line++;

			// 記入がないならスキップ
			if( cmd.Length <= 0 ) { continue; }

			// 終了ならループを抜ける
			if( cmd[0] == "●終了" ) { break; }

			// 括弧があったら再チェック
			if( cmd[0].IndexOf( "●" ) != -1 ) { line = GetLineEndCommand( line ); }
		}

		return line;
	}

	/// <summary>
	/// 引数の文字列を解析して返す
	/// </summary>
	private object GetRegister( string name )
	{
		// Registerに存在しなかったら文字列そのままを返す
		if( !m_registerList.ContainsKey( name ) ) { return name; }
		// The raw stored object is returned, so tasks and GameObjects come back as themselves. An
		// unknown name comes back as the string itself, never null.
		return m_registerList[name];
	}

	/// <summary>
	/// 引数の文字列をbool型に変換して返す
	/// </summary>
	private bool GetRegisterBool( string name ) { return bool.Parse( GetRegisterString( name ) ); }

	/// <summary>
	/// 引数の文字列をint型に変換して返す
	/// </summary>
	private int GetRegisterInt( string name ) { return int.Parse( GetRegisterString( name ) ); }

	/// <summary>
	/// 引数の文字列をfloat型に変換して返す
	/// </summary>
	private float GetRegisterFloat( string name ) { return float.Parse( GetRegisterString( name ) ); }

	/// <summary>
	/// 引数の文字列を解析して返す
	/// </summary>
	private string GetRegisterString( string name )
	{
		// Registerに存在しなかったら文字列そのままを返す
		if( !m_registerList.ContainsKey( name ) ) { return name; }

		// int型だったら数値を返す
		if( m_registerList[name].GetType() == typeof( int ) ) { return m_registerList[name].ToString(); }

		// float型だったら数値を返す
		if( m_registerList[name].GetType() == typeof( float ) ) { return m_registerList[name].ToString(); }

		// string型だったら文字列を返す
		if( m_registerList[name].GetType() == typeof( string ) ) { return (string)m_registerList[name]; }

		// それ以外は文字列そのままを返す
		return name;
	}

	/// <summary>
	/// ゲームオブジェクトをレジスタから取得する
	/// </summary>
	private GameObject GetRegisterGameObject( string name )
	{
		// Registerに存在しなかったらNullを返す
		if( !m_registerList.ContainsKey( name ) ) { return null; }
		// Null covers both a missing name and a stored value that is not a GameObject.
		return m_registerList[name] as GameObject;
	}

	/// <summary>
	/// CinemaManagerをレジスタから取得する
	/// </summary>
	private CinemaManager GetRegisterCinemaManager( string name )
	{
		// Registerに存在しなかったらNullを返す
		if( !m_registerList.ContainsKey( name ) ) { return null; }
		return m_registerList[name] as CinemaManager;
	}

	/// <summary>
	/// データのコンポーネントを取得
	/// </summary>
	private T FindObjectFromName<T>( GameObject root, string name = null ) where T : Component
	{
		// Inactive children are searched too, and the root comes first. A null name returns the
		// first component found. Otherwise an exact name match returns at once, and failing that
		// the first name that contains the text is returned. Example: searching "Body" among
		// "BodyShadow" and "Body" returns "Body"; with only "BodyShadow" present, it returns that
		// one.
		T target = null;

		// 指定名を検索
		foreach( T component in root.GetComponentsInChildren<T>( true ) )
		{
			// 名前が空ならそのままリターン
			if( name == null ) { return component; }

			// 名前があったらルートから名前が同じやつを返す
			if( name == component.name ) { return component; }

			// 名前がヒットしなかった場合
			if( target != null ) { continue; }

			// 名前が含まれているなら候補に上げる
			if( component.name.IndexOf( name ) != -1 ) { target = component; }
		}

		return target;
	}

	/// <summary>
	/// データのコンポーネントを取得
	/// </summary>
	private T FindObjectFromName<T>( string name = null ) where T : Component
	{
		// 指定名を検索
		foreach( Component component in FindObjectsOfType( typeof( T ) ) )
		{
			// 名前が空ならそのままリターン
			if( name == null ) { }

			// 名前があったらルートから名前が同じやつを返す
			else if( name != component.name ) { continue; }

			return component as T;
		}

		return null;
	}

	/// <summary>
	/// 引数からアセットを取得して返す
	/// </summary>
	private UnityEngine.Object GetAsset( string key )
	{
		// キャッシュに無かったらnull
		if( !m_assetCache.ContainsKey( key ) ) { return null; }
		// Null means the key was never preloaded or its load failed, since LoadAsset stores
		// nothing on error.
		return m_assetCache[key];
	}

	/// <summary>
	/// アセットをキャッシュに格納する
	/// </summary>
	private void SetAsset( string key, UnityEngine.Object val ) { m_assetCache[key] = val; }

	/// <summary>
	/// アセットを読み込む処理
	/// </summary>
	private IEnumerator LoadAsset( string key, string path )
	{
		// 既にロードされていたら次へ
		if( m_assetCache.ContainsKey( key ) ) { yield break; }

		// アセットのロード
		yield return AssetBundleManager.GetAssetAsync( path, ( UnityEngine.Object asset, bool error ) =>
		{
			// このクラスが破棄されている場合は何もしない
			if( this == null ) { return; }

			// 読み込みに失敗している場合は何もしない
			if( error ) { return; }

			// アセットを追加
			SetAsset( key, asset );

		}, false );
	}

	/// <summary>
	/// プレイヤーリストを取得する
	/// </summary>
	private CinemaWindow GetTalkWindow( string key )
	{
		// Delete commands store null instead of removing the key, so null here means either never
		// created or deleted.
		if( !m_windowList.ContainsKey( key ) ) { return null; }
		return m_windowList[key];
	}

	/// <summary>
	/// プレイヤーリストに格納する
	/// </summary>
	private void SetTalkWindow( string key, CinemaWindow val ) { m_windowList[key] = val; }

	/// <summary>
	/// ビューリストを取得する
	/// </summary>
	private CinemaBalloon GetBalloon( string key )
	{
		if( !m_balloonList.ContainsKey( key ) ) { return null; }
		return m_balloonList[key];
	}

	/// <summary>
	/// ビューリストに格納する
	/// </summary>
	private void SetBalloon( string key, CinemaBalloon val ) { m_balloonList[key] = val; }

	/// <summary>
	/// キャラクターリストを取得する
	/// </summary>
	private CinemaCharacter GetCharacter( string key )
	{
		if( !m_characterList.ContainsKey( key ) ) { return null; }
		return m_characterList[key];
	}

	/// <summary>
	/// キャラクターリストに格納する
	/// </summary>
	private void SetCharacter( string key, CinemaCharacter val ) { m_characterList[key] = val; }

	#endregion
}
