/*
 * Shows the name, description and a caller-supplied texture for one content item, and closes when
 * its close button is tapped. Init builds the content from a type and a number; DidTap runs the
 * optional callback, plays a sound and destroys the popup.
 */
using System;
using UnityEngine;

namespace HERO
{
public class ItemDetailPopUp : UIBase
{
    /// <summary>
    /// The callback runs before the popup is destroyed.
    /// </summary>
    public virtual void DidTap()
    {
        if (this.m_didTap != null)
        {
            this.m_didTap();
        }

        SEManager.Play("se101");
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void Init(int content_type, int content_cn, UnityEngine.Texture tex, System.Action didTapAction = null)
    {
        HeroContent data = HeroContent.CreateContentInfo(content_type, content_cn);
        this.m_didTap = didTapAction;
        this.GetComponentFromName<UnityEngine.UI.RawImage>("@icon").texture = tex;
        this.GetComponentFromName<UnityEngine.UI.Text>("@name").text = data.Name;
        this.GetComponentFromName<UnityEngine.UI.Text>("@DetailText").text = data.Detail;
        this.GetComponentFromName<UnityEngine.UI.Button>("@CloseButton").onClick.AddListener(() =>
            {
                this.DidTap();
            });
        this.GetComponentFromName<UnityEngine.UI.Button>("@CloseButton").gameObject.SetActive(true);
    }

    private System.Action m_didTap;
}
}
