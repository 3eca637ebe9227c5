/*
 * Asks how shared energies should be handled during a copy and reports the answer through the
 * callback passed to Init. Done reads the active toggle in @Toggles, matches its object name
 * against the EnergyRemove names, calls back and closes the popup. Cancel closes it without
 * calling back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// エナジー確認.
/// </summary>
public class PopupConfirmEnergy : UIBase
{
	/// <summary> 移動させるかの状態. </summary>
	private EnergyRemove active = default;
	/// <summary> コールバック. </summary>
	private Action<EnergyRemove> callback = default;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="action">アクション</param>
	public void Init(Action<EnergyRemove> action)
	{
		// コールバック設定
		callback = action;

		this.GetComponentFromName<Button>("@Done").onClick.AddListener(() =>
		{
			SEManager.Play("se101");

			// The toggle objects must be named exactly like the EnergyRemove values, such as OTHER
			// and COPY; if no name matches, the previous value of active is sent.
			Toggle activeToggle = this.GetComponentFromName<ToggleGroup>("@Toggles").ActiveToggles().FirstOrDefault();

			foreach (EnergyRemove state in Enum.GetValues(typeof(EnergyRemove)))
			{
				if (state.ToString() == activeToggle.name)
				{
					active = state;
				}
			}

			callback(active);

			Destroy(gameObject);
		});

		this.GetComponentFromName<Button>("@Cancel").onClick.AddListener(() =>
		{
			SEManager.Play("se102");

			Destroy(gameObject);
		});

		this.GetComponentFromName<Toggle>("OTHER").onValueChanged.AddListener(delegate (bool isOn)
		{
			if (isOn)
			{
				SEManager.Play("se101");
			}
		});

		this.GetComponentFromName<Toggle>("COPY").onValueChanged.AddListener(delegate (bool isOn)
		{
			if (isOn)
			{
				SEManager.Play("se101");
			}
		});
	}
}
