/*
 * Shows a paged tips screen for the tutorial named by the active SceneLoader_Tutorial's "Tutorial"
 * string. Start lists that tutorial's asset folder and counts one page per entry. It loads each
 * page's texture asynchronously along with its localized text, and shows progress until every
 * callback has returned. With no pages it plays a sound and unloads; otherwise it wires the
 * buttons once and hands each page change to UpdatePage, which wraps the index and refreshes the
 * buttons, image, text and page count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアルUI
/// </summary>
public class TutorialScene : UIBase {
    /// <summary>
    /// Pairs one page's texture with its localized text; pages are stored in m_tutorialList by
    /// zero-based index.
    /// </summary>
    public class TutorialTips {
        public Texture TutorialTexture;     // チュートリアル画像
        public string TutorialText;         // チュートリアルテキスト

        public TutorialTips(Texture tex, string txt) {
            TutorialTexture = tex;
            TutorialText = txt;
        }
    }

    int m_pageNow;                                      // 現在のページ
    int m_pageMax;                                      // 総ページ
    string m_tutorial;                                  // チュートリアル説明（フォルダ）名

    string m_assetPath;                                 // テクスチャ読み込み用
    List<string> m_assetList;                           // テクスチャ情報
    Dictionary<int, TutorialTips> m_tutorialList;       // チュートリアル情報

    private IEnumerator Start() {
        // ローダー
        var loader = SceneLoader.GetLoader<SceneLoader_Tutorial>();
        // Without an active SceneLoader_Tutorial, Start ends here and nothing is loaded or wired.
        if (loader == null) { yield break; }

        // チュートリアル用のUIは非表示にしておく（不要なキーで操作ができる事と
        // 総ページ数などの情報が確定する前にUIが表示されてしまうのを防ぐため）
        GetComponentFromName<Transform>("@TutorialScreen").gameObject.SetActive(false);

        // 現在のページ
        m_pageNow = 0;
        // 総ページ
        m_pageMax = 0;
        // アセットパス作成用
        m_tutorial = loader.GetString("Tutorial");
        // リストを作るよ
        m_tutorialList = new Dictionary<int, TutorialTips>();

        // ページごとにテクスチャ情報を読み込むよ
        int loading_count = 0;
        foreach (string listStr in AssetBundleManager.GetAssetList("UI/Tutorial/" + m_tutorial + "/")) {
            // page is a fresh local on each iteration, so each callback stores its result under
            // the index taken before m_pageMax grew; for example, the third listed entry always
            // goes to page 2, however late its load finishes.
            string path = listStr;
            // 現在のページ数を取得しておく
            var page = m_pageMax;
            // 表示対象が増えるので総ページ数は先に増やしておく
            m_pageMax++;

            // Texture読み込み用のアセット取ってくるよ
            AssetBundleManager.GetAssetAsync(
                string.Format("UI/Tutorial/{0}/{1}.png", m_tutorial, path),
                (asset, error) => {
                    // The count drops before the checks, so a destroyed scene or a failed load
                    // still counts as finished and the wait loop can end.
                    loading_count--;

                    // Unity's overloaded equality makes a destroyed component compare equal to
                    // null.
                    if (this == null) { return; }           // このシーンは終了しました
                    if (error) { return; }                  // ネットワークエラーで読込不可

                    var tex = asset as Texture;

                    // チュートリアル情報を作って
                    string txt = Localization.Get(string.Format("Tutorial_{0}_{1}", m_tutorial, path));
                    // A failed load leaves no entry for its page, but m_pageMax still counts that
                    // page.
                    m_tutorialList[page] = new TutorialTips(tex, txt);
                }, false);

            loading_count++;
        }

        // テクスチャ読込が終わるのを待つよ
        if (loading_count > 0) {
            NowLoadingManager.IsProgress = true;                // ロード率の表示を許可する

            int loading_max = loading_count;
            while (loading_count > 0) {
                // This is the fraction of loads already finished: with 4 textures and 1 still
                // pending, rate is 1 - 1/4 = 0.75.
                float rate = 1f - (float)loading_count / loading_max;
                NowLoadingManager.SetProgress( rate);

                yield return null;
            }

            NowLoadingManager.SetProgress( 1f);                 // ロード完了で率を100%にしておく
            yield return null;

            NowLoadingManager.IsProgress = false;
        }

        // ページ数0なら表示しない
        if (m_pageMax <= 0) {
            SEManager.Play("se102");
            loader.Unload();
            yield break;
        }

        // 読み終わったので表示許可を出して、初期ページのテクスチャと文章を表示するよ
        GetComponentFromName<Transform>("@TutorialScreen").gameObject.SetActive(true);

        // 見出しの表示
        GetComponentFromName<Text>("@TitleText").text = Localization.Get(string.Format("Tutorial_{0}", m_tutorial));

        // 各ボタンの初期化などは一回だけ呼ぶようにしたい
        // なのでここに書いているのだけど、本来はStartの最初で初期化処理置くべきな気もするので、
        // ↑でモノを読込んでるからここに来たって事なんだろなあ

        // ボタンの関数呼ぶ
        GetComponentFromName<Button>("@NextButton").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // Next and Right both advance the page; past the last page, UpdatePage wraps the index
            // back to 0.
            m_pageNow++;

            UpdatePage();
        });

        GetComponentFromName<Button>("@RightButton").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            m_pageNow++;

            UpdatePage();
        });

        GetComponentFromName<Button>("@LeftButton").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            m_pageNow--;

            UpdatePage();
        });

        // 閉じるボタンを押した時のイベントを乗っ取っておく
        GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            loader.Unload();
        });

        UpdatePage();

        // Keeps Start running for the object's lifetime; Unity stops the coroutine when the object
        // is destroyed.
        while(true) { yield return null; }
    }

    /// <summary>
    /// ページ表示内容を更新する
    /// </summary>
    private void UpdatePage() {
        // 左右のボタンでページを進めすぎてもここで調整するので『-1』や総ページ以上の値を入れても大丈夫
        if (m_pageNow < 0) {
            // One wrap in each direction covers the -1 and m_pageMax values the buttons can
            // produce: with 3 pages, -1 becomes 2 and 3 becomes 0.
            m_pageNow += m_pageMax;
        }
        if (m_pageNow >= m_pageMax) {
            m_pageNow -= m_pageMax;
        }

        // 現在のページが最終ページだったら閉じるボタンを表示する
        if (m_pageNow >= m_pageMax -1) {
            // This code only ever turns Close on, so once the last page has been seen it stays
            // usable.
            GetComponentFromName<Button>("@CloseButton").interactable = true;
        }
        // とりあえずページ数が1以下の時は進む/戻るのボタンは出さなくてよくない？
        if (m_pageMax <= 1) {
            // With one page every navigation button is hidden; with more, Left and Right follow
            // the index while Next keeps its state.
            GetComponentFromName<Button>("@NextButton").gameObject.SetActive(false);
            GetComponentFromName<Button>("@LeftButton").gameObject.SetActive(false);
            GetComponentFromName<Button>("@RightButton").gameObject.SetActive(false);
        } else {
			// 最初のページの時は戻るボタン(左)を表示しない
			GetComponentFromName<Button>("@LeftButton").gameObject.SetActive(m_pageNow > 0);

			// 最後のページの時は進むボタン(右)を表示しない
			GetComponentFromName<Button>("@RightButton").gameObject.SetActive(m_pageNow < m_pageMax - 1);
        }
		
        // 現在のページに対応したチュートリアル情報をUIに反映する
        TutorialTips tips;
        if (!m_tutorialList.TryGetValue(m_pageNow, out tips)) {
            tips = new TutorialTips(null, string.Empty);
        }
        GetComponentFromName<Text>("@TutorialText").text = tips.TutorialText;
        // A page whose texture failed to load has no key in the dictionary, so it is shown
        // with no text and no texture.
        GetComponentFromName<RawImage>("@TutorialImage").texture = tips.TutorialTexture;

        // 現在のページを記入
        GetComponentFromName<Text>("@PageNum").text = string.Format("{0}/{1}", m_pageNow+1, m_pageMax);       // 人が見る時は1からの表示にしたい
    }
}
