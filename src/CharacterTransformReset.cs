/*
 * Stores target local position, Euler rotation and scale, and writes the enabled ones back to this
 * transform in Reset. CharacterController calls Reset before each timeline playback. In the
 * editor, Unity also calls a method named Reset when the component is added or reset.
 */
using UnityEngine;

public class CharacterTransformReset : MonoBehaviour
{
    //ローカルポジションをリセットする
    public bool m_localPositionEnable = true;
    public Vector3 m_localPosition = Vector3.zero;

    //ローカルローテーションをリセットする
    public bool m_localRotationEnable = true;
    public Vector3 m_localRotation = Vector3.zero;
    
    //ローカルスケールをリセットする
    public bool m_localScaleEnable = true;
    public Vector3 m_localScale = Vector3.one;

    //--------------------------------------------------

    public void Reset()
    {
        if (m_localPositionEnable == true)
        {
            this.transform.localPosition = m_localPosition;
        }

        if (m_localRotationEnable == true)
        {
            // Stored as Euler degrees; (0, 90, 0) turns the object a quarter turn about Y.
            this.transform.localRotation = Quaternion.Euler(m_localRotation);
        }

        if (m_localScaleEnable == true)
        {
            this.transform.localScale = m_localScale;
        }
    }
}
