/*
 * ApplySafeArea turns Screen.safeArea from pixels into fractions of AppUtil's screen size. It then
 * clamps target's anchors into that range so the anchored region lies inside the safe area.
 */
using UnityEngine;

/// <summary>
/// SafeAreaを使って画面の端に寄せるスクリプト
/// 参照化不要
/// </summary>
public class SafeAreaBounds : MonoBehaviour
{
    private RectTransform target;

    void Awake()
    {
    }

    private void ApplySafeArea()
    {
        var safeArea = Screen.safeArea;

        var anchorMin = safeArea.position;
        var anchorMax = safeArea.position + safeArea.size;

        // For example, a safe area starting at y=102 on a screen 2436 high gives
        // anchorMin.y≈0.042.
        anchorMin.x /= AppUtil.ScreenWidth;
        anchorMin.y /= AppUtil.ScreenHeight;

        anchorMax.x /= AppUtil.ScreenWidth;
        anchorMax.y /= AppUtil.ScreenHeight;

        // Anchors already inside the safe range are left unchanged.
        target.anchorMin = new Vector2(
            Mathf.Clamp( target.anchorMin.x, anchorMin.x, anchorMax.x ),
            Mathf.Clamp( target.anchorMin.y, anchorMin.y, anchorMax.y ) );

        target.anchorMax = new Vector2(
            Mathf.Clamp( target.anchorMax.x, anchorMin.x, anchorMax.x ),
            Mathf.Clamp( target.anchorMax.y, anchorMin.y, anchorMax.y ) );
    }
}
