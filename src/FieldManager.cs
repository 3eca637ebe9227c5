/*
 * A single scene-wide manager indexes the stage components found under its own transform into
 * name-keyed dictionaries and lists, and exposes them through static accessors that return null or
 * defaults while no instance exists. Awake claims the static instance, and a later duplicate moves
 * its children onto the first one and destroys itself. Init must run after Awake to build the
 * lists, bake NavMeshSurfaces, make this scene active and apply quality reductions; the lookups
 * depend on it. UpdateWave then narrows the point, area and playable dictionaries to one wave's
 * subtree, and the wave-effect getters read from that current wave.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;

/// <summary>
/// フィールド管理
/// </summary>
public class FieldManager : MonoBehaviour
{
    /// <summary>
    /// The surviving manager, set in Awake; every static member routes through it.
    /// </summary>
    private static FieldManager instance;

    /// <summary>
    /// Set only by UpdateList, so it stays null until UpdateWave finds a matching wave.
    /// </summary>
    private FieldWave m_currentWave; // カレントフィールドウェイブ
    /// <summary>
    /// Waves keyed by GameObject name, such as "Wave3"; built once in _Init and never narrowed by
    /// UpdateList.
    /// </summary>
    private Dictionary<string, FieldWave> m_waveList; // フィールドウェイブリスト
    /// <summary>
    /// Covers the whole tree after _Init, but only the current wave's subtree after UpdateWave; the
    /// area and playable dictionaries behave the same way.
    /// </summary>
    private Dictionary<string, FieldPoint> m_pointList; // フィールドポイントリスト
    private Dictionary<string, FieldArea> m_areaList; // フィールドエリアリスト
    private Dictionary<string, StagePlayable> m_playableList; // プレイアブルリスト
    private List<Vector3> m_cameraPointList; // カメラポイントリスト
    /// <summary>
    /// Gimmicks in discovery order; _Init gives each a 1-based Index matching its position here
    /// plus one.
    /// </summary>
    private List<StageGimmick> m_gimmickList;
    private List<FieldNavMeshLink> m_navMeshLinkList;

    public static GameObject RootNode { get { return (instance == null) ? null : instance.gameObject; } }
    public static bool IsActive { set { if (instance == null) { return; } instance.gameObject.SetActive(value); } }
    public static FieldWave CurrentWave { get { return (instance == null) ? null : instance.m_currentWave; } } // カレントウェイブ
    public static Dictionary<string, FieldPoint> PointList { get { return (instance == null) ? null : instance.m_pointList; } } // ポイントリスト
    public static Dictionary<string, FieldArea> AreaList { get { return (instance == null) ? null : instance.m_areaList; } } // エリアリスト
    public static Dictionary<string, FieldWave> WaveList { get { return (instance == null) ? null : instance.m_waveList; } } // ウェイブリスト
    public static Dictionary<string, StagePlayable> PlayableList { get { return (instance == null) ? null : instance.m_playableList; } } // プレイアブルリスト
    public static List<StageGimmick> GimmickList { get { return (instance == null) ? null : instance.m_gimmickList; } } // ギミックリスト
    public static List<FieldNavMeshLink> NavMeshLinkList { get { return (instance == null) ? null : instance.m_navMeshLinkList; } } // NavMeshリンクリスト
    public static List<Vector3> CameraPointList { get { return (instance == null) ? null : instance.m_cameraPointList; } }

    /// <summary>
    /// Written by UpdateWave before the lookup, so it holds the requested number even when no wave
    /// by that name exists.
    /// </summary>
    private int m_currentWavePoint; // カレントウェイブポイント

    #region ウェイブ効果
    private Dictionary<int, int> m_waveEffectList = new Dictionary<int, int>(); // ウェイブ効果リスト

    /// <summary>
    /// ウェイブ効果開始
    /// </summary>
    /// <param name="wavePoint"></param>
    /// <param name="effectType"></param>
    /// <param name="effectTime"></param>
    /// <param name="effectDamage"></param>
    /// <param name="isEffect"></param>
    public static void WaveEffectStart(int wavePoint, int effectType, float effectTime, float effectDamage, bool isEffect)
    {
        // Targets the wave named "Wave" + wavePoint, which need not be the current wave; an
        // unknown number does nothing.
        FieldWave wave = GetWave(wavePoint);
        if (wave == null) { return; }
        wave.SetWaveEffect(effectType, effectTime, effectDamage, isEffect);
    }

    /// <summary>
    /// Wave効果タイプ取得
    /// </summary>
    /// <returns></returns>
    public static int GetWaveEffectType()
    {
        // Returns 0 without a current wave, so callers cannot tell "no wave" from an effect type
        // of 0.
        if (CurrentWave == null) { return 0; }
        return CurrentWave.EffectType;
    }

    /// <summary>
    /// Wave効果時間取得
    /// </summary>
    /// <returns></returns>
    public static float GetWaveEffectTime()
    {
        if (CurrentWave == null) { return 0f; }
        return CurrentWave.EffectTime;
    }

    /// <summary>
    /// Wave効果ダメージ取得
    /// </summary>
    /// <returns></returns>
    public static float GetWaveEffectDamage()
    {
        if (CurrentWave == null) { return 0f; }
        return CurrentWave.EffectDamage;
    }

    /// <summary>
    /// Wave効果フラグ取得
    /// </summary>
    /// <returns></returns>
    public static bool GetWaveIsEffect()
    {
        // Like the other getters, this falls back to a neutral value when no wave is current.
        if (CurrentWave == null) { return false; }
        return CurrentWave.isEffect;
    }

    #endregion


    #region ギミックの取得

    /// <summary>
    /// Picks the nearest idle Move-trigger gimmick within 1 unit whose forward faces roughly the
    /// same way as the caller. For example, gimmicks at 0.8 and 0.5 units that both face along the
    /// caller's forward give the 0.5 one.
    /// </summary>
    public static StageGimmick GetActionGimmick(Vector3 position, Vector3 forward)
    {
        StageGimmick target = null;
        float distance = 0f;

        foreach (StageGimmick gimmick in GimmickList)
        {
            if (gimmick.IsPlaying) { continue; }
            if (gimmick.triggerType != StageGimmick.TriggerType.Move) { continue; }

            // Both vectors are unit length, so the dot is the cosine of the angle between them;
            // 0.4 accepts up to about 66 degrees. A zero forward normalizes to zero, gives a dot
            // of 0 and is rejected.
            float fwdValue = Vector3.Dot(gimmick.transform.forward, forward.normalized);
            if (fwdValue < 0.4f) { continue; }

            float length = Vector3.Distance(gimmick.transform.position, position);
            if (length > 1f) { continue; }

            // The null check seeds distance from the first candidate, and the strict comparison
            // keeps the earlier gimmick on ties.
            if (target == null || distance > length)
            {
                target = gimmick;
                distance = length;
            }
        }

        return target;
    }

    /// <summary>
    /// Only Attack gimmicks whose trigger currently holds both characters qualify, as tracked by
    /// StageGimmick's enter and exit callbacks; the nearest to the attacker wins.
    /// </summary>
    public static StageGimmick GetStageGimmick(StageCharacter atkCharacter, StageCharacter defCharacter)
    {
        StageGimmick target = null;
        float distance = 0f;

        foreach (StageGimmick gimmick in GimmickList)
        {
            if (gimmick.IsPlaying) { continue; }
            if (gimmick.triggerType != StageGimmick.TriggerType.Attack) { continue; }
            if (!gimmick.IsCheckCollider(atkCharacter)) { continue; }
            if (!gimmick.IsCheckCollider(defCharacter)) { continue; }

            float length = Vector3.Distance(gimmick.transform.position, atkCharacter.transform.position);
            if (target == null || distance > length)
            {
                target = gimmick;
                distance = length;
            }
        }
        return target;
    }

    /// <summary>
    /// Indexes start at 1, so 0 or any unassigned value returns null; the first match in list order
    /// is returned.
    /// </summary>
    public static StageGimmick GetStageGimmick(int index)
    {
        foreach (StageGimmick gimmick in GimmickList)
        {
            if (gimmick.Index != index) { continue; }
            return gimmick;
        }

        return null;
    }
    #endregion

    #region NavMeshリンクの取得
    /// <summary>
    /// Returns the first link in list order whose corridor contains the move's midpoint, not the
    /// nearest link.
    /// </summary>
    public static FieldNavMeshLink GetPassingNavMeshLink(Vector3 startPoint, Vector3 endPoint)
    {
        foreach (FieldNavMeshLink navMeshLink in NavMeshLinkList)
        {
            if (!navMeshLink.IsDuringPassing(startPoint, endPoint)) { continue; }
            return navMeshLink;
        }

        return null;
    }
    #endregion
    #region 各種ステージ情報取得

    /// <summary>
    /// ポイント取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static FieldPoint GetPoint(string key)
    {
        // Dictionary.ContainsKey throws on a null key, so callers must pass a non-null name.
        if (!PointList.ContainsKey(key)) { return null; }
        return PointList[key];
    }

    /// <summary>
    /// エリア取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static FieldArea GetArea(string key)
    {
        if (!AreaList.ContainsKey(key)) { return null; }
        return AreaList[key];
    }

    /// <summary>
    /// ウェイブ取得
    /// </summary>
    /// <param name="wavePoint"></param>
    /// <returns></returns>
    public static FieldWave GetWave(int wavePoint)
    {
        // For example, 2 becomes the key "Wave2".
        return GetWave("Wave" + wavePoint);
    }
    public static FieldWave GetWave(string key)
    {
        if (!WaveList.ContainsKey(key)) { return null; }
        return WaveList[key];
    }

    /// <summary>
    /// プレイアブル取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static StagePlayable GetPlayable(string key)
    {
        if (!PlayableList.ContainsKey(key)) { return null; }
        return PlayableList[key];
    }
    #endregion

    #region ウェイブの更新
    /// <summary>
    /// ウェイブ更新
    /// </summary>
    /// <param name="num"></param>
    public static void UpdateWave(int num)
    {
        // The number is recorded before the wave lookup.
        instance.m_currentWavePoint = num;

        string key = "Wave" + num;
        FieldWave wave = GetWave(key);
        if (wave == null) { return; }

        if (instance == null) { return; }
        // Rebuilds the wave-scoped dictionaries only when the named wave exists.
        instance.UpdateList(wave);
    }

    /// <summary>
    /// ウェイブが更新された時の処理
    /// </summary>
    /// <param name="wave"></param>
    private void UpdateList(FieldWave wave)
    {
        // Only points, areas and playables are rescoped; waves, gimmicks and nav mesh links keep
        // their whole-stage lists.
        m_currentWave = wave;
        m_pointList = InitList<FieldPoint>(wave.gameObject);
        m_areaList = InitList<FieldArea>(wave.gameObject);
        // Inactive children of the wave are included because InitList searches with
        // includeInactive set to true.
        m_playableList = InitList<StagePlayable>(wave.gameObject);

        // カメラの更新も行う.
        // ステージのカメラ切り替え初期化.
        StageScene.UpdateCameraList(m_currentWave.transform.position);
    }
    #endregion

    #region フィールド管理の初期化
    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        if (instance == null) { return; }
        instance._Init();
    }
    #endregion

    #region 最適化関連
    /// <summary>
    /// ステージを軽くする.
    /// </summary>
    public static void Optimization(int level = (int)OptimizationManager.OPTIMIZATION.NORMAL)
    {
        if (instance == null) { return; }

        // Each reduction applies when level is at or below its threshold, so a level at or below
        // both thresholds turns off post-processing and shadows.
        if (level <= (int)OptimizationManager.OPTIMIZATION.LOW)
        {
            instance.Optimization_PostProcessing();
        }

        if (level <= (int)OptimizationManager.OPTIMIZATION.VERY_LOW)
        {
            instance.Optimization_Shadow();
        }
    }

    /// <summary>
    /// シャドウを外す.
    /// </summary>
    private void Optimization_Shadow()
    {
        // The default GetComponentsInChildren skips inactive objects, so lights under inactive
        // children keep their shadows.
        Light[] lights = gameObject.GetComponentsInChildren<Light>();
        foreach (var light in lights)
        {
            light.shadows = LightShadows.None;
        }
    }

    /// <summary>
    /// ポストエフェクトを外す.
    /// </summary>
    private void Optimization_PostProcessing()
    {
        // As with lights, only post-processing behaviours on active objects are disabled.
        PostProcessingBehaviour[] postProcessingBehaviours = gameObject.GetComponentsInChildren<PostProcessingBehaviour>();
        foreach (var postprocessing in postProcessingBehaviours)
        {
            postprocessing.enabled = false;
        }
    }
    #endregion

    #region 初期化
    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            // Reparenting removes the child from this transform, so the loop always takes index 0
            // until childCount reaches 0.
            for (;transform.childCount > 0;)
            {
                var child = transform.GetChild(0);
                // Passing false keeps each child's local transform, so it is placed relative to
                // the surviving manager rather than keeping its world pose.
                child.SetParent(instance.transform, false);
            }
            // Destroy is deferred to the end of the frame, hence the return so this duplicate
            // never claims the instance.
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void _Init()
    {
        // These dictionaries include inactive objects; gimmicks and nav mesh links below are
        // gathered from active objects only.
        m_pointList = this.InitList<FieldPoint>();
        m_areaList = this.InitList<FieldArea>();
        m_waveList = this.InitList<FieldWave>();
        m_playableList = this.InitList<StagePlayable>();

        m_gimmickList = new List<StageGimmick>();
        {
            StageGimmick[] gimmickArray = GetComponentsInChildren<StageGimmick>(false);
            foreach (StageGimmick gimmick in gimmickArray)
            {
                m_gimmickList.Add(gimmick);
                // Index is assigned after Add, so the first gimmick gets 1, the second 2, and so
                // on.
                gimmick.Index = m_gimmickList.Count;
            }
        }

        m_navMeshLinkList = new List<FieldNavMeshLink>();
        {
            FieldNavMeshLink[] navMeshArray = GetComponentsInChildren<FieldNavMeshLink>(false);
            foreach (FieldNavMeshLink navMesh in navMeshArray)
            {
                m_navMeshLinkList.Add(navMesh);
            }
        }

        //ナビメッシュのベイク
        {
            // Inactive surfaces are baked as well, since includeInactive is true here.
            NavMeshSurface[] surfaces = gameObject.GetComponentsInChildren<NavMeshSurface>(true);
            foreach (NavMeshSurface surface in surfaces)
            {
                surface.BuildNavMesh();
            }
        }

        // Unity creates new objects in the active scene, so objects instantiated from here on land
        // in this stage's scene.
        SceneManager.SetActiveScene(this.gameObject.scene);
        OptimizationManager.Optimization_Material( gameObject );
        // The saved screen level chooses how many of the quality reductions above apply.
        Optimization(LocalSaveDataManager.ConfigData.ScreenLevel);
    }
    #endregion

    #region 初期化関連
    /// <summary>
    /// リストの作成
    /// </summary>
    public Dictionary<string, T> InitList<T>() where T : UnityEngine.Component
    {
        // When several objects share a name, the last one found by GetComponentsInChildren
        // overwrites the earlier ones.
        Dictionary<string, T> list = new Dictionary<string, T>();
        T[] elements = this.GetComponentsInChildren<T>(true);
        foreach (var elem in elements)
        {
            list[elem.name] = elem;
        }
        return list;
    }

    /// <summary>
    /// Same as the overload above, but searches the given node's subtree; UpdateList uses it to
    /// scope lookups to one wave.
    /// </summary>
    public Dictionary<string, T> InitList<T>(GameObject node) where T : UnityEngine.Component
    {
        Dictionary<string, T> list = new Dictionary<string, T>();
        T[] elements = node.GetComponentsInChildren<T>(true);
        foreach (var elem in elements)
        {
            list[elem.name] = elem;
        }
        return list;
    }
    #endregion

    #region エディタ限定
    private void OnDrawGizmos()
    {
        // Null when there is no instance or the list was never assigned, so nothing is drawn then.
        if (CameraPointList == null) { return; }
        foreach (Vector3 point in CameraPointList)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawSphere(point, 0.1f);
        }
    }
    #endregion
}
