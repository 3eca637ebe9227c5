/*
 * Static helpers for Unity scenes. They reparent objects, search GameObject hierarchies for
 * components by name, by type or up the parent chain, and switch layers, canvas cameras and
 * animations. They also read touch or mouse input through one TouchInfo enum, write numbers as
 * kanji numerals, build coloured label text, project a point onto a segment and tween a number in
 * a UI Text. The methods share no state. The touch helpers call GetTouchInfo, so mouse and touch
 * devices report the same phases, and the name-based finders all lead into one search routine.
 */
using UnityEngine;
using System.Collections.Generic;
using Math = System.Math;
using System;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;

public static class AppUtil
{
	/// <summary>
	/// TouchInfo mirrors the TouchPhase values so a TouchPhase can be cast straight into it; None
	/// uses 65535, which is outside the TouchPhase values, to mean "no input".
	/// </summary>
	public enum TouchInfo
	{
	 	None		= 65535,
        Began		= (int)TouchPhase.Began,
        Moved		= (int)TouchPhase.Moved,
        Stationary	= (int)TouchPhase.Stationary,
        Ended		= (int)TouchPhase.Ended,
        Canceled	= (int)TouchPhase.Canceled
	}

	public static int ScreenWidth;
	public static int ScreenHeight;

	private static Func<int, string> gsc;

	public static void AddChild(GameObject parent, GameObject obj)
	{
		// Assigning transform.parent keeps the world pose, so the local position, rotation and
		// scale are saved and re-applied to keep the same local offset under the new parent; a
		// null parent moves the object to the scene root.
		Vector3 orgPosition = obj.transform.localPosition;
		Quaternion orgRotation = obj.transform.localRotation;
		Vector3 orgScale = obj.transform.localScale;
		obj.transform.parent = (parent != null) ? parent.transform : null;
		obj.transform.localPosition = orgPosition;
		obj.transform.localRotation = orgRotation;
		obj.transform.localScale	= orgScale;
	}

	public static Dictionary<string, T> GetComponentList<T>(GameObject node) where T : UnityEngine.Component
	{
		Dictionary<string, T> ret = new Dictionary<string, T>();
		T c;

		// Includes inactive objects and node itself; when two components share a name, the later
		// one in traversal order overwrites the earlier entry.
		foreach (T comp in node.GetComponentsInChildren<T>(true)) {
			c = comp;
			ret[c.name] = c;
		}

		return ret;
	}

	public static void SetCanvasRenderCamera(GameObject root)
	{
		// Only canvases that have no camera yet are given Camera.main; cameras already assigned
		// are kept.
		foreach (Canvas c in root.GetComponentsInChildren(typeof(Canvas), true)) {
			if (c.worldCamera != null)
				continue;
			c.worldCamera = Camera.main;
		}
	}

