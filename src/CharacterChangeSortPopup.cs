/*
 * Runs the sort-options popup, which has one toggle group for the sort attribute and one for
 * ascending/descending order. Start finds both groups, wires the Cancel, OK and Clear buttons,
 * then calls SetInitToggles to show the sort stored in SortFilterManager. On OK, SetActiveToggles
 * writes the checked toggles back into SortFilterManager, and then the callback given to
 * SetCallBack runs. The isToggleMute flag is shared by every toggle listener. While code changes
 * toggles itself, the flag suppresses the click sound and the automatic choice of ascending order.
 */
using HERO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

/// <summary>
/// ソートのポップアップの設定
/// </summary>
public class CharacterChangeSortPopup : UIBase
{
	/// <summary>
	/// 属性のグループ
	/// </summary>
	private ToggleGroup attrGroup;
	/// <summary>
	/// ソートの昇順降順のグループ
	/// </summary>
	private ToggleGroup orderGroup;
	/// <summary>
	/// ソート完了コールバック
	/// </summary>
	private Action doneCallBack;

    /// <summary>
    /// チェック入れた時のトグルが鳴る演出を止める
    /// </summary>
    bool isToggleMute = false;

	/// <summary>
	/// Unity イベント機能 - 初期化処理
	/// </summary>
	void Start()
	{
		// Both groups are cached here because the toggle listeners and SetActiveToggles read them
		// later.
		attrGroup = GetComponentFromName<ToggleGroup>("@Attributes");
		orderGroup = GetComponentFromName<ToggleGroup>("@Orders");
		// ソートのキャンセルボタン
		GetComponentFromName<Button>("@SortCancel").onClick.AddListener(() =>
		{
			// 選択音
			SEManager.Play("se102");
			// ポップアップの枠を破棄
			Destroy(gameObject);
		});

		// ソートの決定ボタン
		GetComponentFromName<Button>("@SortOk").onClick.AddListener(() =>
		{
			// 決定音
			SEManager.Play("se101");
			// ソート情報の取得
			SetActiveToggles();
			// コールバック再生
			doneCallBack();
		});

        // クリアするボタン
        GetComponentFromName<Button>("@Clear").onClick.AddListener(() =>
        {
            // Raised so the toggle changes caused by clearing make no sound and set no default
            // order.
            isToggleMute = true;
            // 選択音
            SEManager.Play("se102");
            // ソートをクリアする
            SortFilterManager.SharedInstance.CurrentModelSortAttr = SortFilterManager.Attr.NONE;
            // Both values are reset before SetInitToggles, so it turns every toggle off and then
            // selects nothing.
            SortFilterManager.SharedInstance.CurrentModelSortOrder = SortFilterManager.Order.NONE;
            // 設定を初期化
            SetInitToggles();
            isToggleMute = false;
        });

		// 初期設定
		SetInitToggles();
	}

	/// <summary>
	/// コールバック登録
	/// </summary>
	/// <param name="action"></param>
	public void SetCallBack(Action action)
	{
		// Must be set before OK is pressed, because the OK handler invokes doneCallBack without
		// checking it.
		doneCallBack = action;
	}

