/*
 * Sets up an offline Photon room, loads the environment, field and level bundles in that order,
 * starts FieldManager, then fades in. Characters are spawned through the static CreateCharacter
 * entry point from a prefab in an asset bundle at the "Player1" field point, and each new one
 * replaces the last. Every frame the current character turns with the horizontal input axis, and
 * the Cinemachine camera is pointed at its LookAt target.
 */
using Cinemachine;
using UnityEngine;

/// <summary>
/// キャラクター閲覧
/// </summary>
public class CharacterViewerScene : UIBase
{
    private static CharacterViewerScene instance = null;

    // ステージ情報.
    public string StageEnvPath = "Sample/daytime";
    public string StageFieldPath = "Sample/0001_field";
    public string StageLevelPath = "Sample/0001_level";

    // カメラ.
    public CinemachineVirtualCamera m_cmVirtualCameraPlayer;

    /// <summary>
    /// キャラクター操作.
    /// </summary>
    public static CharacterController CharacterController
    {
        // Returns null while no scene instance has been registered by Awake.
        get { return (instance == null) ? null : instance.m_characterController; }
    }

    /// <summary>
    /// キャラクター生成.
    /// </summary>
    /// <param name="path"></param>
    public static void CreateCharacter(string path)
    {
        // Calls made before Awake registers the instance are dropped without loading anything.
        if (instance == null)
        {
            return;
        }
        instance._CreateCharacter(path);
    }

    /// <summary>
    /// キャラクター生成.
    /// </summary>
    /// <param name="path"></param>
    void _CreateCharacter(string path)
    {
        // モデルを取得.
        AssetBundleManager.GetAssetAsync(string.Format("Character/{0}.prefab", path), (asset, error) =>
        {
            // Unity's overloaded equality treats a destroyed object as null, so a load that
            // finishes after this scene is gone does nothing.
            if (this == null)
            {
                return;
            }

            if (error)
            {
                return;
            }

            // If there is no "Player1" point, for example before FieldManager.Init has run, the
            // loaded prefab is not used and the current character stays.
            FieldPoint point = FieldManager.GetPoint("Player1");
            if (point != null)
            { // キャラクターを生成.
                GameObject obj = Instantiate(asset, point.Position, point.Rotation) as GameObject;
                // The old character is destroyed only after the new one exists, so there is never
                // a frame with neither.
                if (m_characterController != null)
                {
                    Destroy(m_characterController.gameObject);
                }
                // If the prefab has no CharacterController, this becomes null and the per-frame
                // rotation and camera steps stop.
                m_characterController = obj.GetComponent<CharacterController>();
            }
        }, false);
    }

    /// <summary>
    /// 起動.
    /// </summary>
    private void Awake()
    {
        // インスタンスを登録.
        instance = this;
    }

    /// <summary>
    /// コルーチン開始.
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator Start()
    {
        // With offlineMode on, JoinRandomRoom sets up a local room without a server connection.
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.JoinRandomRoom();

        // 環境をロード.
        yield return AssetBundleManager.LoadLevelAsync(string.Format("Field/{0}", StageEnvPath));

        // フィールドをロード.
        yield return AssetBundleManager.LoadLevelAsync(string.Format("Field/{0}", StageFieldPath));

        // レベルをロード.
        yield return AssetBundleManager.LoadLevelAsync(string.Format("Field/{0}", StageLevelPath));

        // フィールド管理を起動する.
        FieldManager.Init();

        // The fade runs only after all three loads and FieldManager.Init have finished.
        FadeManager.FadeIn(0.3f);
    }

    /// <summary>
    /// フレーム更新時処理.
    /// </summary>
	private void Update()
    {
        float deltaTime = Time.deltaTime;
        UpdateCharacter(deltaTime);
        UpdateCamera();
    }

    /// <summary>
    /// キャラクター操作.
    /// </summary>
    void UpdateCharacter(float deltaTime)
    {
        if (m_characterController == null)
        {
            return;
        }

        // Rotates about Y by -360 degrees per second at full deflection; for example Axis.x = 0.5
        // and deltaTime = 0.02 turns it by -3.6 degrees that frame.
        m_characterController.transform.eulerAngles += new Vector3(0f, -360f * ActionController.Axis.x * deltaTime, 0f);

    }

    /// <summary>
    /// カメラ操作.
    /// </summary>
    void UpdateCamera()
    {
        if (m_characterController == null)
        {
            return;
        }

        // Reassigned every frame so the camera picks up a character that has just replaced the
        // previous one.
        m_cmVirtualCameraPlayer.Follow = m_characterController.LookAt;
        m_cmVirtualCameraPlayer.LookAt = m_characterController.LookAt;
    }

    /// <summary>
    /// キャラクター操作.
    /// </summary>
    private CharacterController m_characterController;
}