	public static void RemoveItems<T>(GameObject root) where T : Component
	{
		// Also matches components on root itself, so root can be destroyed too. Objects are
		// deactivated first because Destroy only takes effect at the end of the frame.
		foreach (T comp in root.GetComponentsInChildren(typeof(T), true)) {
			comp.gameObject.SetActive(false);
			GameObject.Destroy(comp.gameObject);
		}
	}
	public static void RemoveItems(GameObject root)
	{
		// Destroy is deferred, so childCount and the child indices stay stable through this loop.
		for(int i=0;i<root.transform.childCount;i++)
		{
			Transform child = root.transform.GetChild(i);
			child.gameObject.SetActive(false);
			GameObject.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// 名前からコンポーネントを探索する(完全一致を優先し、なければ最初の部分一致)
	/// </summary>
	public static T FindObjectFromName<T>(this GameObject root, string name, bool partialMatch = true) where T : UnityEngine.Component
	{
		T partial = null;

		// An exact match is returned at once; otherwise the first partial match in traversal order
		// is held while the scan goes on. Example: children "OkButton" then "Ok", name "Ok":
		// "OkButton" is held as partial, then "Ok" is returned. A null name returns the first
		// component found.
		foreach (T comp in root.GetComponentsInChildren<T>(true)) {
			if (name == null) {
				return comp;
			}
			if (name == comp.name) {
				return comp;
			}
			if (partial != null)
				continue;

			if (partialMatch && comp.name.IndexOf(name) != -1) {
				partial = comp;
			}
		}

		return partial;
	}

	// 名前なし: 最初に見つかったコンポーネント
	public static T FindObjectFromName<T>(this GameObject root) where T : UnityEngine.Component
	{
		return FindObjectFromName<T>(root, null);
	}

	/// <summary>
	/// 指定名のオブジェクト以下から名前でコンポーネントを探索する
	/// </summary>
	public static T FindObjectFromName<T>(this GameObject parent, string rootname, string name, bool partialMatch = true) where T : UnityEngine.Component
	{
		// The container is always found by partial match; partialMatch applies only to the inner
		// search.
		Transform rootTransform = FindObjectFromName<Transform>(parent, rootname, true);
		if (rootTransform == null) {
			Debug.Log("FindObjectFromName Error : " + rootname + " Not Found");
			return null;
		}

		return FindObjectFromName<T>(rootTransform.gameObject, name, partialMatch);
	}

	/// <summary>
	/// 名前からコンポーネントを探索する(UIBase.GetComponentFromName と同じ)
	/// </summary>
	public static T GetComponentFromName<T>(this GameObject root, string name, bool partialMatch = false) where T : UnityEngine.Component
	{
		// Defaults to exact matching, unlike FindObjectFromName.
		return FindObjectFromName<T>(root, name, partialMatch);
	}

	/// <summary>
	/// 階層上で表示中か
	/// </summary>
	public static bool GetActive(this GameObject obj)
	{
		return obj != null && obj.activeInHierarchy;
	}

	/// <summary>
	/// GameObjectからコンポーネントを探索する(親子関係をたどる)
	/// </summary>
	public static T FindComponentFromParent<T>(this Transform rootTransform) where T : UnityEngine.Component
	{
		for(Transform t=rootTransform; t!=null; t=t.parent ) {
			T comp = t.GetComponent<T>();
			// Casting to UnityEngine.Object uses Unity's null comparison, so missing or destroyed
			// components count as null and the walk moves up to the parent; the starting transform
			// is checked first.
			if((UnityEngine.Object)comp != null) {
				return comp;
			}
		}

		return null;
	}

	/// <summary>
	/// 指定オブジェクトから末端までの階層を取得
	/// </summary>
	public static string GetFullPathInHierarchy(Transform rootObj)
	{
		string name = string.Empty;

		// Builds from the leaf upward, prepending each parent; e.g. Canvas > Panel > Button gives
		// "Canvas.Panel.Button".
		for(Transform t=rootObj; t!=null; t=t.parent ){
			if(name!=string.Empty)
				name = "."+name;

			name = t.name+name;
		}

		return name;
	}

	public static void ChangeLayer(GameObject root, int layer)
	{
		// Includes inactive descendants and root itself.
		foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
			child.gameObject.layer = layer;
		}
	}

	// Convert the integer to Kansuji(Writing system used in Japan)
	public static string ToKansuji(int number)
	{
		if (number == 0)
		    return "零";
		string[] place = new string[] { "", "十", "百", "千" };
		string[] unit = new string[] { "", "万", "億", "兆", "京" };
		string[] nums = new string[] { "", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

		string ret = string.Empty;
		int i = 0;
		// Digits are read from the least significant end, with i counting the position: i%4 picks
		// 十/百/千 inside a four-digit group and i/4 picks the group marker. A marker is added only
		// when its group is non-zero, and a 1 before 十/百/千 is written without 一. Example 12345: 五,
		// 四十五, 三百四十五, 二千三百四十五, then 一万二千三百四十五. Negative input skips the loop and returns an empty
		// string.
		while (number > 0)
		{
		    int nplace = i % 4;
		    int nnum = number % 10;

		    if (nplace == 0 && number % 10000 > 0)
		        ret = unit[i / 4] + ret;

		    if (nplace != 0 && nnum == 1)
		        ret = place[nplace] + ret;
		    else if (nnum != 0)
		        ret = nums[nnum] + place[nplace] + ret;

		    i++;
		    number /= 10;
		}

		return ret;
	}

	public static string ToDaiji(int number)
	{
		if (number == 0)
		    return "零";
		string[] place = new string[] { "", "拾", "百", "千" };
		string[] unit = new string[] { "", "万", "億", "兆", "京" };
		string[] nums = new string[] { "", "壱", "弐", "参", "四", "五", "六", "七", "八", "九" };

		string ret = string.Empty;
		int i = 0;
		// Same digit walk as ToKansuji with the formal numeral set; 10 gives 拾 and 11 gives 拾壱.
		while (number > 0)
		{
		    int nplace = i % 4;
		    int nnum = number % 10;

		    if (nplace == 0 && number % 10000 > 0)
		        ret = unit[i / 4] + ret;

		    if (nplace != 0 && nnum == 1)
		        ret = place[nplace] + ret;
		    else if (nnum != 0)
		        ret = nums[nnum] + place[nplace] + ret;

		    i++;
		    number /= 10;
		}

		return ret;
	}

	public static void AnimationSkip(Animation anim)
	{
		string clipName = string.Empty;
		// Only the first playing state is found; setting its time to the clip length makes the
		// next evaluation land on the final frame.
		foreach (AnimationState state in anim) {
			if(anim.IsPlaying(state.name)) {
				clipName = state.name;
				break;
			}
		}

		if (clipName != string.Empty) {
			anim [clipName].time = anim.GetClip(clipName).length;
		}
	}


	public static bool AnimationIsPlaying(Animation anim, string clipName = "")
	{
		// An empty clipName means "is any clip playing".
		if (clipName != string.Empty) {
			return anim.IsPlaying(clipName);
		}

		bool ret = false;
		foreach(AnimationState state in anim)
		{
			if(anim.IsPlaying(state.name)) {
				ret = true;
				break;
			}
		}

		return ret;
	}


	// ラベルのテキスト先頭を異なる色にする処理
	public static string GetTextHeadFontColorForUILabel(string text, Color32 headColor, Color32 bodyColor, int headTextLength = 1)
	{
		string orgText		= text;

		// 指定の色コードに変換
		string headColorCode	= string.Format("[{0,0:X2}{1,0:X2}{2,0:X2}{3,0:X2}]", headColor.r, headColor.g, headColor.b, headColor.a);
		string bodyColorcode	= string.Format("[{0,0:X2}{1,0:X2}{2,0:X2}{3,0:X2}]", bodyColor.r, bodyColor.g, bodyColor.b, bodyColor.a);

		// テキストを分割して改めて結合
		return string.Format("{0}{1}{2}{3}",
			headColorCode, text.Substring(0, headTextLength),
			bodyColorcode, text.Substring(headTextLength)
		);
	}


	/// <summary>
	/// 指定タッチ番号の情報取得
	/// </summary>
	/// <param name="touchNo"></param>
	/// <returns></returns>
	public static TouchInfo GetTouchInfo(int touchNo=0)
	{
		if(Input.touchSupported) {
			if(Input.touchCount > touchNo) {
				// The cast is valid because TouchInfo shares the TouchPhase numeric values.
				return (TouchInfo)Input.GetTouch(touchNo).phase;
			}
		}
		else {
						
			// Down is tested before held because GetMouseButton is also true on the press frame; a
			// held button reports Moved even when the pointer is still.
			if(Input.GetMouseButtonDown(0)) return TouchInfo.Began;
			if(Input.GetMouseButton(0)) return TouchInfo.Moved;
			if(Input.GetMouseButtonUp(0)) return TouchInfo.Ended;
		}

		return TouchInfo.None;
	}

	/// <summary>
	/// 指定タッチ番号の座標
	/// </summary>
	/// <param name="touchNo"></param>
	/// <returns></returns>
	public static Vector3 GetTouchPosition(int touchNo=0)
	{
		if(Input.touchSupported) {

			if(Input.touchCount > touchNo) {
				Touch t = Input.GetTouch(touchNo);
				return new Vector3(t.position.x, t.position.y, 0);
			}
		}
		else {
			// The mouse stands in only for touch 0 and only while GetTouchInfo reports a phase;
			// otherwise Vector3.zero is returned, the same as for a missing touch.
			if(touchNo == 0) {
				TouchInfo info = GetTouchInfo(0);
				if(info != TouchInfo.None) {
					return Input.mousePosition;
				}
			}
		}

		return Vector3.zero;
	}

	/// <summary>
	/// タッチしているポインタの数を取得
	/// </summary>
	/// <returns></returns>
	public static int GetTouchCount()
	{
		int count = 0;
		if(Input.touchSupported) {
			count = Input.touchCount;
		}
		else {
			// Without touch support the count is 1 while the left button is pressed, held or
			// released this frame, and 0 otherwise.
			TouchInfo info = GetTouchInfo(0);
			if(info != TouchInfo.None) {
				count = 1;
			}
		}

		Debug.Log(string.Format("GetTouchCount Touch Supported ?:{0}, Count:{1}", Input.touchSupported.ToString(), count));

		return count;
	}


	/// <summary>
	/// Vector3用。Array.Clone()が使えない。
	/// </summary>
	public static Vector3 Vector3Clone(Vector3 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}
	/// <summary>
	/// Quaternion用。Array.Clone()が使えない。
	/// </summary>
	public static Quaternion QuaternionClone(Quaternion q)
	{
		return new Quaternion(q.x, q.y, q.z, q.w);
	}

	/// <summary>
	/// 指定文字列を指定の長さで切り詰める
	/// </summary>
	/// <param name='str'>
	/// String.
	/// </param>
	/// <param name='length'>
	/// Length.
	/// </param>
	public static string AbridgementString(string str, int length)
	{
		// 現在の文字列が指定の長さに収まっていたらなにもしない
		if(str.Length <= length)
			return str;

		// 指定の長さで切り詰め取得
		string ret = str.Substring(0, length-1);

		// 語尾に3点リーダを付与
		ret += "...";

		// The result is length+2 characters long, e.g. "abcdefgh" with length 5 becomes "abcd...".
		return ret;
	}

	/// <summary>
	/// 直線上の点でもっとも距離の近い座標を返す。
	/// </summary>
	/// <param name='A'>
	/// a.
	/// </param>
	/// <param name='B'>
	/// B.
	/// </param>
	/// <param name='P'>
	/// P.
	/// </param>
	public static Vector3 GetLineNearestPoint(Vector3 A, Vector3 B, Vector3 P)
	{
		// A=>Bベクトル
		var AB = new Vector3()
		{
			x = B.x - A.x,
			y = B.y - A.y,
			z = B.z - A.z
		};
		// A=>Pベクトル
		var AP = new Vector3()
		{
			x = P.x - A.x,
			y = P.y - A.y,
			z = P.z - A.z
		};

		// a/b比率。a/bベクトルのどのへんが距離が近いのか
		var hrate = (AB.x*AP.x + AB.y*AP.y + AB.z*AP.z) / (AB.x * AB.x + AB.y * AB.y + AB.z * AB.z);

		// hrate is the projection of AP onto AB as a fraction of AB, clamped to the segment here.
		// Example A=(0,0,0), B=(10,0,0), P=(4,3,0): 40/100 = 0.4, giving (4,0,0); P=(-2,1,0) gives
		// a negative rate and returns A.
		if(hrate <= 0f) {		// Aより別の場所にあるときはA
			return A;
		}
		if(hrate >= 1f) {		// Bより別の場所にあるときはB
			return B;
		}

		// ベクトル上に存在する直線上の点
		var ret = new Vector3()
		{
			x = A.x + hrate * AB.x,
			y = A.y + hrate * AB.y,
			z = A.z + hrate * AB.z
		};

		return ret;
	}

	public static Tweener TweenText(Text text, int initialValue, int finalValue,
		float duration, string operation = "", Func<int, string> convertor = null)
	{
		if (convertor == null) {
			// Default formatting is plain ToString.
			convertor = it => it.ToString();                      
		}
		// The getter supplies the start value, so the tween always begins at initialValue; each
		// step writes operation as a prefix, e.g. "+" with 0 to 100 shows "+0" up to "+100".
		return DOTween.To(
			()        => initialValue,
			it => { text.text = operation + convertor(it); },
			finalValue, duration
		);
	}

}
