/*
 * Holds one wave's data: a camera rotation offset, the wave effect settings, and name-keyed points
 * and playables plus nav mesh links from its own subtree. FieldManager selects a wave by name and
 * then reads from it. SetWaveEffect stores the effect values, removes any previous effect object
 * and starts an asynchronous prefab load for known types. The lookups read the dictionaries and
 * list that _Init builds.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldWave : MonoBehaviour
{
    #region 初期設定系
    private Dictionary<string, FieldPoint> m_pointList;
    private Dictionary<string, StagePlayable> m_playableList;
    private List<FieldNavMeshLink> m_navMeshLinkList;

    /// <summary>
    /// The wave's rotation is combined with the Euler offset; the default (10,0,0) tilts 10 degrees
    /// about the local X axis.
    /// </summary>
    public Quaternion CameraRotation { get { return transform.rotation * Quaternion.Euler(m_cameraRotation); } }

    public Dictionary<string, FieldPoint> PointList { get { return m_pointList; } }
    public Dictionary<string, StagePlayable> PlayableList { get { return m_playableList; } }
    public List<FieldNavMeshLink> NavMeshLinkList { get { return m_navMeshLinkList; } }


    /// <summary>
    /// Euler angles in degrees, applied on top of the wave's own rotation.
    /// </summary>
    public Vector3 m_cameraRotation = new Vector3(10f, 0f, 0f);
    #endregion

    #region ウェイブ効果
    private int m_effectType; // 効果種別
    private float m_effectTime; // 効果時間(秒)
    private float m_effectDamage; // 効果ダメージ
    private bool m_isEffect; // 効果のON・OFF
    private GameObject m_effectObject; // エフェクトオブジェクト

    public int EffectType { get { return m_effectType; } } // 効果種別
    public float EffectTime { get { return m_effectTime; } } // 効果時間(秒)
    public float EffectDamage { get { return m_effectDamage; } } // 効果ダメージ
    public bool isEffect { get { return m_isEffect; } } // 効果のON・OFF


    /// <summary>
    /// ウェイブ効果設定
    /// </summary>
    /// <param name="effectTime"></param>
    /// <param name="isEffect"></param>
    public void SetWaveEffect(int effectType, float effectTime, float effectDamage, bool isEffect)
    {
        // The values are stored whatever the type, even when no visual exists for it.
        m_effectType = effectType;
        m_effectTime = effectTime;
        m_effectDamage = effectDamage;
        m_isEffect = isEffect;

        // The old effect is destroyed first so repeated calls do not stack visuals; a type with no
        // case below leaves no effect object.
        if (m_effectObject != null)
        {
            Destroy(m_effectObject);
            m_effectObject = null;
        }

        switch (m_effectType)
        {
            case 1:
                LoadEffect("WaveBurning_01");
                break;
        }
    }

    /// <summary>
    /// エフェクト読み込み
    /// </summary>
    private void LoadEffect(string name)
    {
        // The callback runs after the load; "this == null" uses Unity's equality to detect a wave
        // destroyed meanwhile, and on an error nothing is created.
        AssetBundleManager.GetAssetSync(string.Format("Effect/{0}.prefab", name), (asset, error) =>
        {
            if (this == null) { return; }
            if (error) { return; }
            m_effectObject = GameObject.Instantiate(asset) as GameObject;
            // Passing false keeps the prefab's local transform, so it sits relative to the wave's
            // origin.
            m_effectObject.transform.SetParent(transform, false);
        }, false);
    }
    #endregion


    #region リスト更新関連
    /// <summary>
    /// 初期化
    /// </summary>
    private void _Init()
    {
        // The dictionaries include inactive children, but nav mesh links come from active objects
        // only.
        m_pointList = this.InitList<FieldPoint>();
        m_playableList = this.InitList<StagePlayable>();

        {
            m_navMeshLinkList = new List<FieldNavMeshLink>();
            FieldNavMeshLink[] navMeshArray = GetComponentsInChildren<FieldNavMeshLink>(false);
            foreach (FieldNavMeshLink navMesh in navMeshArray)
            {
                m_navMeshLinkList.Add(navMesh);
            }
        }
    }
    #endregion


    #region 外向けインターフェース
    /// <summary>
    /// ポイント取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public FieldPoint GetPoint(string key)
    {
        // Like FieldManager.GetPoint, this throws on a null key.
        if (!PointList.ContainsKey(key)) { return null; }
        return PointList[key];
    }

    /// <summary>
    /// プレイアブル取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public StagePlayable GetPlayable(string key)
    {
        if (!PlayableList.ContainsKey(key)) { return null; }
        return PlayableList[key];
    }

    /// <summary>
    /// NavMeshのリンク取得
    /// </summary>
    /// <param name="startPoint"></param>
    /// <param name="endPoint"></param>
    /// <returns></returns>
    public FieldNavMeshLink GetPassingNavMeshLink(Vector3 startPoint, Vector3 endPoint)
    {
        // Returns the first link in list order that passes IsDuringPassing.
        foreach (FieldNavMeshLink navMeshLink in NavMeshLinkList)
        {
            if (!navMeshLink.IsDuringPassing(startPoint, endPoint)) { continue; }
            return navMeshLink;
        }

        return null;
    }
    #endregion


    #region 初期化系
    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public Dictionary<string, T> InitList<T>() where T : UnityEngine.Component
    {
        // Duplicate names resolve to the last object found.
        Dictionary<string, T> list = new Dictionary<string, T>();
        T[] elements = this.GetComponentsInChildren<T>(true);
        foreach (var elem in elements)
        {
            list[elem.name] = elem;
        }
        return list;
    }
    #endregion

    #region エディタ限定
    /// <summary>
    /// カメラ回転
    /// </summary>
    private void OnDrawGizmos()
    {
        // SetTRS with zero translation and unit scale builds a pure rotation.
        Matrix4x4 rotationMatrix = new Matrix4x4();
        rotationMatrix.SetTRS(Vector3.zero, CameraRotation, Vector3.one);

        Vector3 startPoint = transform.position + Vector3.up * 1.0f;
        // For a default offset on an unrotated wave, back rotated 10 degrees gives about (0, 0.17,
        // -0.98), so the marker sits about 4.9 units behind and 0.87 units above the start point.
        Vector3 endPoint = rotationMatrix.MultiplyPoint(Vector3.back) * 5.0f;
        Gizmos.color = Color.green;
        Gizmos.DrawRay(startPoint, endPoint);
        Gizmos.color = Color.green;
        Gizmos.DrawCube(startPoint + endPoint, Vector3.one * 0.5f);
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(startPoint, 0.1f);
    }
    #endregion
}
