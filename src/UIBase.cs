using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面・ポップアップ・リストアイテム共通の基底クラス
/// </summary>
public class UIBase : MonoBehaviour
{
	// プレハブ参照(インスペクタで設定). 名前で引く.
	[SerializeField]
	protected List<Object> m_objectList = new List<Object>();

	/// <summary>
	/// 自分の階層(非アクティブ含む)から名前でコンポーネントを探す
	/// </summary>
	public T GetComponentFromName<T>(string name, bool partialMatch = false) where T : Component
	{
		return AppUtil.FindObjectFromName<T>(gameObject, name, partialMatch);
	}

	/// <summary>
	/// 登録済みのオブジェクトを名前で取得. 無ければResourcesから読む.
	/// </summary>
	public Object GetObject(string name)
	{
		foreach (Object obj in m_objectList)
		{
			// Skips slots left empty in the inspector; on duplicate names the first match wins.
			if (obj != null && obj.name == name)
			{
				return obj;
			}
		}
		// Falls back to a Resources path, which gives null when nothing is found there.
		return Resources.Load(name);
	}

	/// <summary>
	/// 名前のプレハブを生成してparentの子にする(nullならルート). 名前は元のまま.
	/// </summary>
	public GameObject InstantiatePrefab(GameObject parent, string name)
	{
		// An asset with this name that is not a GameObject becomes null, so nothing is created.
		return InstantiatePrefab(parent, GetObject(name) as GameObject);
	}

	public GameObject InstantiatePrefab(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(prefab);
		// Drops Unity's "(Clone)" suffix so later lookups by name still find it.
		obj.name = prefab.name;
		AppUtil.AddChild(parent, obj);
		return obj;
	}

	/// <summary>
	/// 自分の階層から T を持つアイテムを全て消す
	/// </summary>
	public void RemoveItems<T>() where T : Component
	{
		AppUtil.RemoveItems<T>(gameObject);
	}

	/// <summary>
	/// 階層が変わった後に T の検索結果を更新する. 検索は毎回階層をたどるので何もしない.
	/// </summary>
	public void UpdateScriptList<T>() where T : Component
	{
	}

	/// <summary>
	/// 自分(includeChildren なら子も)の T の有効・無効を切り替える
	/// </summary>
	public void SetEnableComponent<T>(bool enable, bool includeChildren = false) where T : Behaviour
	{
		// Passing true to GetComponentsInChildren also reaches inactive children.
		T[] components = includeChildren ? GetComponentsInChildren<T>(true) : GetComponents<T>();
		foreach (T component in components)
		{
			component.enabled = enable;
		}
	}

	protected virtual void OnDestroy()
	{
	}
}
