/*
 * Shows a bonus rate as "+N" on the @UP text, capped first at the type's maximum, so 80 with a cap
 * of 50 shows "+50".
 */
using UnityEngine;
using UnityEngine.UI;

public class EventSpecialIcon : UIBase
{
	public void Init(HERO.EventBonusType type, int bonusRate)
	{
		if (HERO.EventBonusParam.MaxRate.ContainsKey(type))
		{
			var rate = HERO.EventBonusParam.MaxRate[type];
			if (rate < bonusRate)
			{
				bonusRate = rate;
			}
		}

		var upText = GetComponentFromName<Text>("@UP");
		if (upText == null)
		{
			return;
		}
		upText.text = string.Format("+{0}", bonusRate);
	}
}
