/*
 * Runs a character model's Timeline playback. Awake indexes every child PlayableDirector by object
 * name and records the children that start inactive. It also collects the CharacterTransformReset
 * components, binds every director's tracks to this character, and starts "0000" jumped to its
 * end. Play switches directors: it stops the current one, re-hides the recorded objects, restores
 * transforms and the "Root" node, applies PlayerOnly/OfflineOnly muting, and plays. The current
 * director and its tag are the shared state read by IsPlaying, IsFinish and IsLoop. Lazy
 * properties find or create anchor transforms, while a key/object dictionary and an effect list
 * hold resources registered by timelines and callers.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

#region character playable data

public class CharacterController : MonoBehaviour
{
    [System.Serializable]
    public class CharacterPlayableData
    {
        [Tooltip("待機")]
        public GameObject Playable0000;

        [Tooltip("走り")]
        public GameObject Playable0002;
    }

    public CharacterPlayableData Playabledata;
    //PlayableDirectorが利用するリファレンス
    private Dictionary<string, object> m_referenceList;

    //RootMotion
    public Transform RootMotion;

    /// <summary>
    /// Found lazily on a child named "Character". The lookup repeats while it stays null.
    /// </summary>
    private Animator m_animator = null;
    /// <summary>
    /// モデルからの設定可能な各位置
    /// </summary>
    private Transform m_rootNode;
    /// <summary>
    /// LookAt is found by name. The other three anchors are created under RootNode on first access.
    /// </summary>
    private Transform m_lookAt;
    private Transform m_lookAtTop;
    private Transform m_lookAtBottom;
    private Transform m_lookAtCenter;

    /// <summary>
    /// 再生対象リスト
    /// </summary>
    private Dictionary<string, PlayableDirector> m_playableList;

    //再生中のカスケンスクリップの参照
    private PlayableDirector m_curentPlayable;
    //再生中ののタグ
    private PlayableTag m_curentPlayableTag = PlayableTag.State;

    /// <summary>
    /// デフォルトのタグ
    /// </summary>
    public enum PlayableTag
    {
        /// <summary>
        /// Only State makes Play a no-op when the same director is already playing. Every other tag
        /// restarts it.
        /// </summary>
        State,
        Attack,
        Damage,
        SpecialMove,
        Gimmick,
        /// <summary>
        /// Play rebinds the director with the camera binding cleared, so a UI timeline does not
        /// drive the active CinemachineBrain.
        /// </summary>
        UI
    }

    /// <summary>
    /// キャラクター声のパス
    /// 所属するプレイアブルに影響
    /// </summary>
    public string VoicePath = "0001";

    private CapsuleCollider m_capsuleCollider;

    /// <summary>
    /// カプセルコライダー
    /// </summary>
    public CapsuleCollider CapsuleCollider
    {
        get
        {
            // Without a CapsuleCollider the field stays null, so GetComponent runs again on each
            // access.
            if (m_capsuleCollider == null)
            {
                m_capsuleCollider = this.gameObject.GetComponent<CapsuleCollider>();
            }
            return m_capsuleCollider;
        }
    }

    /// <summary>
    /// カプセルの半径
    /// </summary>
    public float Radius
    {
        get
        {
            if (this.CapsuleCollider == null)
            {
                // Fallback radius when the character has no capsule.
                return 0.2f;
            }

            return this.CapsuleCollider.radius;
        }
    }

    /// <summary>
    /// Children that were inactive at Awake. Play deactivates them again before each playback, so
    /// objects switched on by a previous timeline disappear.
    /// </summary>
    private List<GameObject> m_hiddenList = null;

    /// <summary>
    /// Only components on objects that were active at Awake are collected, because
    /// GetComponentsInChildren is called without includeInactive.
    /// </summary>
    private List<CharacterTransformReset> m_transformResetList = null;

    /// <summary>
    /// Effects registered by callers; DestroyEffectObj destroys them and empties the list.
    /// </summary>
    private List<GameObject> m_effectObjList;

    /*========================================================================*/

    public Transform RootNode
    {
        get
        {
            if (m_rootNode == null)
            {
                // Looks up the child named "Root", including inactive ones. Play resets it to the
                // identity pose.
                m_rootNode = AppUtil.FindObjectFromName<Transform>(this.gameObject, "Root", true);
            }

            return m_rootNode;
        }
    }

    public Transform LookAt
    {
        get
        {
            if (m_lookAt == null)
            {
                m_lookAt = AppUtil.FindObjectFromName<Transform>(this.gameObject, "LookAt", true);
            }

            return m_lookAt;
        }
    }

    public Transform LookAtTop
    {
        get
        {
            if (m_lookAtTop == null)
            {
                // Requires a CapsuleCollider. For a height of 1.8 the anchor sits at local (0,
                // 1.8, 0) under RootNode. It is placed once, so later height changes are not
                // picked up.
                var lookAtTop = new GameObject("LookAtTop");
                m_lookAtTop = lookAtTop.transform;
                m_lookAtTop.SetParent(this.RootNode, false);
                m_lookAtTop.localPosition = new Vector3(0, this.CapsuleCollider.height, 0);
            }

            return m_lookAtTop;
        }
    }

    public Transform LookAtBottom
    {
        get
        {
            if (m_lookAtBottom == null)
            {
                // Stays at RootNode's local origin.
                var lookAtBottom = new GameObject("LookAtBottom");
                m_lookAtBottom = lookAtBottom.transform;
                m_lookAtBottom.SetParent(this.RootNode, false);
            }

            return m_lookAtBottom;
        }
    }

    public Transform LookAtCenter
    {
        get
        {
            if (m_lookAtCenter == null)
            {
                var lookAtCenter = new GameObject("LookAtCenter");
                m_lookAtCenter = lookAtCenter.transform;
                m_lookAtCenter.SetParent(this.RootNode, false);
                // Getting this anchor creates the top and bottom anchors if they are missing. With
                // a height of 1.8 it lands halfway, at (0, 0.9, 0).
                m_lookAtCenter.localPosition = (this.LookAtBottom.localPosition + this.LookAtTop.localPosition) * 0.5f;
            }

            return m_lookAtCenter;
        }
    }
    public Animator CharacterAnimator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = AppUtil.FindObjectFromName<Animator>(this.gameObject, "Character", true);
            }

            return m_animator;
        }
    }

    public PlayableDirector CurrentPlayable
    {
        get
        {
            return m_curentPlayable;
        }
    }

    public PlayableTag CurrentPlayableTag
    {
        get
        {
            return m_curentPlayableTag;
        }
    }

    /// <summary>
    /// 再生中のプレイアブルがループ設定かを判定するフラグ
    /// </summary>
    public bool IsLoop
    {
        get
        {
            if (m_curentPlayable == null)
            {
                return false;
            }

            // Only the Loop wrap mode counts; Hold and None report false, as does having no
            // current director.
            if (m_curentPlayable.extrapolationMode != DirectorWrapMode.Loop)
            {
                return false;
            }

            return true;
        }
    }


    /// <summary>
    /// 再生が終わっているかをするフラグ
    /// </summary>
    /// <returns></returns>
    public bool IsPlaying()
    {
        if (m_curentPlayable == null)
        {
            return false;
        }

        // A Hold director keeps holding its last frame after the end, so time against duration
        // decides here. Because Awake sets "0000" to its duration, a Hold "0000" reports false
        // right away.
        if (m_curentPlayable.extrapolationMode == DirectorWrapMode.Hold)
        {
            return m_curentPlayable.time < m_curentPlayable.duration;
        }
        
        return m_curentPlayable.state == PlayState.Playing;
    }

    /// <summary>
    /// 再生が終わっているかをするフラグ
    /// </summary>
    /// <param name="name">再生を判定するプレイアブルの名称</param>
    /// <returns></returns>
    public bool IsPlaying(string name)
    {
        if (m_curentPlayable == null)
        {
            return false;
        }

        // Compares only the name, not the play state, so this overload answers the same as
        // IsCurent.
        if (m_curentPlayable.name != name)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 再生が終わっているかをするフラグ
    /// </summary>
    /// <param name="name">再生を判定するプレイアブルの名称</param>
    /// <returns></returns>
    public bool IsFinish(string name)
    {
        if (m_curentPlayable == null)
        {
            return false;
        }

        if (m_curentPlayable.name != name)
        {
            return false;
        }

        // True only when the current director has this name and is Paused.
        return m_curentPlayable.state == PlayState.Paused;
    }

    public bool IsCurent(string name)
    {
        if (m_curentPlayable == null)
        {
            return false;
        }

        if (m_curentPlayable.name != name)
        {
            return false;
        }

        return true;
    }



    /// <summary>
    /// 指定された名称のプレイアブルを取得する。
    /// </summary>
    /// <param name="name">取得するプレイアブルの名称</param>
    /// <returns>取得されたプレイアブル</returns>
    public PlayableDirector GetPlayable(string name)
    {
        // A null or empty name, or a name not among the indexed directors, gives null instead of
        // throwing.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        if (!m_playableList.ContainsKey(name))
        {
            return null;
        }

        return m_playableList[name];
    }

    public Dictionary<string, PlayableDirector> PlayableList
    {
        get
        {
            return m_playableList;
        }
    }

    /*========================================================================*/

    /// <summary>
    /// プレイアブルから参照されるリソースの一覧
    /// </summary>
    public Dictionary<string, object> ReferenceList
    {
        get
        {
            // Created on first use, so GetReference and SetReference work even before anything is
            // stored.
            if (m_referenceList == null)
            {
                m_referenceList = new Dictionary<string, object>();
            }
            return m_referenceList;
        }
    }

    /// <summary>
    /// 足元のワールド座標
    /// </summary>
    /// <value>ワールド足元ポジション.</value>
    public Vector3 FootPosition
    {
        get
        {
            // The offset goes through the full transform, including scale and rotation. At an
            // identity pose at the origin this gives (0, -0.6, 0), and at scale 2 it gives (0,
            // -1.2, 0).
            return transform.TransformPoint(Vector3.down * 0.6f);
        }
    }

    /*========================================================================*/

    /// <summary>
    /// 指定された名称のプレイアブルを再生する。
    /// </summary>
    /// <param name="name">プレイアブルの名称</param>
    /// <param name="playableTag">タグ</param>
    public void Play(string name, PlayableTag playableTag = PlayableTag.State)
    {
        PlayableDirector playable = this.GetPlayable(name);
        if (playable == null)
        {
            // Unknown names are ignored silently.
            return;
        }
        
        this.Play(playable, playableTag);
    }

    /// <summary>
    /// 指定されたプレイアブルを再生する。
    /// </summary>
    /// <param name="playable">プレイアブル</param>
    /// <param name="playableTag">タグ</param>
    public void Play(PlayableDirector playable, PlayableTag playableTag = PlayableTag.State)
    {
        if (playable == null)
        {
            return;
        }

        //UI用はカメラを開放する
        if (playableTag == PlayableTag.UI)
        {
            this.Bind(playable, true);
        }

        //再生中のカスケンスクリップと同じ場合は何もしない
        //ただしPlayableTag.State以外と何も再生していない場合は実行する
        if (this.IsPlaying())
        {
            switch (playableTag)
            {
                case PlayableTag.State:
                    if (playable == m_curentPlayable)
                    {
                        return;
                    }
                    break;

                default:
                    break;
            }
        }
        

        //再生中のカスケンスクリップがあれば停止する
        if (CurrentPlayable != null)
        {
            CurrentPlayable.Stop();
        }

        // A director whose own object started inactive is in this list and gets deactivated here
        // as well. The activation below turns it back on.
        foreach (GameObject hidden in m_hiddenList)
        {
            hidden.SetActive(false);
        }

        //トランスフォームを初期値に戻す
        foreach (CharacterTransformReset character in m_transformResetList)
        {
            character.Reset();
        }

        // The root pose is cleared after the per-object resets, so a CharacterTransformReset on
        // RootNode itself is overridden.
        if(RootNode != null)
        {
            RootNode.localPosition = Vector3.zero;
            RootNode.localRotation = Quaternion.Euler(0,0,0);
            RootNode.localScale = Vector3.one;
        }
     
        //ミュート設定
        this.Mute(playable);


        // The new tag is stored even when the director is the same one being restarted.
        m_curentPlayable = playable;
        m_curentPlayableTag = playableTag;

        m_curentPlayable.gameObject.SetActive(true);
        
        m_curentPlayable.Play();
    }

    /// <summary>
    /// マテリアルを上書きする（シェーダーのみ置き換え）
    /// </summary>
    /// <param name="overwriteMaterial"></param>
    public void OverwriteMaterial(Material overwriteMaterial)
    {
        // Includes inactive renderers. Reading renderer.materials gives per-renderer material
        // instances, so the shader change does not touch shared assets.
        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
       
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                // The case-sensitive substring test skips any material whose name contains "eye";
                // "Eye" would not match.
                if (material.name.IndexOf("eye") != -1)
                {
                    //瞳用のマテリアルは無視
                    continue;
                }

                //シェダー上書き
                material.shader = overwriteMaterial.shader; 
            }
        }
    }

    /*========================================================================*/

    //再生時に参照されるリソースの管理
    public object GetReference(string key)
    {
        // A missing key gives null. SetReference overwrites any earlier value for the same key.
        if (!this.ReferenceList.ContainsKey(key))
        {
            return null;
        }
        return this.ReferenceList[key];
    }

    public void SetReference(string key, object value)
    {
        this.ReferenceList[key] = value;
    }

    /*========================================================================*/

    private void Awake()
    {
        //プレイアブルのリストを作成
        m_playableList = InitList<PlayableDirector>();

        //非表示オブジェクトの一覧を作成
        m_hiddenList = new List<GameObject>();
        // Only objects with activeSelf false are recorded. A child that is active itself but sits
        // under an inactive parent is not.
        foreach (Transform t in transform.GetComponentsInChildren<Transform>(true))
        {
            if (t.gameObject.activeSelf == false)
            {
                m_hiddenList.Add(t.gameObject);
            }
        }

        //トランスフォームのリセット用オブジェクトを取得
        m_transformResetList = new List<CharacterTransformReset>();
        foreach (CharacterTransformReset t in transform.GetComponentsInChildren<CharacterTransformReset>())
        {
            m_transformResetList.Add(t);
        }

        m_effectObjList = new List<GameObject>();

        //再生用のリストをコンポーネントに再生対象の参照を与える
        Bind();

        //初期再生
        m_curentPlayable = GetPlayable("0000");
        // Plays "0000" and jumps to its end, so the character starts in that timeline's final
        // pose. The tag keeps its State default.
        if (m_curentPlayable != null)
        {
            m_curentPlayable.gameObject.SetActive(true);
            m_curentPlayable.Play();
            m_curentPlayable.time = m_curentPlayable.duration;
        }

        OptimizationManager.Optimization_Material(gameObject);
    }

    private IEnumerator Start()
    {
        // The animator keeps animating off-screen. Renderers are paused through Pauser for the
        // first frame and resumed on the next.
        CharacterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        Pauser pauser = new Pauser();
        pauser.PauseRenderer(gameObject);
        yield return null;
        pauser.Resume();
    }

    #region Bind

    //リスト分の再生用のバインドを行う
    public void Bind()
    {
        // Binds every indexed director to this character with the camera binding included.
        foreach (PlayableDirector director in m_playableList.Values)
        {
           this.Bind(director);
        }
    }


    /// <summary>
    /// プレイアブル内のバインドを行う。
    /// </summary>
    /// <param name="director"></param>
    public void Bind(PlayableDirector director, bool ignoreCamera = false)
    {
        // The director named "0024" has its wrap mode forced to None on every bind, so IsPlaying
        // judges it by play state, not by time.
        if(director.name == "0024")
        {
            director.extrapolationMode = DirectorWrapMode.None;
        }

        // A director without an asset is skipped after the warning. The casts below assume every
        // asset is a TimelineAsset.
        if (director.playableAsset == null)
        {
            Debug.LogWarning(string.Format("PlayableAsset NoneError {0}:{1}",name,  director.name));
            return;
        }

        foreach (PlayableBinding playbleBinding in director.playableAsset.outputs)
        {
            // Bindings that expect neither Transform nor CinemachineBrain receive GameObjects:
            // this object for "CharacterRoot" and the animator's object for "CharacterAnimator".
            // Other stream names are left untouched.
            if (playbleBinding.sourceBindingType != typeof(Transform) && playbleBinding.sourceBindingType != typeof(CinemachineBrain))
            {
                //ルートオブジェクトのバインディング
                if (playbleBinding.streamName.Equals("CharacterRoot"))
                {
                    director.SetGenericBinding(playbleBinding.sourceObject, this.gameObject);
                }

                //タイムラインコントロールトラックのバインディング
                else if (playbleBinding.streamName.Equals("CharacterAnimator"))
                {
                    if (this.CharacterAnimator != null)
                    {
                        director.SetGenericBinding(playbleBinding.sourceObject, this.CharacterAnimator.gameObject);
                    }
                }
            }

            #region 置き換え
            else if (playbleBinding.sourceBindingType == typeof(Transform))
            {
                //ルートオブジェクトのバインディング
                if (playbleBinding.streamName.Equals("CharacterRoot"))
                {
                    director.SetGenericBinding(playbleBinding.sourceObject, this.transform);
                }

                //タイムラインコントロールトラックのバインディング
                else if (playbleBinding.streamName.Equals("CharacterAnimator"))
                {
                    if (this.CharacterAnimator != null)
                    {
                        director.SetGenericBinding(playbleBinding.sourceObject, this.CharacterAnimator.transform);
                    }
                }
            }
            #endregion

            else if (playbleBinding.sourceBindingType == typeof(CinemachineBrain))
            {
                //タイムラインコントロールトラックのバインディング
                if (ignoreCamera)
                {
                    //カメラの参照を開放する
                    director.SetGenericBinding(playbleBinding.sourceObject, null);
                }
                else
                {
                    // With no brain present, the camera binding is left as it was.
                    if(CinemachineCore.Instance.BrainCount > 0)
                    {

                        director.SetGenericBinding(playbleBinding.sourceObject, CinemachineCore.Instance.GetActiveBrain(0));
                    }
                }
            }
        }

        foreach (TrackAsset track in ((TimelineAsset)director.playableAsset).GetOutputTracks())
        {
            //子プレイアブルの参照を設定
            if (track.name.Equals("CharacterPlayable"))
            {
                // Each clip on a "CharacterPlayable" track is matched to another director of this
                // character by display name. Its control source is then pointed at that director's
                // object. Clips with no matching director are skipped, and the clip asset is
                // assumed to be a ControlPlayableAsset.
                foreach (TimelineClip clip in track.GetClips())
                {
                    PlayableDirector childDirector = GetPlayable(clip.displayName);
                    if (childDirector == null)
                    {
                        continue;
                    }

                    ControlPlayableAsset controlAsset = (ControlPlayableAsset)clip.asset;
                    PropertyName exposedName = controlAsset.sourceGameObject.exposedName;
                    director.SetReferenceValue(exposedName, childDirector.gameObject);
                }
            }
        }

        //キャラクターのリファレンスを設定
        director.SetReferenceValue("CharacterController", this);
    }
    /// <summary>
    /// バインド情報が存在するプレイアブルを調査し再生を停止する。
    /// </summary>
    /// <param name="director"></param>
    public void Mute(PlayableDirector director)
    {
        //タイムラインのルート以下のみを対象とする
        foreach (TrackAsset rootTrack in ((TimelineAsset)director.playableAsset).GetRootTracks())
        {
            // Only "PlayerOnly" and "OfflineOnly" root tracks are handled. Their children's mute
            // state is set, not the root track's own. PlayerOnly is muted unless this controller
            // belongs to the local player character, and OfflineOnly is muted whenever Photon is
            // online. Play calls this every time, so tracks unmute again once the conditions hold.
            bool mute = false;

            if(rootTrack.name.Equals("PlayerOnly"))
            {
                if(PhotonView_Character.PlayerCharacter == null)
                {
                    mute = true;
                }else if(PhotonView_Character.PlayerCharacter.CharacterController != this)
                {
                    mute = true;
                }
            }
            else if(rootTrack.name.Equals("OfflineOnly"))
            {
                if(!PhotonNetwork.offlineMode)
                {
                    mute = true;
                }
            }
            else
            {
                continue;
            }


            foreach (TrackAsset track in rootTrack.GetChildTracks())
            {
                track.muted = mute;
            }
        }
    }

    /// <summary>
    /// バインド情報が存在するプレイアブルを調査し再生を行う。
    /// </summary>
    /// <param name="director"></param>
    public void UnMute(PlayableDirector director)
    {
        //タイムラインのルート以下のみを対象とする
        foreach (TrackAsset rootTrack in ((TimelineAsset)director.playableAsset).GetRootTracks())
        {
            // Unmutes the children of both groups regardless of player or network state.
            bool mute = false;

            if (rootTrack.name.Equals("PlayerOnly"))
            {
            }
            else if (rootTrack.name.Equals("OfflineOnly"))
            {
                
            }
            else
            {
                continue;
            }


            foreach (TrackAsset track in rootTrack.GetChildTracks())
            {
                track.muted = mute;
            }
        }
    }

    /// <summary>
    /// キャラクターボイスのトラックをミュートする。
    /// </summary>
    /// <param name="director"></param>
    public void MuteVoice(PlayableDirector director)
    {
        //タイムラインのルート以下のみを対象とする
        foreach (TrackAsset rootTrack in ((TimelineAsset)director.playableAsset).GetRootTracks())
        {
            // Root tracks whose name contains "Character Voice Track" are muted themselves.
            // Nothing shown here unmutes them, and Mute does not touch them.
            bool mute = false;

            if (rootTrack.name.Contains("Character Voice Track"))
            {
                mute = true;
            }
            else
            {
                continue;
            }
            rootTrack.muted = mute;
        }
    }
    #endregion


    #region Init


    /// <summary>
    /// ゲームオブジェクトから指定したコンポーネントのリストを作成する
    /// キャラクターコントローラーの任意のコンポーネントで利用する
    /// </summary>
    /// <typeparam name="T">任意のコンポーネントタイプを指定する</typeparam>
    /// <returns>要素名をKeyとした辞書型</returns>
    private Dictionary<string, T> InitList<T>() where T : Component
    {
        // Keys are GameObject names and inactive children are included. If two objects share a
        // name, the one found later in the hierarchy replaces the earlier one.
        Dictionary<string, T> dictionary = new Dictionary<string, T>();
        T[] components = GetComponentsInChildren<T>(true);
        for (int i = 0; i < components.Length; ++i)
        {
            T component = components[i];
            dictionary[component.name] = component;
        }

        return dictionary;
    }

    #endregion


    #region Eff

    public void RegisterEffectObj(GameObject effectObj) { 
        if (m_effectObjList == null)
        {
            m_effectObjList = new List<GameObject>();
        }

        m_effectObjList.Add(effectObj);
    }

    public void DestroyEffectObj()
    {
        // Effects already destroyed elsewhere compare equal to null and are skipped. The list is
        // emptied either way.
        foreach(var obj in m_effectObjList)
        {
            if(obj != null)
            {
                Destroy(obj);

            }
        }

        m_effectObjList.Clear();
    }

    #endregion

}
#endregion
