/*
 * Sort dialog whose toggles pick one attribute and one order, read from and written back to
 * SortFilterManager's shared instance. Start finds both toggle groups, wires the cancel, confirm
 * and clear buttons, and decides whether the SKILL or NONE toggle shows. It then displays the
 * active settings through SetInitToggles, which also adds click sounds and an attribute listener
 * that picks ascending order when none is set. isToggleMute keeps that listener quiet while the
 * code itself switches toggles. Confirm writes selections back by matching toggle names against
 * enum names, so each toggle object's name must equal its enum value's ToString.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>ソートウィンドウ</summary>
public class SortPopup : UIBase
{
    #region Field

    /// <summary>属性グループ</summary>
    private ToggleGroup attrGroup;

    /// <summary>オーダーグループ</summary>
    private ToggleGroup orderGroup;

    /// <summary>ソート決定時の処理</summary>
    private System.Action doneCallBack;

    /// <summary>ソートのキャンセル処理</summary>
    private System.Action cancelCallBack;

    /// <summary>初期設定読み込み時のONに変化ときのSE処理止めるフラグ</summary>
    private bool isToggleMute = false;

    #endregion Field

    #region MonobehaviourMethod

    private void Start()
    {
        //アタッチされているLabelを割り出して各グループ取得
        attrGroup = GetComponentFromName<ToggleGroup>("@Attributes");
        orderGroup = GetComponentFromName<ToggleGroup>("@Orders");

        //ソートウインドウキャンセルボタンが押された時の処理
        GetComponentFromName<Button>("@SortCancel").onClick.AddListener(() =>
        {
            SEManager.Play("se102"); //キャンセルSE

            //CallBack設定あれば処理
            if (cancelCallBack != null)
            {
                cancelCallBack();
            }

            // The popup is destroyed only here, after the cancel callback; the confirm handler
            // leaves it open.
            Destroy(gameObject);
        });

        //ソートウインドウ決定ボタンが押された時の処理
        GetComponentFromName<Button>("@SortOk").onClick.AddListener(() =>
        {
            SEManager.Play("se101"); //ソート成功SE

            //変更した値のシーン保持
            SetActiveToggles();

            //コールバック
            doneCallBack();
        });

        //クリアボタンが押された時の処理
        GetComponentFromName<Button>("@Clear").onClick.AddListener(() =>
        {
            //SEが鳴らないようにするフラグ
            isToggleMute = true;

            SEManager.Play("se102"); //ソートクリアSE

            //リセットボタンが押された時は初期値をアクティブにする
            SetInitToggles(SortFilterManager.SharedInstance.DefaultAttributes, SortFilterManager.SharedInstance.DefaultOrder);

            isToggleMute = false;
        });

        //[NONE]がデフォルト属性の場合は[SKILL]を隠す処理
        GetComponentFromName<Toggle>("SKILL").gameObject.SetActive(true);
        // Only one of SKILL and NONE is shown: NONE replaces SKILL when the default attribute is
        // NONE, which keeps the default's toggle available for Clear.
        GetComponentFromName<Toggle>("NONE").gameObject.SetActive(false);

        if (SortFilterManager.SharedInstance.DefaultAttributes == SortFilterManager.Attr.NONE)
        {
            GetComponentFromName<Toggle>("SKILL").gameObject.SetActive(false);
            GetComponentFromName<Toggle>("NONE").gameObject.SetActive(true);
        }

        //静的クラスから取得した設定値を基にアクティブに
        SetInitToggles(SortFilterManager.SharedInstance.ActiveAttributes, SortFilterManager.SharedInstance.ActiveOrder);
    }

    #endregion MonobehaviourMethod

    #region Other

    /// <summary>設定画面のコールバック設定</summary>
    public void SetCallBack(System.Action action, System.Action cancel = null)
    {
        // Both callbacks are read only when a button is pressed, so they take effect whenever they
        // are set before a press.
        doneCallBack = action;
        cancelCallBack = cancel;
    }

    /// <summary>表示時の基底としてアクティブで値が返ったものを切り替え/attr.Attribute/order.Order/</summary>
    private void SetInitToggles(SortFilterManager.Attr attr, SortFilterManager.Order order)
    {
        //バグの出るSEが鳴らないようにするフラグ
        isToggleMute = true;

        //属性ボタン非アクティブにして指定の属性ボタン割り出しアクティブに
        GetComponentFromName<ToggleGroup>("@Attributes").SetAllTogglesOff();
        // Every attribute toggle is turned off first and the one named after the enum value is
        // turned on, leaving exactly the given attribute selected.
        GetComponentFromName<Toggle>(attr.ToString()).isOn = true;

        //オーダーボタン非アクティブにして[none]のとき以外指定のオーダーボタン割り出しアクティブに
        GetComponentFromName<ToggleGroup>("@Orders").SetAllTogglesOff();
        // Order NONE is shown as no order toggle on; SetActiveToggles reads that state back as
        // NONE.
        if (order != SortFilterManager.Order.NONE)
        {
            GetComponentFromName<Toggle>(order.ToString()).isOn = true;
        }

        //属性チェンジで昇降順にSEが入る追加処理並びにボタンSE追加
        foreach (Transform attrChild in attrGroup.transform)
        {
            //ボタンのみ選択
            if (attrChild.GetComponent<Toggle>() != null)
            {
                //ボタンにトリガー設定
                if (attrChild.GetComponent<EventTrigger>() == null)
                {
                    // A trigger is added only to toggles that lack one, so repeated SetInitToggles
                    // calls (Start, then each Clear) don't stack click sounds.
                    EventTrigger trigger = attrChild.GetComponent<Toggle>().gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry();

                    entry.eventID = EventTriggerType.PointerClick;
                    entry.callback.RemoveAllListeners();
                    entry.callback.AddListener((data) => { SEManager.Play("se101"); });
                    trigger.triggers.Add(entry);
                }

                // Runtime listeners are cleared before adding, so repeated calls leave exactly
                // one.
                attrChild.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                attrChild.GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
                {
                    //変更後ONになったもののみ処理/初期設定で処理が走らないように
                    if (isOn && isToggleMute == false && orderGroup.ActiveToggles().FirstOrDefault() == null)
                    {
                        //属性を変えたときの昇格順デフォルト値ASCの選択
                        isToggleMute = true;
                        // Turns on ascending order, e.g. when an attribute is picked after Clear
                        // left order NONE; the condition limits this to switches to on made
                        // outside the muted sections while no order is on.
                        GetComponentFromName<Toggle>(SortFilterManager.Order.ASC.ToString()).isOn = true;
                        isToggleMute = false;
                    }
                });
            }
        }

        //すべてボタンにトリガー設定しSE設定
        foreach (Transform order2 in orderGroup.transform)
        {
            // Order toggles get only the click sound, with no value listener.
            if (order2.GetComponent<Toggle>() != null && order2.GetComponent<EventTrigger>() == null)
            {
                EventTrigger trigger = order2.GetComponent<Toggle>().gameObject.AddComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();

                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.RemoveAllListeners();
                entry.callback.AddListener((data) => { SEManager.Play("se101"); });
                trigger.triggers.Add(entry);
            }
        }

        //バグの出るSEが鳴らないように解除
        isToggleMute = false;
    }

    /// <summary>ソートウインドウ決定したボタンを取得</summary>
    private void SetActiveToggles()
    {
        //OldSortのAttributesを登録するかどうかのフラグ
        bool f = false;

        //属性
        Toggle attrActiveToggle = attrGroup.ActiveToggles().FirstOrDefault();
        // Reset to NONE first, so that with no active attribute toggle NONE is what gets saved.
        SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.NONE;
        // Each enum value is compared by name with the active toggle; with no toggle on, the loop
        // breaks at once.
        foreach (SortFilterManager.Attr attrVal in System.Enum.GetValues(typeof(SortFilterManager.Attr)))
        {
            if (attrActiveToggle == null)
            {
                break;
            }

            if (attrVal.ToString() == attrActiveToggle.name)
            {
                //Setのパラメータを登録
                if (attrVal != SortFilterManager.Attr.NONE)
                {
                    // f records that a real attribute was chosen; only then are OldAttributes and
                    // OldOrder updated, so the Old values keep the last non-NONE choice.
                    f = true;
                    SortFilterManager.SharedInstance.OldAttributes = attrVal;
                }

                //読みだした属性を静的クラスに登録
                SortFilterManager.SharedInstance.ActiveAttributes = attrVal;
            }
        }

        //オーダー
        Toggle orderActiveToggle = orderGroup.ActiveToggles().FirstOrDefault();
        // Order is reset the same way; e.g. attribute NONE with ASC sets ActiveOrder to ASC but
        // leaves OldOrder as it was.
        SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.NONE;

        foreach (SortFilterManager.Order orderVal in System.Enum.GetValues(typeof(SortFilterManager.Order)))
        {
            if (orderActiveToggle == null)
            {
                break;
            }

            if (orderVal.ToString() == orderActiveToggle.name)
            {
                //Setのパラメータを登録
                if (f == true)
                {
                    SortFilterManager.SharedInstance.OldOrder = orderVal;
                }

                //読みだしたオーダーを静的クラスに登録
                SortFilterManager.SharedInstance.ActiveOrder = orderVal;
            }
        }
    }

    #endregion Other
}
