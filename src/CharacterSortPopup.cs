/*
 * Edits the character sort key and sort direction through two toggle groups, and writes them to
 * SortFilterManager only when OK is pressed. Start wires Cancel (close without saving), OK (save,
 * then run the callback) and Clear (reset the toggles to the manager's defaults). It then checks
 * the toggles that match the saved settings. Toggles are matched to enum values by GameObject
 * name, both when checking them and when reading them back. Choosing a sort key with no direction
 * selected picks ascending automatically.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ソートポップアップ
/// </summary>
public class CharacterSortPopup : UIBase
{
	// 属性・表示順
	ToggleGroup attrGroup, orderGroup;

	// 完了コールバック
	System.Action doneCallBack;

	// ミュートフラグ
	private bool isToggleMute = false;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// トグルグループ取得
		attrGroup = this.GetComponentFromName<ToggleGroup>("@Attributes");
		orderGroup = this.GetComponentFromName<ToggleGroup>("@Orders");

		// キャンセル
		this.GetComponentFromName<Button>("@SortCancel").onClick.AddListener
		(
			() =>
			{
				SEManager.Play("se102");
				Destroy(gameObject);
			}
		);

		// 決定
		this.GetComponentFromName<Button>("@SortOk").onClick.AddListener
		(
			() =>
			{
				SEManager.Play("se101");
				SetActiveToggles();
				// The callback is called without a null check, so SetCallBack must be called
				// before the user can press OK.
				doneCallBack();
			}
		);

		// クリア
		this.GetComponentFromName<Button>("@Clear").onClick.AddListener
		(
			() =>
			{
				// トグルミュートオン
				isToggleMute = true;
				SEManager.Play("se102");
				// Clear only resets the toggles. The manager keeps its old values unless OK is
				// pressed afterwards.
				SetInitToggles(SortFilterManager.SharedInstance.DefaultCharacterSortParam, SortFilterManager.SharedInstance.DefaultCharacterSortOrder);
				isToggleMute = false;
			}
		);

		//初期状態の設定
		SetInitToggles(SortFilterManager.SharedInstance.CharacterSortParam, SortFilterManager.SharedInstance.CharacterSortOrder);
	}

	/// <summary>
	/// 決定時のコールバック登録
	/// </summary>
	/// <param name="action"></param>
	public void SetCallBack(System.Action action)
	{
		doneCallBack = action;
	}

	/// <summary>
	/// トグルの初期値設定
	/// </summary>
	/// <param name="sort"></param>
	/// <param name="order"></param>
	private void SetInitToggles(SortFilterManager.CharacterSort sort, SortFilterManager.Order order)
	{
		// トグルミュートオン
		isToggleMute = true;
		this.GetComponentFromName<ToggleGroup>("@Attributes").SetAllTogglesOff();
		// Each toggle is named after its enum value, so sort.ToString() finds the matching toggle.
		this.GetComponentFromName<Toggle>(sort.ToString()).isOn = true;

		this.GetComponentFromName<ToggleGroup>("@Orders").SetAllTogglesOff();
		// An order of NONE leaves every direction toggle off.
		if (order != SortFilterManager.Order.NONE)
		{
			this.GetComponentFromName<Toggle>(order.ToString()).isOn = true;
		}

		foreach(Transform child in attrGroup.transform)
		{
			if (child.GetComponent<Toggle>() != null)
			{
				// Clearing the old listeners first keeps repeated calls (from Clear) from adding
				// duplicate listeners and playing the sound several times.
				child.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
				child.GetComponent<Toggle>().onValueChanged.AddListener(
					(isOn) => {
						if(isOn && !isToggleMute)
						{
							SEManager.Play("se101");

							//表示順が未選択なら昇順を選択
							if (orderGroup.ActiveToggles().FirstOrDefault() == null )
							{
								this.GetComponentFromName<Toggle>(SortFilterManager.Order.ASC.ToString()).isOn = true;
							}
						}
					}
				);

			}
		}

		foreach (Transform child in orderGroup.transform)
		{
			if (child.GetComponent<Toggle>() != null)
			{
				child.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
				child.GetComponent<Toggle>().onValueChanged.AddListener(
					(isOn) => {
						if (isOn && !isToggleMute)
						{
							SEManager.Play("se101");
						}
					}
				);
			}
		}

		isToggleMute = false;
	}

	/// <summary>
	/// アクティブなトグル設定
	/// </summary>
	private void SetActiveToggles()
	{
		var attribute = attrGroup.ActiveToggles().FirstOrDefault();
		// The value is reset first, so when no toggle is on, or no toggle name matches, the result
		// is NONE.
		SortFilterManager.SharedInstance.CharacterSortParam = SortFilterManager.CharacterSort.NONE;
		foreach (SortFilterManager.CharacterSort _attr in System.Enum.GetValues(typeof(SortFilterManager.CharacterSort)))
		{
			if(attribute == null)
			{
				break;
			}

			// For example, an active toggle named "ASC" against Order.ASC.ToString() gives "ASC",
			// so the names match.
			if (_attr.ToString() == attribute.name)
			{
				SortFilterManager.SharedInstance.CharacterSortParam = _attr;
				// The "Label" child's visible text is stored for display elsewhere.
				SortFilterManager.SharedInstance.characterSortText = attribute.transform.Find("Label").GetComponent<Text>().text;
			}
		}

		var order = orderGroup.ActiveToggles().FirstOrDefault();
		SortFilterManager.SharedInstance.CharacterSortOrder = SortFilterManager.Order.NONE;
		// The direction is read back the same way. With nothing on, it stays NONE.
		foreach (SortFilterManager.Order _order in System.Enum.GetValues(typeof(SortFilterManager.Order)))
		{
			if (order == null)
			{
				break;
			}

			if (_order.ToString() == order.name)
			{
				SortFilterManager.SharedInstance.CharacterSortOrder = _order;
			}
		}
	}
}
