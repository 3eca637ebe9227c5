/*
 * Runs the character filter popup, which has a filter-category group and a position group of
 * toggles. Start finds both groups, wires Cancel and OK, and calls SetInitToggles. SetInitToggles
 * checks the toggles named after the values stored in SortFilterManager, falling back to the ALL
 * and POSITIONALL toggles when a value is NONE. On OK, SetActiveToggles writes the checked toggles
 * back, and then the callback registered with SetCallBack runs. isToggleMute suppresses the click
 * sound while code sets the toggles.
 */
using HERO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

/// <summary>
/// フィルターのポップアップの設定
/// </summary>
public class CharacterFilterPopup : UIBase
{
	/// <summary>
	/// 絞り込みのグループ
	/// </summary>
	private ToggleGroup filterGroup;
	/// <summary>
	/// 絞り込みのポジションのグループ
	/// </summary>
	private ToggleGroup positionGroup;
	/// <summary>
	/// フィルター設定後のコールバック
	/// </summary>
	private System.Action doneCallBack;

    /// <summary>
    /// True only while SetInitToggles changes toggles itself, so those changes play no sound.
    /// </summary>
    bool isToggleMute = false;

    /// <summary>
    /// Unity イベント機能 - 初期化処理
    /// </summary>
    void Start()
    {
        // Cached because the listeners and SetActiveToggles use these groups after Start.
        filterGroup = GetComponentFromName<ToggleGroup>("@Filter");
        positionGroup = GetComponentFromName<ToggleGroup>("@Position");
        // フィルターのキャンセルボタンを押した時の処理
        GetComponentFromName<Button>("@FilterCancel").onClick.AddListener(() =>
        {
            // 選択音
            SEManager.Play("se102");
            // フィルターポップアップオブジェクトを削除
            Destroy(gameObject);
        });

        // フィルターの決定ボタンを押した時の処理
        GetComponentFromName<Button>("@FilterOk").onClick.AddListener(() =>
        {
            // 決定音
            SEManager.Play("se101");
            // フィルター設定の取得
            SetActiveToggles();
            // コールバック完了
            doneCallBack();
        });

        // フィルター初期設定
        SetInitToggles();
    }

    /// <summary>
    /// コールバック登録
    /// </summary>
    /// <param name="action"></param>
    public void SetCallBack(Action action)
    {
        // The OK handler invokes this without checking it, so it must be set before OK is pressed.
        doneCallBack = action;
    }

    /// <summary>
    /// フィルター初期設定
    /// </summary>
    public void SetInitToggles()
    {
        // Set before any isOn change, because turning a toggle on fires its onValueChanged
        // listeners.
        isToggleMute = true;
        // フィルター設定
        GetComponentFromName<ToggleGroup>("@Filter").SetAllTogglesOff();
        // Toggles are looked up by the enum member name, e.g. a stored value ALL selects the
        // toggle named "ALL"; a stored NONE also shows the ALL toggle.
        if (SortFilterManager.SharedInstance.CharacterFilterParam != SortFilterManager.CharacterFilter.NONE)
        {
            // フィルター情報のチェック
            GetComponentFromName<Toggle>(SortFilterManager.SharedInstance.CharacterFilterParam.ToString()).isOn
                            = true;
        }
        else
        {
            // フィルターがない場合はALL情報でチェック
            GetComponentFromName<Toggle>(SortFilterManager.CharacterFilter.ALL.ToString()).isOn
                            = true;
        }
        // Position uses the same scheme, with NONE shown as the POSITIONALL toggle.
        GetComponentFromName<ToggleGroup>("@Position").SetAllTogglesOff();
        // フィルターポジション情報のチェック
        if (SortFilterManager.SharedInstance.CharacterFilterPositionParam != SortFilterManager.CharacterFilterPosition.NONE)
        {
            GetComponentFromName<Toggle>(SortFilterManager.SharedInstance.CharacterFilterPositionParam.ToString()).isOn
                            = true;
        }
        else
        {
            GetComponentFromName<Toggle>(SortFilterManager.CharacterFilterPosition.POSITIONALL.ToString()).isOn
                            = true;
        }

        // 設定ボタンの切り替え時のイベントを登録
        foreach (var toggle in filterGroup.transform)
        {
            // Only children that carry a Toggle get a sound listener.
            if (((Transform)toggle).GetComponent<Toggle>() != null)
            {
                ((Transform)toggle).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    // The sound plays only for a toggle switched on while unmuted, not for the one
                    // switched off in the same group.
                    if (isOn && !isToggleMute)
                    {
                        // 選択音
                        SEManager.Play("se101");
                    }
                });
            }
        }
        // The position toggles get the same sound-only listener.
        foreach (var toggle in positionGroup.transform)
        {
            if (((Transform)toggle).GetComponent<Toggle>() != null)
            {
                ((Transform)toggle).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
                {
                    if (isOn && !isToggleMute)
                    {
                        // 選択音
                        SEManager.Play("se101");
                    }
                });
            }
        }
        // Unmuted at the end, so user clicks after setup play sounds.
        isToggleMute = false;
    }
    
    /// <summary>
    /// トグルの状態を取得
    /// </summary>
    private void SetActiveToggles()
    {
        // Takes the first checked filter toggle.
        var toggle = filterGroup.ActiveToggles().FirstOrDefault();
        // Defaults to ALL, so a toggle name that matches no CharacterFilter member stores ALL.
        SortFilterManager.SharedInstance.CharacterFilterParam = SortFilterManager.CharacterFilter.ALL;
        foreach (var n in Enum.GetValues(typeof(SortFilterManager.CharacterFilter)))
        {
            // The toggle's GameObject name must equal the enum member name for the match to
            // succeed.
            if (n.ToString() == toggle.name)
            {
                SortFilterManager.SharedInstance.CharacterFilterParam = (SortFilterManager.CharacterFilter)n;
            }
        }
        // Unlike the filter, an empty position group is allowed and stores NONE, which
        // SetInitToggles later shows as POSITIONALL.
        var position = positionGroup.ActiveToggles().FirstOrDefault();
        SortFilterManager.SharedInstance.CharacterFilterPositionParam = SortFilterManager.CharacterFilterPosition.NONE;
        if (position != null)
        {
            foreach (var n in Enum.GetValues(typeof(SortFilterManager.CharacterFilterPosition)))
            {
                if (n.ToString() == position.name)
                {
                    SortFilterManager.SharedInstance.CharacterFilterPositionParam = (SortFilterManager.CharacterFilterPosition)n;
                }
            }
        }
    }
}
