/*
 * Drives one slot of the relation ring. It records its resting local position for the expand tween
 * and forwards clicks on its icon button to the tap action. Each frame it sets sorting order,
 * facing and transparency from its world depth. Icon and name come from an async asset load or,
 * during a swap, from SetCharacterData. SetActive switches between the question-mark placeholder
 * and the icon, line, rank and name.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelationItem : UIBase
{
    public Vector3 Pos { get; private set; }
    public int CharCN { get; set; }
    private Texture m_iconTexture;
    private string m_name;

    private System.Action<RelationItem> m_onTapThis;

    // Use this for initialization
    void Start()
    {
        // ReturnPosition tweens back to this value, so it must be read while the slot sits at its
        // laid-out place.
        Pos = transform.localPosition;

        var button = GetComponentFromName<ButtonEx>("Relation_CharaIcon", true);
        if (button != null)
        {
            button.AddOnClickAction(
                () =>
                {
                    if (m_onTapThis != null) m_onTapThis(this);
                });
        }
    }

    void Update()
    {
        // Zが0になるとcanvasのsortingorderを変更
        if (Mathf.Clamp01(-transform.position.z * 0.01f) == 0f)
        {
            GetComponent<Canvas>().sortingOrder = -2;
        }
        else
        {
            GetComponent<Canvas>().sortingOrder = 1;
        }

        transform.rotation = Quaternion.Euler(new Vector3(0, transform.parent.rotation.y, 0));
        SetAlpha(transform);
    }

    #region Private Function

    /// <summary>
    /// Background alpha rises from 0 at z ≤ 0 to 1 at z ≥ 400. Rank and name alpha is 1 at z ≤ -200
    /// and falls to a floor of 0.3 from z ≥ -60; for example, at z = -100 it is 0.5.
    /// </summary>
    void SetAlpha(Transform transform)
    {
        float num;
        float num2;
        Vector3 position = transform.position;
        num = Mathf.Clamp01(position.z * 0.01f / 4.0f);
        num2 = Mathf.Clamp(-transform.position.z * 0.02f / 4.0f, 0.3f, 1.0f);

        Color col = GetComponentFromName<Image>("@OnBG", true).color;
        col.a = num;
        GetComponentFromName<Image>("@OnBG", true).color = col;

        Color col2 = GetComponentFromName<RawImage>("@Relation", true).color;
        col2.a = num2;
        GetComponentFromName<RawImage>("@Relation", true).color = col2;

        Color col3 = GetComponentFromName<RectTransform>("@name", true).GetComponentInChildren<Text>().color;
        col3.a = num2;
        GetComponentFromName<RectTransform>("@name", true).GetComponentInChildren<Text>().color = col3;
    }

	/// <summary>
	/// The icon stays hidden until the load succeeds. Texture and name are stored only then, so
	/// GetIconTexture and GetName return null before that or after an error.
	/// </summary>
	public void LoadIcon(string path, string name)
	{
		GetComponentFromName<RawImage>("@icon", true).gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			if (this == null)
			{
				return;
			}

			if (error)
			{
				return;
			}

			m_iconTexture = asset as Texture;
			m_name = name;
			GetComponentFromName<RawImage>("@icon", true).gameObject.SetActive(true);
			GetComponentFromName<RawImage>("@icon", true).texture = m_iconTexture;
			GetComponentFromName<RectTransform>("@name", true).GetComponentInChildren<Text>().text = name;
		}, true);
	}

    public Texture GetIconTexture()
    {
        return m_iconTexture;
    }

    public string GetName()
    {
        return m_name;
    }

    /// <summary>
    /// Sets icon and name directly with no load; ChangeCharacter uses it to give the slot the
    /// previous central character.
    /// </summary>
    public void SetCharacterData(Texture icon,string name)
    {
        m_iconTexture = icon;
        m_name = name;
        GetComponentFromName<RawImage>("@icon", true).texture = m_iconTexture;
        GetComponentFromName<RectTransform>("@name", true).GetComponentInChildren<Text>().text = m_name;
	}

    public void SetRelationRank(Texture texture)
    {
        GetComponentFromName<RawImage>("@Relation", true).texture = texture;
    }

    public void SetLineColor(Gradient gradient)
    {
        GetComponentFromName<LineRenderer>("Line", true).colorGradient = gradient;
    }

    /// <summary>
    /// Inactive shows the question mark and disables the button, which blocks taps on that slot.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if(isActive)
        {
            GetComponentFromName<Image>("@Icon_Question", true).gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<Image>("@Icon_Question", true).gameObject.SetActive(true);
        }
        GetComponentFromName<Button>("Relation_CharaIcon", true).interactable = isActive;
        GetComponentFromName<RawImage>("@icon", true).enabled = isActive;
        GetComponentFromName<LineRenderer>("Line", true).gameObject.SetActive(isActive);
        GetComponentFromName<RawImage>("@Relation", true).gameObject.SetActive(isActive);
        GetComponentFromName<RectTransform>("@name", true).gameObject.SetActive(isActive);
    }

    public void SetTapAction(System.Action<RelationItem> action)
    {
        m_onTapThis = action;
    }
    #endregion
}
