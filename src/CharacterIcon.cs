/*
 * Shows or clears a character's portrait, attribute badge and rarity row on a UI element. LoadIcon
 * fetches the portrait asynchronously and turns all three parts on once it arrives, and HideIcon
 * turns the same three parts off and empties them, so a part added to one method belongs in the
 * other too.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterIcon : UIBase
{
    public void LoadIcon(string path, int attr)
    {
        AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            // The callback can arrive after this component has been destroyed, and Unity's
            // overloaded == treats a destroyed object as null, so the UI update is skipped.
            if (this == null)
            {
                return;
            }

            if (error)
            {
                return;
            }
            GetComponentFromName<RawImage>("Icon", true).enabled = true;
            GetComponentFromName<RawImage>("Icon", true).texture = asset as Texture;
            GetComponentFromName<RawImage>("@GenusIcon", true).enabled = true;
            GetComponentFromName<RawImage>("@GenusIcon", true).texture = AttributeManager.GetTexture(attr);
            GetComponentFromName<HorizontalLayoutGroup>("@Rarity", true).gameObject.SetActive(true);
        }, false);
    }

    public void HideIcon()
    {
        GetComponentFromName<RawImage>("Icon", true).enabled = false;
        GetComponentFromName<RawImage>("Icon", true).texture = null;
        GetComponentFromName<RawImage>("@GenusIcon", true).enabled = false;
        GetComponentFromName<RawImage>("@GenusIcon", true).texture = null;
        GetComponentFromName<HorizontalLayoutGroup>("@Rarity", true).gameObject.SetActive(false);
    }

}
