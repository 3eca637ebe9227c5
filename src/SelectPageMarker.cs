/*
 * Builds a row of toggles used as page markers and colours the selected one yellow and the rest
 * black. Init with count 0 marks the component inactive so ChangeToggle does nothing. Otherwise it
 * creates count + 1 toggles under "@CheckBoxContents", all joined to one ToggleGroup; for example,
 * count 3 gives 4 markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectPageMarker : UIBase
{
	private List<Toggle> Toggles = new List<Toggle>();
	private bool Active = true;

	public void Init(int count)
	{
		if (count == 0)
		{
			Active = false;
			return;
		}

		Toggles.Clear();

		for (int i = 0; i < count + 1; ++i)
		{
			GameObject createObj = InstantiatePrefab(GetComponentFromName<RectTransform>("@CheckBoxContents", true).gameObject, "@BaseCheckBox");
			createObj.GetComponent<Toggle>().group = GetComponentFromName<ToggleGroup>(name, true);
			Toggles.Add(createObj.GetComponent<Toggle>());
		}

		ValueChanged();
	}

	public void ValueChanged()
	{
		foreach (Toggle toggle in Toggles)
		{
			if (toggle == null)
			{
				// A null toggle ends the whole pass, so any toggles after it keep their old
				// colour.
				return;
			}
			if (toggle.isOn)
			{
				toggle.GetComponent<RawImage>().color = new Color(1f, 0.9f, 0f);
			}
			else
			{
				toggle.GetComponent<RawImage>().color = new Color(0f, 0f, 0f);
			}
		}
	}

	public void ChangeToggle(int No)
	{
		if (!Active)
		{
			return;
		}
		// No must be a valid index, from 0 to count inclusive, into the toggles built by Init.
		Toggles[No].isOn = true;
		ValueChanged();
	}
}