    /// <summary>
    /// 現在選択しているソートオプションにチェックを入れる
    /// </summary>
    private void SetInitToggles()
    {
        // Muting covers the whole method, because the isOn assignments below fire the listeners of
        // toggles that already carry handlers from an earlier call.
        isToggleMute = true;
        // ソート属性の設定
        GetComponentFromName<ToggleGroup>("@Attributes").SetAllTogglesOff();
        // Toggles are found by GameObject name, so each toggle must be named exactly like its enum
        // member; NONE has no toggle and leaves the group empty.
        if (SortFilterManager.SharedInstance.CurrentModelSortAttr != SortFilterManager.Attr.NONE)
        {
            GetComponentFromName<Toggle>(SortFilterManager.SharedInstance.CurrentModelSortAttr.ToString()).isOn
                            = true;
        }

        // ソートのアップダウンの設定
        GetComponentFromName<ToggleGroup>("@Orders").SetAllTogglesOff();
        // The order group follows the same rule as the attribute group: the toggle name is the
        // Order member's name, and NONE leaves every toggle off.
        if (SortFilterManager.SharedInstance.CurrentModelSortOrder != SortFilterManager.Order.NONE)
        {
            GetComponentFromName<Toggle>(SortFilterManager.SharedInstance.CurrentModelSortOrder.ToString()).isOn
                            = true;
        }

        // 設定ボタンの切り替え時のイベントを登録
        foreach (var toggleGr in attrGroup.transform)
        {
            // Children without a Toggle component, such as decoration, are skipped; the listeners
            // are cleared first so that repeated calls from Clear do not stack handlers.
            if (((Transform)toggleGr).GetComponent<Toggle>() != null)
            {
                ((Transform)toggleGr).GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                ((Transform)toggleGr).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    // Only user clicks on a toggle being switched on are handled here; switch-off
                    // events and muted changes are ignored.
                    if (isOn && !isToggleMute)
                    {
                        // 選択音
                        SEManager.Play("se101");
                        // アップダウンの設定がなかったら
                        if (orderGroup.ActiveToggles().FirstOrDefault() == null)
                        {
                            // 昇順で設定
                            isToggleMute = true;
                            // Choosing an attribute while no order is checked selects the toggle
                            // named ASC; muting stops that toggle from playing a second sound.
                            GetComponentFromName<Toggle>(SortFilterManager.Order.ASC.ToString()).isOn
                            = true;
                            isToggleMute = false;
                        }
                    }
                });
            }
        }

        // The order toggles only play the selection sound and need no extra logic.
        foreach (var toggleOr in orderGroup.transform)
        {
            if (((Transform)toggleOr).GetComponent<Toggle>() != null)
            {
                ((Transform)toggleOr).GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                ((Transform)toggleOr).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    if (isOn && !isToggleMute)
                    {
                        // 選択音
                        SEManager.Play("se101");
                    }
                });
            }
        }
        // Unmuted only after all isOn changes above are done, so later user clicks play sounds
        // again.
        isToggleMute = false;
    }

    /// <summary>
    /// チェック入れたソートのオプションの設定
    /// </summary>
    private void SetActiveToggles()
    {
        // 属性の取得
        var SortAttrGroup = attrGroup.ActiveToggles().FirstOrDefault();
        // Reset first, so an empty group or a toggle name that matches no Attr member leaves NONE
        // stored.
        SortFilterManager.SharedInstance.CurrentModelSortAttr = SortFilterManager.Attr.NONE;
        foreach (var n in Enum.GetValues(typeof(SortFilterManager.Attr)))
        {
            // Nothing checked: the loop stops at once and NONE stays.
            if (SortAttrGroup == null)
                break;
            // The selected toggle's GameObject name is matched against each Attr member name to
            // turn the UI choice back into an enum value.
            if (n.ToString() == SortAttrGroup.name)
            {
                SortFilterManager.SharedInstance.CurrentModelSortAttr = (SortFilterManager.Attr)n;
                // The visible caption of the chosen toggle, read from its child named "Label", is
                // stored along with the enum.
                SortFilterManager.SharedInstance.characterChangeSortText = SortAttrGroup.transform.Find("Label").GetComponent<Text>().text;
            }
        }
        // 昇順降順の取得
        var SortOrderGroup = orderGroup.ActiveToggles().FirstOrDefault();
        // Same reset-then-match scheme as the attribute, for the order group.
        SortFilterManager.SharedInstance.CurrentModelSortOrder = SortFilterManager.Order.NONE;
        foreach (var n in Enum.GetValues(typeof(SortFilterManager.Order)))
        {
            if (SortOrderGroup == null)
                break;
            if (n.ToString() == SortOrderGroup.name)
            {
                SortFilterManager.SharedInstance.CurrentModelSortOrder = (SortFilterManager.Order)n;
            }
        }
    }

}
