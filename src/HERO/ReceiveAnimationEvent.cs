/*
 * Passes the string parameter of an animation event to SEManager.Play, so animation clips can
 * trigger sound effects by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace HERO
{
/// <summary>
/// アニメーションで呼び出される関数をまとめるクラス
/// </summary>
public class ReceiveAnimationEvent : MonoBehaviour
{
    /// <summary>
    /// SEを発生させる
    /// </summary>
    public void LaunchSE(string param)
    {
        SEManager.Play(param);
    }
}
}
