/*
 * Keeps this object on the camera passed to SetMainCamera by copying its position and rotation
 * every frame; with no camera set it stays where it is.
 */
using UnityEngine;


/// <summary>
/// AudioListenerをMainCamera上に常駐させる
/// </summary>
public class AudioListenerManager : MonoBehaviour
{
    public static AudioListenerManager SharedInstance;

    Transform m_mainCamera;


    /// <summary>
    /// MainCameraの設定
    /// </summary>
    public static void SetMainCamera(Transform mainCamera)
    {
        // Call only after this manager's Awake, which is where SharedInstance is assigned.
        SharedInstance.m_mainCamera = mainCamera;
    }


    void Awake()
    {
        SharedInstance = this;
    }

    void Update()
    {
        if( m_mainCamera == null ){
            return;
        }

        transform.position = m_mainCamera.position;
        transform.rotation = m_mainCamera.rotation;
    }
}
