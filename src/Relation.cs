/*
 * Runs a screen where a ring of related-character slots circles a central character and turns on
 * its Y axis, either on its own or from horizontal touch swipes that carry on with fading
 * momentum. Start collects the slots and fills them from the central character's relation list. It
 * then collapses the ring, fades the screen in and expands the ring again before touch is allowed.
 * Tapping an active slot swaps that character with the central one through ChangeCharacter, and
 * isAnim keeps swaps from overlapping. A looping slide sound is kept playing while the ring moves
 * and is stopped when it comes to rest.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Relation : UIBase
{
    public AnimationCurve inAnimationCurve;
    public AnimationCurve outAnimationCurve;
    /// <summary>
    /// Auto rotation turns 360 * rotateSpeed * 0.05 degrees per second, so the default of 1.0 gives
    /// 18 degrees per second.
    /// </summary>
    [Range(0, 3)]
    public float rotateSpeed = 1.0f;
    [Range(0, 3)]
    public float swipeSpeed = 1.5f;
    /// <summary>
    /// Subtracted from m_moveSpeed once per second of fling, so swipeSpeed 1.5 with brakePower 1.0
    /// ends a fling after about 1.5 seconds at most.
    /// </summary>
    [Range(0.1f, 3)]
    public float brakePower = 1.0f;
    public float inAnimationTime = 0.5f;
    public float outAnimationTime = 1.0f;
    /// <summary>
    /// Both arrays are indexed by relation rank minus one, floored at zero, so rank 0 and rank 1
    /// share element 0.
    /// </summary>
    public Gradient[] lineColor = new Gradient[10];
    public Texture[] rankTexture = new Texture[10];

    private float m_moveSpeed;
    private float m_startPosX;
    /// <summary>
    /// Finger x from the previous Moved frame; after release, m_endPosX minus this value sets the
    /// fling direction.
    /// </summary>
    private float m_lastPosX;
    private float m_endPosX;
    private bool isAnim;
    /// <summary>
    /// Cleared by the first drag that moves the finger, and nothing sets it back to true, so auto
    /// rotation stays off from then on.
    /// </summary>
    private bool isAutoRotation = true;
    /// <summary>
    /// True while the list popup or the tutorial is open; Update then ignores touch and only keeps
    /// the anchors in step with the finger.
    /// </summary>
    private bool isShowPopup;
    /// <summary>
    /// Set on pointer down over the back or list button, so that touch neither rotates the ring nor
    /// starts a fling.
    /// </summary>
    private bool isButton;
    /// <summary>
    /// Stays false until the intro finishes and goes false again once back is pressed; while false,
    /// Update only auto-rotates.
    /// </summary>
    private bool isEnableTap;

    private List<RelationItem> m_relations;
    private CharData m_charData;

    #region スライドSE再生による再生回数制御用
    /// <summary>
    /// Holds the source returned by the last slide sound play, so StopSlideSE can cut it off.
    /// </summary>
    private AudioSource m_slideSEAudio;
    /// <summary>
    /// Non-null while the loop coroutine runs; LoopShotSlideSE checks it so that only one loop runs
    /// at a time.
    /// </summary>
    private Coroutine m_slideSELoopCheckCoroutine;
    #endregion//スライドSE再生による再生回数制御用

    // Use this for initialization
    IEnumerator Start()
    {
        // The first entry of CharList becomes the first central character, and its RelationList
        // decides which slots get filled.
        m_charData = HERONetwork.CharInfo.GetDataFromCN(HERONetwork.CharInfo.CharList[0].CharCN);
        m_relations = new List<RelationItem>();
        // Only children that have a Button somewhere below them count as slots. Each one starts
        // inactive, with its tap routed to TapIcon. The list keeps child order, and
        // LoadRelationIcon fills it by index.
        foreach (Transform child in GetComponentFromName<Transform>("Relations", true).transform)
        {
            if (child.GetComponentInChildren<Button>() != null)
            {
                var relation = child.GetComponent<RelationItem>();
                relation.SetTapAction(TapIcon);
                relation.SetActive(false);
                m_relations.Add(relation);
            }
        }

		// 戻るボタンにアクションを追加
		GetComponentFromName<Button>("@Back", true).interactable = false;
		// Disables tapping first, so Update stops handling touch while the home scene loads.
		GetComponentFromName<Button>("@Back", true).onClick.AddListener(() =>
		{
			isEnableTap = false;

            #region スライドSE再生停止
            StopSlideSE();
            #endregion//スライドSE再生停止
            SEManager.Play("se102");
			SceneLoader_Home.Load();
		});

		// キャラクター一覧ボタン
		GetComponentFromName<ButtonEx>("@BtnRelation", true).interactable = false;
		GetComponentFromName<ButtonEx>("@BtnRelation", true).AddOnClickAction(() =>
		{
			SEManager.Play("se101");
			// The popup's close callback clears this flag again and hands touch back to the ring.
			isShowPopup = true;
			var obj = Instantiate(GetObject("PopupRelationList") as GameObject, transform);
			obj.GetComponent<PopupRelationList>().Init(m_charData, () =>
			{
				isShowPopup = false;
			});
		});


		// ボタンタップ用
		EventTrigger eventTrigger = GetComponentFromName<Button>("@Back", true).gameObject.AddComponent<EventTrigger>();
		EventTrigger.Entry eventEntry = new EventTrigger.Entry();
		eventEntry.eventID = EventTriggerType.PointerDown;
		eventEntry.callback.AddListener((data) => { this.isButton = true; });
		eventTrigger.triggers.Add(eventEntry);

		eventTrigger = GetComponentFromName<ButtonEx>("@BtnRelation", true).gameObject.AddComponent<EventTrigger>();
		eventEntry = new EventTrigger.Entry();
		eventEntry.eventID = EventTriggerType.PointerDown;
		eventEntry.callback.AddListener((data) => { this.isButton = true; });
		eventTrigger.triggers.Add(eventEntry);

		// Icons are requested and the ring collapses before the fade-in. Buttons are enabled right
		// away or when the tutorial ends, and touch is enabled only once the ring has expanded.
		yield return StartCoroutine(LoadRelationIcon());
        yield return StartCoroutine(MoveOrigin());
        BGMManager.Play("5");

        yield return FadeManager.FadeIn();

		// チュートリアルの再生
		if (!TutorialManager.IsClear(Tutorial.Relation))
		{
            // The tutorial is not awaited, so the ring expands while it plays. isShowPopup keeps
            // touch frozen until the tutorial's callback runs.
            isShowPopup = true;
			// チュートリアルの再生
			TutorialManager.Play(Tutorial.Relation, () =>
			{
				GetComponentFromName<Button>("@Back", true).interactable = true;
				GetComponentFromName<ButtonEx>("@BtnRelation", true).interactable = true;
				isShowPopup = false;
			});
		}
		else
		{
			GetComponentFromName<Button>("@Back", true).interactable = true;
			GetComponentFromName<ButtonEx>("@BtnRelation", true).interactable = true;
		}
        yield return StartCoroutine(ReturnPosition());
        isEnableTap = true;
    }

    void Update()
    {
        if (!isEnableTap)
        {
            if (isAutoRotation)
            {
                GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, 360 * (rotateSpeed * 0.05f) * Time.deltaTime, 0);
            }
            return;
        }
        if (isShowPopup)
        {
            // Resets all anchors to the finger every frame, so closing a popup does not produce a
            // jump from a stale position.
            m_startPosX = AppUtil.GetTouchPosition(0).x;
            m_lastPosX = m_startPosX;
            m_endPosX = m_startPosX;
            if (isAutoRotation)
            {
                GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, 360 * (rotateSpeed * 0.05f) * Time.deltaTime, 0);
            }
            return;
        }
        if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Began)
        {
            m_startPosX = AppUtil.GetTouchPosition(0).x;
            m_lastPosX = m_startPosX;
            m_endPosX = m_startPosX;
        }

        if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Moved)
        {
            if (!isButton)
            {
                // Each frame the ring turns by the previous x minus the current x, clamped to ±10
                // degrees. For example, a 25 px move to the left turns it by +10 degrees.
                var swipeMove = m_lastPosX - AppUtil.GetTouchPosition(0).x;
                swipeMove = Mathf.Clamp(swipeMove, -10, 10);
                if (swipeMove != 0)
                {
                    #region スライドSE再生
                    LoopShotSlideSE();
                    #endregion//スライドSE再生
                    isAutoRotation = false;
                }
                else
                {
                    #region スライドSE再生停止
                    StopSlideSE();
                    #endregion//スライドSE再生停止
                }
                GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, swipeMove, 0);
            }
            // Updated even for a touch that started on a button, so the fling measurement never
            // uses a stale position.
            m_lastPosX = AppUtil.GetTouchPosition(0).x;
        }
        if(AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Stationary)
        {
            #region スライドSE再生停止
            StopSlideSE();
            #endregion//スライドSE再生停止
        }
        if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Ended)
        {
            m_endPosX = AppUtil.GetTouchPosition(0).x;
            // A release starts a fling at swipeSpeed, unless the touch began on a button.
            m_moveSpeed = swipeSpeed;
            if (isButton)
            {
                m_moveSpeed = 0;
                isButton = false;
            }
        }

        if (m_moveSpeed > 0)
        {
            // The fling runs only if the last move before release was over 10 px. A leftward move
            // (below -10) turns the ring positively at 360 * m_moveSpeed degrees per second, in
            // the same direction as dragging does. For example, 1.5 gives 540 degrees per second,
            // slowing down as m_moveSpeed decays.
            var swipeMove = (m_endPosX - m_lastPosX);
            if (swipeMove < -10)
            {
                #region スライドSE再生
                LoopShotSlideSE();
                #endregion//スライドSE再生
                GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, 360 * m_moveSpeed * Time.deltaTime, 0);
            }
            else if (swipeMove > 10)
            {
                #region スライドSE再生
                LoopShotSlideSE();
                #endregion//スライドSE再生
                GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, 360 * -m_moveSpeed * Time.deltaTime, 0);
            }
            else
            {
                m_moveSpeed = 0;
                #region スライドSE再生停止
                StopSlideSE();
                #endregion//スライドSE再生停止
            }
            m_moveSpeed -= Time.deltaTime * brakePower;
        }
        else
        {
            m_moveSpeed = 0;
        }
        
        // At rest with no touch, or during a drag that began on a button, the sound stops and auto
        // rotation resumes if it is still allowed.
        if (m_moveSpeed == 0)
        {
            if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.None ||
                (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Moved && isButton))
            {
                #region スライドSE再生停止
                StopSlideSE();
                #endregion//スライドSE再生停止

                if (isAutoRotation)
                {
                    GetComponentFromName<Transform>("Relations", true).transform.eulerAngles += new Vector3(0, 360 * (rotateSpeed*0.05f) * Time.deltaTime, 0);
                }
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Syncs the last x on pause, so the first move after resume does not measure a large
            // delta.
            m_lastPosX = AppUtil.GetTouchPosition(0).x;
        }
    }

    #region Private Function

    private void TapIcon(RelationItem item)
    {
        // Taps are ignored while a swap is animating.
        if (isAnim)
        {
            return;
        }
        StartCoroutine(ChangeCharacter(item));
    }

    /// <summary>
    /// Plays the character out animation, slides every slot to its local origin and fades the ring
    /// to transparent, all at once over inAnimationTime. It then waits for the sequence to finish.
    /// </summary>
    IEnumerator MoveOrigin()
    {
        var anim = GetComponentFromName<Animation>("Character", true);
        anim.Play("Relation_CharaChange_Out");

        var seq = DOTween.Sequence();
        foreach (var relation in m_relations)
        {
            seq.Join(relation.transform.DOLocalMove(Vector3.zero, inAnimationTime).SetEase(inAnimationCurve));
        }
        seq.Join(GetComponentFromName<CanvasGroup>("Relations", true).DOFade(0.0f, inAnimationTime).SetEase(inAnimationCurve));
        seq.Play();
        yield return seq.WaitForCompletion();
    }

    /// <summary>
    /// Reverses MoveOrigin: it tweens each slot back to the Pos it recorded and fades the ring in
    /// over outAnimationTime.
    /// </summary>
    IEnumerator ReturnPosition()
    {
        var anim = GetComponentFromName<Animation>("Character", true);
        anim.Play("Relation_CharaChange_In");

        var seq = DOTween.Sequence();
        foreach (var relation in m_relations)
        {
            seq.Join(relation.transform.DOLocalMove(relation.Pos, outAnimationTime).SetEase(outAnimationCurve));
        }
        seq.Join(GetComponentFromName<CanvasGroup>("Relations", true).DOFade(1.0f, outAnimationTime).SetEase(outAnimationCurve));
        seq.Play();
        SEManager.Play("se107");
        yield return seq.WaitForCompletion();
    }

    IEnumerator ChangeCharacter(RelationItem item)
    {
        // 前のキャラクターを記憶
        var charaTexture = GetComponentFromName<RawImage>("@CharaIcon", true).texture;
        var name = AppUtil.FindObjectFromName<Text>(GetComponentFromName<RectTransform>("Character", true).gameObject, "@name", true).GetComponent<Text>().text;

        // The old centre's icon, name and CharCN are captured here, so they can be handed to the
        // tapped slot.
        int char_cn = m_charData.CharCN;

        // 選択されたキャラクターの情報を取得
        m_charData = HERONetwork.CharInfo.GetDataFromCN(item.CharCN);
        // Restores the previous data and stops without animating. isAnim is not yet set, so later
        // taps still work.
        if (m_charData == null)
        {
            // nullは選択されたアイコンが不透明（選べない）時に発生
            m_charData = HERONetwork.CharInfo.GetDataFromCN(char_cn);
            yield break;
        }

        isAnim = true;
        yield return StartCoroutine(MoveOrigin());

        GetComponentFromName<RawImage>("@CharaIcon", true).texture = item.GetIconTexture();
        AppUtil.FindObjectFromName<Text>(GetComponentFromName<RectTransform>("Character", true).gameObject, "@name", true).GetComponent<Text>().text = item.GetName();

        // The tapped slot takes the old central character, so the tap acts as a swap.
        item.CharCN = char_cn;
        item.SetCharacterData(charaTexture, name);

        for (int i = 0; i < m_charData.RelationList.Count; i++)
        {
            // Only slots whose CharCN appears in the new relation list are updated; a missing
            // match yields null and is skipped.
            var relation = m_relations.Find(j => j.CharCN == m_charData.RelationList[i].CharCN);
            if (relation == null)
            {
                continue;
            }
            // For example, rank 3 selects element 2 of rankTexture and lineColor.
            int num = Mathf.Max(m_charData.RelationList[i].Rank - 1, 0);
            relation.SetRelationRank(rankTexture[num]);
            relation.SetLineColor(lineColor[num]);
            relation.SetActive(true);
        }
        
        yield return StartCoroutine(ReturnPosition());
        isAnim = false;
    }

	/// <summary>
	/// Fills slots by index from RelationList. There must be at least as many slots as entries, and
	/// each CharCN must exist in the master model list. Icon loads run in the background, and this
	/// yields at once.
	/// </summary>
	IEnumerator LoadRelationIcon()
	{
		LoadCharacterIcon();
		for (int i = 0; i < m_charData.RelationList.Count; i++)
		{
			var data = MasterDataManager.Master.m_model.data.model.Find(j => j.char_cn == m_charData.RelationList[i].CharCN);
			string path = string.Format("UI/icon/chara_icon/{0}_256.png", data.icon_path);
			m_relations[i].LoadIcon(path, data.name);
			m_relations[i].CharCN = data.char_cn;
			int num = Mathf.Max(m_charData.RelationList[i].Rank - 1, 0);
			m_relations[i].SetRelationRank(rankTexture[num]);
			m_relations[i].SetLineColor(lineColor[num]);
			m_relations[i].SetActive(true);
		}
		yield break;
	}

	void LoadCharacterIcon()
	{
		var data = MasterDataManager.Master.m_model.data.model.Find(j => j.char_cn == m_charData.CharCN);
		string path = string.Format("UI/icon/chara_icon/{0}_256.png", data.icon_path);
		// The central icon stays hidden until its asset arrives; on an error it stays hidden.
		GetComponentFromName<RawImage>("@CharaIcon", true).gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// Unity's destroyed-object check: the callback can arrive after this screen has been
			// destroyed.
			if (this == null)
			{
				return;
			}

			if (error)
			{
				return;
			}
			GetComponentFromName<RawImage>("@CharaIcon", true).gameObject.SetActive(true);
			GetComponentFromName<RawImage>("@CharaIcon", true).texture = asset as Texture;
			AppUtil.FindObjectFromName<Text>(GetComponentFromName<RectTransform>("Character", true).gameObject, "@name", true).GetComponent<Text>().text = data.name;
		}, true);
	}

	#region スライドSE再生による再生回数制御
	/// <summary>
	/// スライドSE連続再生する
	/// </summary>
	void LoopShotSlideSE()
    {
        if (m_slideSELoopCheckCoroutine == null)
        {
            m_slideSELoopCheckCoroutine = StartCoroutine(LoopShotSlideSE_IE());
        }
    }
    /// <summary>
    /// スライドSE連続再生を止める
    /// </summary>
    void StopSlideSE()
    {
        if (m_slideSEAudio != null)
        {
            m_slideSEAudio.Stop();
            m_slideSEAudio = null;
        }
        if (m_slideSELoopCheckCoroutine != null)
        {
            StopCoroutine(m_slideSELoopCheckCoroutine);
            m_slideSELoopCheckCoroutine = null;
        }
    }
    /// <summary>
    /// スライドSE連続再生(コルーチン)
    /// </summary>
    /// <returns></returns>
    IEnumerator LoopShotSlideSE_IE()
    {
        while (true)
        {
            // Starts the clip again each time the previous one has finished, checking once per
            // frame, so the sound loops while the ring moves.
            if (m_slideSEAudio == null || !m_slideSEAudio.isPlaying)
            {
                m_slideSEAudio = SEManager.Play("se124");
            }
            yield return null;
        }
    }
    #endregion//スライドSE再生による再生回数制御
    #endregion
}
