/*
 * Builds one list entry for each model in ModelList, showing its name and icon. Tapping an icon
 * passes its ModelCN to the stored callback and destroys the popup; the close button destroys it
 * without calling back.
 */
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class RelationCharacterPopup : UIBase
{
	private System.Action<int> callback;
    // Use this for initialization
    void Start()
    {
        foreach (var model in HERO.Net.HERONetwork.ModelInfo.ModelList)
        {
            var obj = Instantiate(GetObject("CharacterItem") as GameObject, GetComponentFromName<RectTransform>("@Content", true).transform);
            obj.transform.Find("@Name").GetComponent<Text>().text = model.Name;
            var icon = obj.transform.Find("CommonIcon").GetComponent<CommonIcon>();
            icon.Init(model);
            icon.GetComponent<Button>().onClick.AddListener(() => 
            {
                callback(model.ModelCN);
                Destroy(this.gameObject);
            });
        }

        GetComponentFromName<Button>("@Close", true).onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
        });
    }

	/// <summary>
	/// Must be called before any icon is tapped, since the click handler invokes the callback
	/// without a null check.
	/// </summary>
	public void SetSelectCallBack(System.Action<int> action)
	{
		callback = action;
	}
}
