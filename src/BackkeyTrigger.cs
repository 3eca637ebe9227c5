/*
 * Lets code press a UI Button on the same GameObject as if it had been tapped, but only when a
 * real tap would reach it. Execute checks that the button exists, is active and is interactable,
 * then IsButtonClickable projects it to the screen and raycasts there. If the button is the
 * topmost hit, the click is passed to ButtonEx when present, otherwise sent as a pointer click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ボタンを押したり、▼を押したりするためのクラス
/// </summary>
public class BackkeyTrigger : MonoBehaviour
{
    /// ボタン
    private Button m_button;

    /// <summary>
    /// 生成
    /// </summary>
    void Awake()
    {
        // If there is no Button on this object, m_button stays null and Execute always returns
        // false.
        m_button = GetComponent<Button>();
    }

    /// <summary>
    /// 実行
    /// </summary>
    /// <returns></returns>
    public bool Execute()
    {
        if( m_button == null ) { return false; }
        if( m_button.gameObject.GetActive() == false  ) { return false; }
        if (m_button.interactable == false) { return false; }

        // A button hidden behind another raycast-blocking UI element at its own position is
        // treated as not pressable.
        if( IsButtonClickable( m_button ) == false ) { return false; }

        // ButtonEx is preferred so its own Execute handles the press; without it, a synthetic
        // PointerEventData click is sent to the button's GameObject.
        ButtonEx buttonEx = m_button.GetComponent<ButtonEx>();
        if( buttonEx != null )
        {
            buttonEx.Execute();
        }
        else
        {
            ExecuteEvents.Execute( m_button.gameObject, new PointerEventData( EventSystem.current ), ExecuteEvents.pointerClickHandler );
        }

        return true;
    }

    /// <summary>
    /// クリック出来るか
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool IsButtonClickable( Button item )
    {
        var parent = item.transform;
        // Climbs from the button itself up to the nearest object with a Canvas, whose camera is
        // needed for the projection; it returns false if no ancestor has one.
        while( parent.GetComponent<Canvas>() == null )
        {
            parent = parent.parent;
            if( parent == null )
            {
                return false;
            }
        }

        // The RectTransform position is the world position of the pivot, so the test point is the
        // pivot on screen, usually the button's center.
        Vector2 vector = RectTransformUtility.WorldToScreenPoint( parent.GetComponent<Canvas>().worldCamera,
                                                                 item.gameObject.GetComponent<RectTransform>().position ); //スクリーン座標の取得

        PointerEventData data = new PointerEventData( EventSystem.current );
        data.position = vector;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll( data, results );

        if( 1 <= results.Count )
        {
            // Only the topmost hit counts; it passes when that hit is the button or any child of
            // it, such as its label.
            if( IsParent( item.gameObject, results[0].gameObject ) == false ) { return false; } //親でない場合終了
        }
        else { return false; }

        return true;
    }

    /// <summary>
    /// 親か判定
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="child"></param>
    /// <returns></returns>
    private bool IsParent( GameObject parent, GameObject child )
    {
        // The walk starts at child itself, so an object counts as its own parent and a direct hit
        // on the button passes.
        var t = child.transform;
        while( t != null )
        {
            if( t.gameObject == parent ) { return true; }
            t = t.transform.parent;
        }
        return false;
    }
}
