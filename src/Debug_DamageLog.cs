/*
 * Keeps a scrolling debug log: Awake publishes the instance through sInstance, and each AddLogText
 * clones a template row into the content and scrolls down.
 */
#pragma warning disable
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class Debug_DamageLog : UIBase
{
	private void Awake()
	{
		Debug_DamageLog.sInstance = this;
	}

	public void Suicide()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void AddLogText(string log)
	{
		GameObject logObject = UnityEngine.Object.Instantiate<GameObject>(base.GetComponentFromName<RectTransform>("DamageLog", true).gameObject, base.GetComponentFromName<RectTransform>("Content", true).transform);
		logObject.GetComponentInChildren<Text>().text = log;
		logObject.gameObject.SetActive(true);
		// Zero is the bottom position, which keeps the newest row in view.
		base.GetComponentFromName<ScrollRect>("Scroll_View", true).verticalNormalizedPosition = 0f;
	}

	public static Debug_DamageLog sInstance;
}
